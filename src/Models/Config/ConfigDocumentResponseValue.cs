/*
 * One config value with its content type, string content and binary content.
 */
namespace Platform.Sdk.Models.Config
{
  public class ConfigDocumentResponseValue
  {
    public string contentType;
    public string contentString;
    public byte[] contentBinary;
  }
}

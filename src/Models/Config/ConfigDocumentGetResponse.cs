/*
 * A config document's id, its revision, and its values keyed by name.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Config
{
  public class ConfigDocumentGetResponse
  {
    public string id;
    public string revision;
    public Dictionary<string, ConfigDocumentResponseValue> data;
  }
}

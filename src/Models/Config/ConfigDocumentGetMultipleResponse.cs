/*
 * Config documents returned by a batch request, keyed by string.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Config
{
  public class ConfigDocumentGetMultipleResponse
  {
    public Dictionary<string, ConfigDocumentGetResponse> documents;
  }
}

/*
 * Batches several config document requests; the constructor copies the given sequence into a new
 * list, so later changes to the source are not seen, and a null sequence throws.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Config
{
  public class ConfigDocumentGetMultipleRequest
  {
    public readonly List<ConfigDocumentGetRequest> requests;

    public ConfigDocumentGetMultipleRequest(
      IEnumerable<ConfigDocumentGetRequest> docRequests)
    {
      this.requests = new List<ConfigDocumentGetRequest>(docRequests);
    }
  }
}

/*
 * Asks which route applies to the given client type access key.
 */
namespace Platform.Sdk.Models.Routing
{
    public class QueryRouteRequest
    {
        public readonly string clientTypeAccessKey;

        public QueryRouteRequest(string clientTypeAccessKey)
        {
            this.clientTypeAccessKey = clientTypeAccessKey;
        }
    }
}

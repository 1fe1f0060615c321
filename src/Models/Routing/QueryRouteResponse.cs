/*
 * Route and service group returned for a route query. ToString prints them as "route: ...,
 * serviceGroup: ...".
 */
namespace Platform.Sdk.Models.Routing
{
    public class QueryRouteResponse
    {
        public readonly string route;
        public readonly string serviceGroup;

        public QueryRouteResponse(string route, string serviceGroup)
        {
            this.route = route;
            this.serviceGroup = serviceGroup;
        }

        public override string ToString()
        {
            return $"route: {route}, serviceGroup: {serviceGroup}";
        }
    }
}

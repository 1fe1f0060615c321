using System;
using System.Collections.Generic;
using System.Net.Http;
using Platform.Sdk.Models.Routing;

namespace Platform.Sdk {
    /// <summary>
    /// Holds the route currently in use. It starts as the stage's global route and is replaced by
    /// region selection or by a routing response.
    /// </summary>
    internal class HttpRouter {
        private const string ServiceGroupHeader = "X-SERVICE-GROUP";

        private readonly Stage _stage;
        private Route _route; // Which route we use for most things.

        /// <summary>
        /// Tolerates a null route, unlike the other members, which dereference _route directly.
        /// </summary>
        public string CurrentRegion => _route?.Region;
        public bool BypassSslValidation => _stage.BypassValidation;
        public string ServiceGroup => _route.ServiceGroup;

        public HttpRouter(Stage stage) {
            _stage = stage;
            _route = _stage.GlobalRoute;
        }

        public void AddHttpHeaders(HttpRequestMessage request) {
            // The header is sent only when the current route has a service group.
            if (_route.ServiceGroup != null) {
                request.Headers.Add(ServiceGroupHeader, _route.ServiceGroup);
            }
        }

        public void AddWebsocketUpgradeHeaders(IDictionary<string, string> headers) {
            if (_route.ServiceGroup != null) {
                // IDictionary.Add throws if the header is already present, so this must run only
                // once per header set.
                headers.Add(ServiceGroupHeader, _route.ServiceGroup);
            }
        }

        public bool NewRouteNeeded() {
           // Compares by reference. A new route is needed only while the global route object
           // itself is still in use, and only on stages that support routing.
           return _stage.SupportsRouting && ReferenceEquals(_route, _stage.GlobalRoute);
        }

      public Uri RouteForApi(string api)
      {
         return _route.ApiUrl(api);
      }

      public Uri RouteQuery()
      {
         // Route queries always go through the global route, even after a region has been
         // selected.
         return _stage.GlobalRoute.ApiUrl("/routing/v1/external/query/route");
      }

      public Uri WebsocketEndpoint()
      {
         return _route.WebsocketUrl;
      }

      public void SelectWebsocketServicePort(string port) {
         _route.SelectWebsocketServicePort(port);
      }

      public void RoundRobinWebsocketServicePorts(params string[] ports) {
         _route.RoundRobinWebsocketServicePorts(ports);
      }

      public void RotateSimulatedLoadBalancer() {
         _route.RotateSimulatedLoadBalancer();
      }

      /// <summary>
      /// Select a new region to target.
      /// </summary>
      /// <returns><c>true</c>, if region was changed, <c>false</c> if it was already correct.</returns>
      /// <param name="region">Region.</param>
      public bool SelectRegion(string region) {
         if (!_stage.SupportsRouting) {
            // we can't change regions
            return false;
         }

         // Choosing the same region again keeps the current route object and its port selection.
         if (region == CurrentRegion) {
            return false;
         }

         _route = _stage.RouteForRegion(region);

         return true;
      }

      /// <summary>
      /// Sets the region in the client without clearing existing cached routing data.
      ///
      /// This way, the client can still fetch more routes like normal later.
      /// </summary>
      /// <param name="region">Region.</param>
      public void SetRegion(string region) {
         // Unlike SelectRegion, this replaces the route even when the region is unchanged, and it
         // reports nothing.
         if (_stage.SupportsRouting) {
            _route = _stage.RouteForRegion(region);
         }
      }

      /// <summary>
      /// Sets the service group header for calls to the platform.
      /// This overrides whatever was emitted by the routing service.
      /// </summary>
      public void SetServiceGroup(string serviceGroup) {
         // The override is stored on the current route object, so it applies only as long as that
         // route is in use.
         _route.SetServiceGroup(serviceGroup);
      }

      /// <summary>
      /// Updates the route from the query route response.
      /// The query route response contains a list of simulated load balanced ports. Each time you re-route,
      /// you need to round robin and select one of the simulated LB ports for scaling. The existing behavior
      /// of the setRegion call is to just keep making the same route. 
      /// </summary>
      /// <param name="routeResponse"></param>
      public void UpdateRoute(QueryRouteResponse routeResponse) {
         // Replaces the route even on stages where SupportsRouting is false.
         _route = _stage.RouteForResponse(routeResponse);
      }
   }
}

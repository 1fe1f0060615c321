using System;
using Platform.Sdk.Models.Routing;

namespace Platform.Sdk
{
   /// <summary>
   /// Where the platform of a stage is: its global URL (routing) and the URL of its regions,
   /// where <c>{region}</c> is replaced by the region's name. Without a region URL the stage has no routing.
   /// </summary>
   public class Stage
   {
      private readonly string _regionUrl;

      /// <summary>
      /// This is held on the stage, so it applies to every route made from the stage.
      /// </summary>
      internal string ServiceGroupOverride;

      public Route GlobalRoute { get; }
      public bool SupportsRouting => _regionUrl != null;
      public bool BypassValidation { get; }

      public Stage(string globalUrl, string regionUrl = null, bool bypassValidation = false)
      {
         _regionUrl = regionUrl;
         BypassValidation = bypassValidation;
         GlobalRoute = new Route(this, null, null, new Uri(globalUrl));
      }

      /// <summary>
      /// Needs a region URL (SupportsRouting). With region "eu", every "{region}" in that URL
      /// becomes "eu".
      /// </summary>
      public Route RouteForRegion(string region)
      {
         return new Route(this, region, null, new Uri(_regionUrl.Replace("{region}", region)));
      }

      /// <summary>
      /// The service group comes from the response. A stage override still takes precedence through
      /// Route.ServiceGroup.
      /// </summary>
      public Route RouteForResponse(QueryRouteResponse response)
      {
         var route = RouteForRegion(response.route);
         route.RoutedServiceGroup = response.serviceGroup;
         return route;
      }
   }

   public class Route
   {
      private readonly Stage _stage;
      private readonly Uri _baseUrl;
      private string[] _websocketPorts;
      private int _websocketPortIndex;

      internal string RoutedServiceGroup;

      public string Region { get; }
      /// <summary>
      /// A group set by SetServiceGroup on any route of this stage wins over the group this route
      /// was given.
      /// </summary>
      public string ServiceGroup => _stage.ServiceGroupOverride ?? RoutedServiceGroup;

      internal Route(Stage stage, string region, string serviceGroup, Uri baseUrl)
      {
         _stage = stage;
         Region = region;
         RoutedServiceGroup = serviceGroup;
         _baseUrl = baseUrl;
      }

      /// <summary>
      /// Resolved relative to the base URL, so an api starting with "/" replaces the base path.
      /// Without a trailing slash, the base's last path segment is dropped.
      /// </summary>
      public Uri ApiUrl(string api)
      {
         return new Uri(_baseUrl, api);
      }

      public Uri WebsocketUrl
      {
         get
         {
            // "/websocket" replaces any base path. https becomes wss, and every other scheme
            // becomes ws.
            var url = new UriBuilder(new Uri(_baseUrl, "/websocket"));
            url.Scheme = url.Scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            // int.Parse throws when the selected port entry is not a number.
            if (_websocketPorts != null) url.Port = int.Parse(_websocketPorts[_websocketPortIndex]);
            return url.Uri;
         }
      }

      public void SelectWebsocketServicePort(string port)
      {
         RoundRobinWebsocketServicePorts(port);
      }

      /// <summary>
      /// ports must not be empty, because both WebsocketUrl and the rotation index into the array
      /// or divide by its length. Choosing ports starts again at the first one.
      /// </summary>
      public void RoundRobinWebsocketServicePorts(params string[] ports)
      {
         _websocketPorts = ports;
         _websocketPortIndex = 0;
      }

      /// <summary>
      /// Moves the websocket on to the next of the round robin ports, as a load balancer would on reconnect.
      /// </summary>
      public void RotateSimulatedLoadBalancer()
      {
         // Wraps around: with 3 ports, index 2 goes to 0. Nothing happens when no ports were
         // chosen.
         if (_websocketPorts != null) _websocketPortIndex = (_websocketPortIndex + 1) % _websocketPorts.Length;
      }

      /// <summary>
      /// Sets the group on the stage, not on this route, so every route of the stage changes.
      /// </summary>
      public void SetServiceGroup(string serviceGroup)
      {
         _stage.ServiceGroupOverride = serviceGroup;
      }
   }
}

/*
 * Holds the access key and the current platform JWT with its account data, and copies JWT claims
 * into HTTP, websocket and analytics headers. Update stores a new token and flags a changed play
 * session, which CheckIfSessionChanged reports once and then clears.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Platform.Sdk
{
   internal class TokenHolder
   {
      private string _lastSessionId;
      private bool _sessionIdChanged;

      private const string UserFlagHeader = "x-user-flags";
      
      public string AccessKey { get; }

      public StudioJwt Jwt { get; private set; }
      public string AccountData { get; private set; }

      /// <summary>
      /// These throw InvalidOperationException while no JWT is held, that is before the first
      /// Update or after ClearStudioJwt.
      /// </summary>
      public string AccountId => RequireJwt(nameof(AccountId)).AccountId;
      public string App => RequireJwt(nameof(App)).App;
      
      private StudioJwt RequireJwt(string propertyName)
      {
         if (Jwt == null)
         {
            throw new InvalidOperationException($"{propertyName} is not valid before connecting to the platform");
         }

         return Jwt;
      }
      
      public TokenHolder(string accessKey)
      {
         AccessKey = accessKey;
      }

      public void Update(StudioJwt studioJwt, string accountData)
      {
         Jwt = studioJwt;
         AccountData = accountData;
         // A null JWT neither sets the flag nor forgets the last session ID, so after
         // ClearStudioJwt a token with the same session ID is not reported as a change; the first
         // token with a non-null session ID always is.
         if (studioJwt != null && _lastSessionId != studioJwt.PlaySessionId)
         {
            _sessionIdChanged = true;
            _lastSessionId = studioJwt.PlaySessionId;
         }
      }

      public void ClearStudioJwt()
      {
         Jwt = null;
      }

      /// <summary>
      /// Read-and-reset: it returns true at most once per change, so only one caller sees each new
      /// session.
      /// </summary>
      public bool CheckIfSessionChanged()
      {
         var sessionIdChanged = _sessionIdChanged;
         _sessionIdChanged = false;
         return sessionIdChanged;
      }

      /// <summary>
      /// Without a JWT the request goes out with no Authorization or user-flag header.
      /// </summary>
      public void AddAuthHeader(HttpRequestMessage request)
      {
         if (Jwt != null)
         {
            request.Headers.Authorization = Jwt.AuthHeader;
            if (Jwt.UserFlagsHeaderData != null)
               request.Headers.Add(UserFlagHeader, Jwt.UserFlagsHeaderData);
         }
      }
      
      public void AddWebsocketUpgradeHeaders(IDictionary<string, string> headers)
      {
          if (Jwt != null)
          {
              headers["Authorization"] = Jwt.AuthHeader.ToString();
              if (Jwt.UserFlagsHeaderData != null)
                  headers[UserFlagHeader] = Jwt.UserFlagsHeaderData;
          }
      }
      
      

      public void AddAnalyticsHeaders(IDictionary<string, string> headers)
      {
         if (Jwt != null)
         {
            if (Jwt.AccountId != null) headers["account_id"] = Jwt.AccountId;
            if (Jwt.PlaySessionId != null) headers["platform_session_id"] = Jwt.PlaySessionId;
            if (Jwt.App != null) headers["product_id"] = Jwt.App;
            if (Jwt.Country != null) headers["ptcs_country_code"] = Jwt.Country;
            if (Jwt.ExternalId != null) headers["ptcs_guid"] = Jwt.ExternalId;
            if (Jwt.Flags != null)
            {
               var roleCodes = Jwt.Flags.RoleCodes;
               // Role codes are joined with a pipe, so two codes A and B give "A|B"; an empty list
               // adds no account_type header.
               if (roleCodes.Count > 0)
               {
                  headers["account_type"] = string.Join("|", roleCodes);
               }

               // is_child is sent only when HasConsent returns true, and takes its value from the
               // child attribute flag.
               if (Jwt.HasConsent())
               {
                  headers["is_child"] = Jwt.Flags[SessionFlag.AttributeChild].ToString();
               }
            }
         }
      }
   }
}

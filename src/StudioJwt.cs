/*
 * Reads the claims of the platform's JWT access token. StudioJwt takes the token's middle segment,
 * passes it through JwtUtil.Decode, parses the result as JSON and copies the named claims into
 * properties. When the claims hold a flags object, SessionFlags wraps it for role codes and the
 * child and consent booleans, and its compact JSON text is kept in UserFlagsHeaderData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Platform.Sdk
{
   public enum SessionFlag
   {
      AttributeChild,
      AttributeConsent
   }

   /// <summary>
   /// The user's flags in the access token: <c>{"roles": [...], "child": bool, "consent": bool}</c>.
   /// </summary>
   public class SessionFlags
   {
      private readonly JObject _flags;

      public List<string> RoleCodes { get; }

      /// <summary>
      /// A missing or null flag reads as false, and any flag other than AttributeChild reads the
      /// consent key.
      /// </summary>
      public bool this[SessionFlag flag] => _flags.Value<bool?>(flag == SessionFlag.AttributeChild ? "child" : "consent") ?? false;

      internal SessionFlags(JObject flags)
      {
         _flags = flags;
         // Without a roles array, RoleCodes is an empty list rather than null.
         RoleCodes = flags["roles"]?.Values<string>().ToList() ?? new List<string>();
      }
   }

   /// <summary>
   /// The platform's access token (a JWT), with the claims the SDK reads.
   /// </summary>
   public class StudioJwt
   {
      public string Token { get; }
      public string AccountId { get; }
      public string App { get; }
      public string PlaySessionId { get; }
      public string Country { get; }
      public string ExternalId { get; }
      public SessionFlags Flags { get; }
      public AuthenticationHeaderValue AuthHeader => new AuthenticationHeaderValue("Bearer", Token);
      public string UserFlagsHeaderData { get; }

      public StudioJwt(string token)
      {
         // Index 1 is the payload of header.payload.signature, so a token without a dot throws
         // IndexOutOfRangeException.
         var claims = JObject.Parse(JwtUtil.Decode(token.Split('.')[1]));
         Token = token;
         AccountId = (string) claims["sub"];
         App = (string) claims["app"];
         PlaySessionId = (string) claims["sid"];
         Country = (string) claims["country"];
         ExternalId = (string) claims["ext"];
         // When flags is absent or not an object, Flags and UserFlagsHeaderData stay null.
         if (claims["flags"] is JObject flags)
         {
            Flags = new SessionFlags(flags);
            UserFlagsHeaderData = flags.ToString(Formatting.None);
         }
      }

      public bool HasConsent()
      {
         // Null Flags counts as no consent.
         return Flags != null && Flags[SessionFlag.AttributeConsent];
      }
   }
}

/*
 * Defines the numeric error codes used by the client and the platform, and builds a reverse table
 * from each code back to its constant name by reflection. Codes 0 to 2 are produced on the client,
 * as the HTTP layer does for unknown, decoding and network failures; codes from 10001 up come from
 * the platform, grouped in numeric bands whose names share a prefix, such as 11xxx for Account and
 * 15xxx for GameServer. NameOf is the only way to read the table.
 */
using System.Collections.Generic;

namespace Platform.Sdk
{
   public static class ErrorCodes
   {
      public const int UnknownClientSideError = 0;
      public const int DeserializationError = 1;
      public const int NetworkExceptionError = 2;
      public const int UnexpectedServerError = 10001;
      public const int CrossServiceError = 10002;
      public const int InvalidInput = 10003;
      /// <summary>
      /// ApiResponse treats a first error with this code as retryable, just like a 503 or a missing
      /// HTTP response.
      /// </summary>
      public const int RetryRequest = 10004;
      public const int WrongStage = 10005;
      public const int StageConfirmation = 10006;
      public const int InvalidPageKey = 10007;
      public const int ResourceNotFound = 10404;
      public const int MissingCredentials = 10100;
      /// <summary>
      /// Obsolete constants still get a reverse-table entry, since reflection returns them like any
      /// other public field.
      /// </summary>
      [System.Obsolete("subsumed by AccessControlPolicy")]
      public const int CredentialsExpired = 10101;
      public const int AccessDenied = 10102;
      [System.Obsolete("subsumed by AccessControlPolicy")]
      public const int NoServiceAccess = 10103;
      public const int KeyError = 10104;
      public const int CredentialsInvalidated = 10105;
      public const int AccountRetainedAccountNotFound = 11002;
      public const int AccountTokenAccountNotFound = 11003;
      public const int AccountTokenSessionNotFound = 11004;
      public const int AccountRefreshFailed = 11008;
      public const int AccountBadClientType = 11009;
      public const int AccountAuthenticationFailed = 11010;
      public const int AccountTooManyInstalls = 11013;
      public const int AccountInternalErrorDdb = 11014;
      [System.Obsolete("Client type no longer used")]
      public const int AccountBadClientTypeVersion = 11015;
      [System.Obsolete("Client type no longer used")]
      public const int AccountClientTypeVersionInactive = 11016;
      public const int AccountInternalErrorRedis = 11017;

      public const int AccountRequiredClaim = 11022;

      public const int UserUnknownKey = 12001;
      public const int UserKeyVersionConflict = 12002;
      public const int UserDataTooLog = 12003;
      public const int UserDataInvalid = 12004;

      public const int ConfigDocumentNotFound = 13008;

      public const int ProfileUnknownKey = 14001;
      public const int ProfileKeyVersionConflict = 14002;
      public const int ProfileDataTooLog = 14003;
      public const int ProfileKeyPrivate = 14004;
      public const int GameServerInvalidTicket = 15001;
      public const int GameServerMismatchedTicket = 15002;
      public const int GameServerExpiredTicket = 15003;
      public const int GameServerNotAllowed = 15005;
      public const int GameServerSuspiciousTicketBadApp = 15201;
      public const int GameServerSuspiciousTicketBadGameId = 15202;

      public const int GameServerQueryBadRequest = 15501;
      public const int GameServerQueryException = 15502;
      public const int GameServerInventoryInsufficientQuantity = 15503;
      public const int GameServerInventoryVersionMismatch = 15504;
      public const int GameServerInventoryServiceError = 15505;

      public const int MatchmakerEngineDeniedEntry = 16100;
      public const int MatchmakerInvalidDirectMatchRequest = 16101;
      public const int MatchmakerDirectMatchTimedOut = 16102;

      public const int InboxBadMessageId = 22002;
      public const int CouponCodeLockedRecord = 23014;
      public const int CouponCodeUserCannotRedeem = 23018;
      public const int CouponCodeExternalFailure = 23020;
      public const int MigrationMigrationIncomplete = 24001;
      public const int MigrationNoMigrationId = 24002;

      public const int FriendInvalidExternalAuthorization = 25002;
      public const int FriendExternalServiceBadRequest = 25003;
      public const int FriendInvalidExternalAuthentication = 25004;
      public const int FriendFriendRequestNotFound = 25005;
      public const int FriendExternalServiceError = 25006;
      public const int FriendFriendLimitReached = 25007;
      public const int FriendInvalidSearchParameters = 25008;
      public const int FriendFriendshipNotFound = 25009;
      public const int FriendCannotUnblockYourself = 25010;
      public const int FriendExternalResponseProcessingError = 25013;
      
      private static readonly IDictionary<int, string> Names;

      /// <summary>
      /// Each public field must be an int whose value is unique in this class: a second field with
      /// an existing value makes Add throw, and a non-int field fails the cast; either one breaks
      /// the static initializer and with it every use of ErrorCodes.
      /// </summary>
      static ErrorCodes()
      {
         Names = new Dictionary<int, string>();
         // GetFields with no flags returns public fields only, so the private Names table is not
         // among them; const fields are read through GetValue(null) like static ones.
         var constants = typeof(ErrorCodes).GetFields();
         foreach (var constant in constants)
         {
            Names.Add((int)constant.GetValue(null), constant.Name);
         }
      }

      /// <summary>
      /// Returns the constant's name for a known code and null otherwise; for example 10404 gives
      /// "ResourceNotFound" and 9999 gives null.
      /// </summary>
      public static string NameOf(int error) {
         return Names.TryGetValue(error, out var name) ? name : null;
      }
   }
}

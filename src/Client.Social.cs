/*
 * Client calls for the friend list, friend requests, blocking and the inbox. Every friend call
 * puts the caller's externalToken in its request. FriendAction pairs the token with another
 * account id, NamedFriendAction adds a screen name, and SelfAction carries the token alone. Inbox
 * calls carry message ids or a paging key and no externalToken. All go through Call, so with an
 * ErrorHandler a failure yields null, and without one a PlatformException is thrown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Platform.Sdk.Models.Friend;
using Platform.Sdk.Models.Inbox;

namespace Platform.Sdk
{
   public partial class Client
   {
      #region friends

      // externalToken is the signed-in external user's token; friendAccountId is the friend's platform account id

      public Task<GetAllFriendsResponse> GetAllFriends(string externalToken, IEnumerable<string> profileKeys, ErrorHandler failure = null)
      {
         // profileKeys is copied into a new List when the method runs; a null sequence throws
         // ArgumentNullException before anything is sent.
         return Call<GetAllFriendsResponse>("/friend/v1/external/list", new GetAllFriendsRequest(externalToken, new List<string>(profileKeys)), failure);
      }

      public Task<GetAllFriendRequestsResponse> GetAllFriendRequests(string externalToken, IEnumerable<string> profileKeys, ErrorHandler failure = null)
      {
         // Copies profileKeys the same way as GetAllFriends.
         return Call<GetAllFriendRequestsResponse>("/friend/v1/external/request/list", new GetAllFriendRequestsRequest(externalToken, new List<string>(profileKeys)), failure);
      }

      public Task<SendFriendRequestResponse> SendFriendRequest(string externalToken, string friendAccountId, ErrorHandler failure = null)
      {
         // Send, accept, reject, remove, online status and unblock all send the same FriendAction
         // shape, so the API path alone tells the server which action is meant.
         return Call<SendFriendRequestResponse>("/friend/v1/external/request/send", new FriendAction(externalToken, friendAccountId), failure);
      }

      public Task<AcceptFriendRequestResponse> AcceptFriendRequest(string externalToken, string friendAccountId, ErrorHandler failure = null)
      {
         return Call<AcceptFriendRequestResponse>("/friend/v1/external/request/accept", new FriendAction(externalToken, friendAccountId), failure);
      }

      public Task<RejectFriendRequestResponse> RejectFriendRequest(string externalToken, string friendAccountId, ErrorHandler failure = null)
      {
         return Call<RejectFriendRequestResponse>("/friend/v1/external/request/reject", new FriendAction(externalToken, friendAccountId), failure);
      }

      public Task<RemoveFriendResponse> RemoveFriend(string externalToken, string friendAccountId, ErrorHandler failure = null)
      {
         return Call<RemoveFriendResponse>("/friend/v1/external/remove", new FriendAction(externalToken, friendAccountId), failure);
      }

      public Task<GetFriendOnlineStatusResponse> GetFriendOnlineStatus(string externalToken, string friendAccountId, ErrorHandler failure = null)
      {
         return Call<GetFriendOnlineStatusResponse>("/friend/v1/external/online", new FriendAction(externalToken, friendAccountId), failure);
      }

      /// <summary>
      /// Blocks the account; the screen name is what the blocked list shows.
      /// </summary>
      public Task<BlockFriendRequestResponse> BlockUser(string externalToken, string accountId, string screenName, ErrorHandler failure = null)
      {
         return Call<BlockFriendRequestResponse>("/friend/v1/external/block", new NamedFriendAction(externalToken, accountId, screenName), failure);
      }

      public Task<UnblockUserResponse> UnblockUser(string externalToken, string accountId, ErrorHandler failure = null)
      {
         return Call<UnblockUserResponse>("/friend/v1/external/unblock", new FriendAction(externalToken, accountId), failure);
      }

      public Task<GetAllBlockedResponse> GetAllBlocked(string externalToken, ErrorHandler failure = null)
      {
         // The blocked list needs no other account, so the request carries only the token.
         return Call<GetAllBlockedResponse>("/friend/v1/external/blocked/list", new SelfAction(externalToken), failure);
      }

      #endregion

      #region inbox

      /// <summary>
      /// The newest inbox messages; for the next page, pass the paginationContinueKey of the last answer.
      /// </summary>
      public Task<LatestInboxMessagesResponse> GetLatestInboxMessages(string paginationContinueKey = null, ErrorHandler failure = null)
      {
         // A null key, the default, asks for the first page; each later page needs the key from
         // the answer before it.
         return Call<LatestInboxMessagesResponse>("/inbox/v1/external/latest", new LatestInboxMessagesRequest(paginationContinueKey), failure);
      }

      public Task<GetInboxMessageResponse> GetInboxMessage(string messageId, ErrorHandler failure = null)
      {
         return Call<GetInboxMessageResponse>("/inbox/v1/external/get", new GetInboxMessageRequest(messageId), failure);
      }

      public Task<MarkReceivedResponse> MarkInboxMessageReceived(string messageId, ErrorHandler failure = null)
      {
         // Received and seen are marked by separate calls, and each sends only the message id.
         return Call<MarkReceivedResponse>("/inbox/v1/external/received", new MarkReceivedRequest(messageId), failure);
      }

      public Task<MarkSeenResponse> MarkInboxMessageSeen(string messageId, ErrorHandler failure = null)
      {
         return Call<MarkSeenResponse>("/inbox/v1/external/seen", new MarkSeenRequest(messageId), failure);
      }

      #endregion
   }
}

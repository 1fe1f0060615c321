/*
 * Integration tests for friendships, blocking, online status and inbox messages, each setting two
 * signed-in clients from the shared platform fixture against each other. A typical test sends a
 * friend request from one client and acts on it from the other. It then reads the state back from
 * both sides to check that the two views agree. Failures are checked by passing a callback that
 * captures the ErrorResponse; the call itself then returns null. Online status follows whether the
 * friend's client is connected, so Connect and Disconnect calls bracket those checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Platform.Sdk.Models;
using Platform.Sdk.Models.Friend;
using Platform.Sdk.Models.Inbox;
using Platform.Sdk.Models.WebSocket;
using Xunit;

namespace Platform.Sdk.Tests
{
    // each test signs in its own pair of seed external users: the stand-in keeps one account per external user
    [Collection("platform")]
    public class SocialTests
    {
        // "email" is a private profile key: a friend's entry leaves it out
        private static readonly string[] Keys = { "avatar", "email" };

        /// <summary>
        /// Supplied by xUnit through the "platform" collection, so every test class in that
        /// collection works against the same fixture instance.
        /// </summary>
        private readonly PlatformFixture _platform;

        public SocialTests(PlatformFixture platform)
        {
            _platform = platform;
        }

        /// <summary>
        /// Flattens profile entries to "key:data:version" strings, such as "avatar:red-fox:1", so a
        /// whole list is compared in one equality check.
        /// </summary>
        private static IEnumerable<string> Profile(List<FriendProfileData> data) => data.Select(p => $"{p.key}:{p.data}:{p.version}");

        [Fact]
        public async Task FriendRequestIsSeenBothWaysAcceptedListedAndRemoved()
        {
            var dave = await _platform.LoggedIn("dave");
            var erin = await _platform.LoggedIn("erin");
            ErrorResponse error = null;
            // Sending with the recipient's token instead of the sender's own is refused as invalid
            // external authentication; the callback stores the error and the call returns null.
            Assert.Null(await dave.SendFriendRequest("token-erin", erin.AccountId, e => error = e));
            Assert.Equal(ErrorCodes.FriendInvalidExternalAuthentication, error.FirstError.code);

            var sent = await dave.SendFriendRequest("token-dave", erin.AccountId);
            var incoming = (await erin.GetAllFriendRequests("token-erin", Keys)).incomingFriendRequests.Single();
            // The message field of the send response holds the friend request id, which must match
            // the id the recipient sees.
            Assert.Equal((sent.message, dave.AccountId, "Dave"), (incoming.friendRequestId, incoming.friendAccountId, incoming.friendScreenName));
            Assert.Equal(new[] { "avatar:red-fox:1" }, Profile(incoming.friendProfileData));
            // The sender sees the same request only as outgoing and has no incoming requests of
            // its own.
            var own = await dave.GetAllFriendRequests("token-dave", Keys);
            Assert.Empty(own.incomingFriendRequests);
            Assert.Equal((sent.message, erin.AccountId, "Erin"), own.outgoingFriendRequests.Select(r => (r.friendRequestId, r.friendAccountId, r.friendScreenName)).Single());

            // Only the recipient can accept: the sender accepting its own outgoing request gets
            // FriendFriendRequestNotFound.
            Assert.Null(await dave.AcceptFriendRequest("token-dave", erin.AccountId, e => error = e));
            Assert.Equal(ErrorCodes.FriendFriendRequestNotFound, error.FirstError.code);
            var accepted = await erin.AcceptFriendRequest("token-erin", dave.AccountId);
            // Acceptance clears the pending request from the sender's outgoing list, and the
            // accept response's message becomes the friendship id checked below.
            Assert.Empty((await dave.GetAllFriendRequests("token-dave", Keys)).outgoingFriendRequests);

            // The recipient connects before the friend list is read, so the sender sees it as
            // online; the sender never connects, so the reverse view reports false.
            await erin.Connect();
            var friend = (await dave.GetAllFriends("token-dave", Keys)).friendInfos.Single();
            Assert.Equal((accepted.message, erin.AccountId, "Erin", true), (friend.friendshipId, friend.friendAccountId, friend.friendScreenName, friend.isOnline));
            Assert.Equal(new[] { "avatar:red-fox:1" }, Profile(friend.friendProfileData));
            Assert.Equal(erin.AccountId, friend.signedAccountId.accountId);
            // The friend entry also carries a signed copy of the friend's account id with a
            // non-empty signature.
            Assert.NotEmpty(friend.signedAccountId.signature);
            friend = (await erin.GetAllFriends("token-erin", Keys)).friendInfos.Single();
            Assert.Equal((accepted.message, dave.AccountId, false), (friend.friendshipId, friend.friendAccountId, friend.isOnline));
            await erin.Disconnect();

            // Removal succeeds once and empties the list on the other side too; removing again
            // fails with FriendFriendshipNotFound.
            Assert.NotNull(await dave.RemoveFriend("token-dave", erin.AccountId));
            Assert.Empty((await erin.GetAllFriends("token-erin", Keys)).friendInfos);
            Assert.Null(await dave.RemoveFriend("token-dave", erin.AccountId, e => error = e));
            Assert.Equal(ErrorCodes.FriendFriendshipNotFound, error.FirstError.code);
        }

        [Fact]
        public async Task RejectedRequestIsGone()
        {
            var frank = await _platform.LoggedIn("frank");
            var grace = await _platform.LoggedIn("grace");
            await frank.SendFriendRequest("token-frank", grace.AccountId);

            // Rejecting returns a non-null result and deletes the request for both sides without
            // creating a friendship; a second reject finds nothing and fails.
            Assert.NotNull(await grace.RejectFriendRequest("token-grace", frank.AccountId));
            Assert.Empty((await grace.GetAllFriendRequests("token-grace", Keys)).incomingFriendRequests);
            Assert.Empty((await frank.GetAllFriendRequests("token-frank", Keys)).outgoingFriendRequests);
            Assert.Empty((await frank.GetAllFriends("token-frank", Keys)).friendInfos);
            ErrorResponse error = null;
            Assert.Null(await grace.RejectFriendRequest("token-grace", frank.AccountId, e => error = e));
            Assert.Equal(ErrorCodes.FriendFriendRequestNotFound, error.FirstError.code);
        }

        [Fact]
        public async Task BlockHidesAndRefusesRequestsUntilUnblocked()
        {
            var heidi = await _platform.LoggedIn("heidi");
            var ivan = await _platform.LoggedIn("ivan");
            await ivan.SendFriendRequest("token-ivan", heidi.AccountId);

            // Blocking the sender hides its pending request from the blocker's incoming list and
            // records the screen name passed here.
            await heidi.BlockUser("token-heidi", ivan.AccountId, "Ivan");
            Assert.Empty((await heidi.GetAllFriendRequests("token-heidi", Keys)).incomingFriendRequests);
            var blocked = (await heidi.GetAllBlocked("token-heidi")).blockedInfos.Single();
            Assert.Equal((ivan.AccountId, "Ivan"), (blocked.blockedAccountId, blocked.blockedScreenName));
            ErrorResponse error = null;
            // While the block holds, a new request from the blocked account fails with
            // FriendExternalServiceBadRequest.
            Assert.Null(await ivan.SendFriendRequest("token-ivan", heidi.AccountId, e => error = e));
            Assert.Equal(ErrorCodes.FriendExternalServiceBadRequest, error.FirstError.code);

            // Passing one's own account id to UnblockUser is refused with
            // FriendCannotUnblockYourself, before the real unblock below.
            Assert.Null(await heidi.UnblockUser("token-heidi", heidi.AccountId, e => error = e));
            Assert.Equal(ErrorCodes.FriendCannotUnblockYourself, error.FirstError.code);
            await heidi.UnblockUser("token-heidi", ivan.AccountId);
            Assert.Empty((await heidi.GetAllBlocked("token-heidi")).blockedInfos);
            // After unblocking, a fresh request goes through, and Single shows that the earlier
            // hidden request does not come back alongside it.
            await ivan.SendFriendRequest("token-ivan", heidi.AccountId);
            Assert.Equal(ivan.AccountId, (await heidi.GetAllFriendRequests("token-heidi", Keys)).incomingFriendRequests.Single().friendAccountId);
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers, "judy", "mallory")]
        [InlineData(SerializationFormat.Json, "ursula", "yves")]
        public async Task FriendIsOnlineWhileConnected(SerializationFormat format, string user, string friendUser)
        {
            var client = await _platform.LoggedIn(user, format);
            var friend = await _platform.LoggedIn(friendUser, format);
            await client.SendFriendRequest("token-" + user, friend.AccountId);
            await friend.AcceptFriendRequest("token-" + friendUser, client.AccountId);

            // Friendship alone is not enough: before Connect the friend reports offline.
            Assert.False((await client.GetFriendOnlineStatus("token-" + user, friend.AccountId)).isOnline);
            await friend.Connect();
            var status = await client.GetFriendOnlineStatus("token-" + user, friend.AccountId);
            // The status echoes the friend's account id in friendPtcsAccountGuid.
            Assert.Equal((true, friend.AccountId), (status.isOnline, status.friendPtcsAccountGuid));
            await friend.Disconnect();
            // Going offline after Disconnect is re-queried through Until instead of asserted once,
            // as the status may lag the disconnect; .Result blocks inside the synchronous
            // predicate.
            await LiveSessionTests.Until(() => !client.GetFriendOnlineStatus("token-" + user, friend.AccountId).Result.isOnline, "offline");
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers, "niaj", "olivia")]
        [InlineData(SerializationFormat.Json, "victor", "walter")]
        public async Task FriendRequestNotifiesAndMessageIsMarkedReceivedAndSeen(SerializationFormat format, string senderUser, string recipientUser)
        {
            var sender = await _platform.LoggedIn(senderUser, format);
            var recipient = await _platform.LoggedIn(recipientUser, format);
            // The wait for the next UpdatedInboxNotification is set up before connecting and
            // sending, so the notification caused by the request already has a listener.
            var notified = PlatformFixture.Next<UpdatedInboxNotification>(recipient);
            await recipient.Connect();

            var sent = await sender.SendFriendRequest("token-" + senderUser, recipient.AccountId);
            // The notification only gives the message id; the full message is fetched after
            // disconnecting.
            var id = (await notified).messageId;
            await recipient.Disconnect();
            var message = (await recipient.GetInboxMessage(id)).inboxMessageInfo;
            // The screen name is the sender's user name with its first letter upper-cased, so
            // "niaj" becomes "Niaj", and the data map carries the same request id as the send
            // response.
            Assert.Equal((InboxMessageType.FRIEND_REQUEST, sender.AccountId, recipient.AccountId, sent.message, char.ToUpper(senderUser[0]) + senderUser.Substring(1)),
                (message.type, message.senderId, message.recipientId, message.data["friendRequestId"], message.data["screenName"]));
            // Zero timestamps mean the message has been neither received nor seen yet.
            Assert.Equal((0L, 0L), (message.receivedOn, message.seenOn));

            await recipient.MarkInboxMessageReceived(id);
            message = (await recipient.GetInboxMessage(id)).inboxMessageInfo;
            // Marking received stamps receivedOn within the message's lifetime, while seenOn stays
            // zero.
            Assert.InRange(message.receivedOn, message.createdOn, message.expiresOn);
            Assert.Equal(0, message.seenOn);
            await recipient.MarkInboxMessageSeen(id);
            // Seen is stamped no earlier than received.
            Assert.InRange((await recipient.GetInboxMessage(id)).inboxMessageInfo.seenOn, message.receivedOn, message.expiresOn);

            ErrorResponse error = null;
            // An unknown message id fails with InboxBadMessageId.
            Assert.Null(await recipient.GetInboxMessage("no-such-message", e => error = e));
            Assert.Equal(ErrorCodes.InboxBadMessageId, error.FirstError.code);
        }

        [Fact]
        public async Task LatestMessagesComeNewestFirstInPages()
        {
            var peggy = await _platform.LoggedIn("peggy");
            var rupert = await _platform.LoggedIn("rupert");
            // Each request id is inserted at the front, so the list ends up newest first, the
            // order the inbox is expected to return.
            var requests = new List<string>();
            for (var i = 0; i < 3; i++)
            {
                requests.Insert(0, (await peggy.SendFriendRequest("token-peggy", rupert.AccountId)).message);
                // Rejecting clears the pending request so the next pass can send a new one, while
                // each request's inbox message stays behind.
                await rupert.RejectFriendRequest("token-rupert", peggy.AccountId);
            }

            var first = await rupert.GetLatestInboxMessages();
            // Three messages come back as a first page of two with more to follow, then a last
            // page of one with no continuation key.
            Assert.Equal((2, true), (first.inboxMessages.Count, first.hasMoreMessages));
            var second = await rupert.GetLatestInboxMessages(first.paginationContinueKey);
            Assert.Equal((1, false, (string) null), (second.inboxMessages.Count, second.hasMoreMessages, second.paginationContinueKey));
            // Joining the pages in order reproduces the newest-first list of request ids.
            Assert.Equal(requests, first.inboxMessages.Concat(second.inboxMessages).Select(m => m.data["friendRequestId"]));
        }
    }
}

// Part of the STAND-IN for the platform's servers (see Program.cs): friends between external users and the inbox.
using com.daldedor.studio.contracts.client_friend;
using com.daldedor.studio.contracts.client_inbox;
using com.daldedor.studio.contracts.client_signeddata;

namespace PlatformServer;

public static class Social
{
    const int InboxBadMessageId = 22002, FriendExternalServiceBadRequest = 25003, FriendInvalidExternalAuthentication = 25004,
        FriendFriendRequestNotFound = 25005, FriendFriendshipNotFound = 25009, FriendCannotUnblockYourself = 25010;

    /// <summary>The "social" part of the seed.</summary>
    public class Seed
    {
        public int InboxPageSize = 10;
        public int InboxExpiryDays = 30;
    }

    record FriendRequest(string Id, string From, string To);

    record Friendship(string Id, string A, string B);

    static Seed _seed = new();

    // Every account named here (the "account guid" of a FriendAction, friendAccountId, blockedAccountId) is a
    // platform account id; the external token only proves that the caller is the external user linked to its account.
    static readonly List<FriendRequest> Requests = new();
    static readonly List<Friendship> Friendships = new();
    static readonly Dictionary<string, List<BlockedInfoT>> Blocked = new();
    // per account id, oldest first
    static readonly Dictionary<string, List<InboxMessageInfoT>> Inboxes = new();

    /// <summary>
    /// Puts a message in the account's inbox and tells its open sessions (call under platform.Lock); gives the message id.
    /// </summary>
    public static string AddInboxMessage(string accountId, InboxMessageType type, string senderId, Dictionary<string, string> data)
    {
        var now = DateTimeOffset.UtcNow;
        var message = new InboxMessageInfoT
        {
            MessageId = Guid.NewGuid().ToString(), SenderId = senderId, RecipientId = accountId, Type = type,
            CreatedOn = now.ToUnixTimeMilliseconds(), ExpiresOn = now.AddDays(_seed.InboxExpiryDays).ToUnixTimeMilliseconds(),
            Data = data.Select(d => new InboxDataEntryT { Key = d.Key, Value = d.Value }).ToList()
        };
        InboxOf(accountId).Add(message);
        Live.Push(accountId, new UpdatedInboxNotificationT { MessageId = message.MessageId });
        return message.MessageId;
    }

    /// <summary>Whether the signed account id is one this run of the stand-in signed.</summary>
    public static bool IsSigned(Platform platform, SignedAccountIdT signed) =>
        signed != null && platform.Verify(signed.AccountId + ":" + signed.IssuedAt, signed.Signature?.ToArray());

    static SignedAccountIdT Signed(Platform platform, string accountId)
    {
        var issuedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        return new SignedAccountIdT { AccountId = accountId, IssuedAt = issuedAt, Signature = platform.Sign(accountId + ":" + issuedAt).ToList() };
    }

    static List<InboxMessageInfoT> InboxOf(string accountId)
    {
        if (!Inboxes.TryGetValue(accountId, out var inbox)) Inboxes[accountId] = inbox = new();
        return inbox;
    }

    static List<BlockedInfoT> BlockedOf(string accountId)
    {
        if (!Blocked.TryGetValue(accountId, out var blocked)) Blocked[accountId] = blocked = new();
        return blocked;
    }

    /// <summary>The caller's account id, when the external token is that of the external user linked to it.</summary>
    static string Self(Call call, string externalToken)
    {
        if (call.Account.External == null || call.Account.External.Token != externalToken)
            throw new ApiError(FriendInvalidExternalAuthentication, "the external token is not the signed-in user's", 401);
        return call.Account.Id;
    }

    /// <summary>The public values of the asked keys that the account's profile has.</summary>
    static List<FriendProfileDataT> ProfileData(Platform platform, Call call, string accountId, List<string> keys)
    {
        var (_, profile) = UserData.ProfileOf(platform, call, accountId);
        return profile.Where(p => !p.Private && keys.Contains(p.Key))
            .Select(p => new FriendProfileDataT { Key = p.Key, Data = p.Data, Version = p.Version ?? 0 }).ToList();
    }

    static FriendRequestInfoT RequestInfo(Platform platform, Call call, FriendRequest request, string friendId, List<string> keys) => new()
    {
        FriendRequestId = request.Id, FriendAccountId = friendId, FriendScreenName = platform.Find(friendId).External?.ScreenName,
        FriendProfileData = ProfileData(platform, call, friendId, keys), Online = Live.IsOnline(friendId), SignedAccountId = Signed(platform, friendId)
    };

    static Friendship FriendshipOf(string self, string friendId) =>
        Friendships.FirstOrDefault(f => (f.A == self && f.B == friendId) || (f.A == friendId && f.B == self))
        ?? throw new ApiError(FriendFriendshipNotFound, "no friendship with " + friendId, 404);

    static FriendRequest IncomingRequest(string self, string friendId) =>
        Requests.FirstOrDefault(r => r.From == friendId && r.To == self)
        ?? throw new ApiError(FriendFriendRequestNotFound, "no friend request from " + friendId, 404);

    // the answers without fields (RemoveFriendResponse, UnblockUserResponse, MarkReceived/SeenResponse) have no table
    // of their own: a table with no field set reads as one (FlatBuffers) and writes as {} (JSON)
    static object NoFields() => new SelfActionT();

    public static void Map(WebApplication app, Platform platform)
    {
        _seed = platform.Section<Seed>("social") ?? new Seed();

        // friend requests: both ways; one between blocked users is refused; the target finds it in its inbox
        platform.Api<FriendActionT>(app, "/friend/v1/external/request/send", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            var target = platform.Find(request.PtcsAccountGuid).Id;
            if (BlockedOf(self).Any(b => b.BlockedAccountId == target) || BlockedOf(target).Any(b => b.BlockedAccountId == self))
                throw new ApiError(FriendExternalServiceBadRequest, "blocked", 403);
            var friendRequest = new FriendRequest(Guid.NewGuid().ToString(), self, target);
            Requests.Add(friendRequest);
            AddInboxMessage(target, InboxMessageType.FRIEND_REQUEST, self, new Dictionary<string, string>
            {
                ["friendRequestId"] = friendRequest.Id, ["screenName"] = call.Account.External.ScreenName
            });
            return new SendFriendRequestResponseT { Message = friendRequest.Id };
        });
        platform.Api<GetAllFriendRequestsRequestT>(app, "/friend/v1/external/request/list", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            return new GetAllFriendRequestsResponseT
            {
                IncomingFriendRequests = Requests.Where(r => r.To == self).Select(r => RequestInfo(platform, call, r, r.From, request.ProfileKeys)).ToList(),
                OutgoingFriendRequests = Requests.Where(r => r.From == self).Select(r => RequestInfo(platform, call, r, r.To, request.ProfileKeys)).ToList()
            };
        });
        // accepting or rejecting names the account that sent the request
        platform.Api<FriendActionT>(app, "/friend/v1/external/request/accept", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            var friendRequest = IncomingRequest(self, request.PtcsAccountGuid);
            Requests.Remove(friendRequest);
            var friendship = new Friendship(Guid.NewGuid().ToString(), friendRequest.From, self);
            Friendships.Add(friendship);
            return new AcceptFriendRequestResponseT { Message = friendship.Id };
        });
        platform.Api<FriendActionT>(app, "/friend/v1/external/request/reject", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            var friendRequest = IncomingRequest(self, request.PtcsAccountGuid);
            Requests.Remove(friendRequest);
            return new RejectFriendRequestResponseT { Message = friendRequest.Id };
        });

        // friends
        platform.Api<GetAllFriendsRequestT>(app, "/friend/v1/external/list", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            return new GetAllFriendsResponseT
            {
                FriendInfos = Friendships.Where(f => f.A == self || f.B == self).Select(f =>
                {
                    var friendId = f.A == self ? f.B : f.A;
                    return new FriendInfoT
                    {
                        FriendshipId = f.Id, FriendAccountId = friendId, FriendScreenName = platform.Find(friendId).External?.ScreenName,
                        FriendProfileData = ProfileData(platform, call, friendId, request.ProfileKeys), Online = Live.IsOnline(friendId),
                        SignedAccountId = Signed(platform, friendId)
                    };
                }).ToList()
            };
        });
        platform.Api<FriendActionT>(app, "/friend/v1/external/remove", (call, request) =>
        {
            Friendships.Remove(FriendshipOf(Self(call, request.ExternalToken), request.PtcsAccountGuid));
            return NoFields();
        });
        platform.Api<FriendActionT>(app, "/friend/v1/external/online", (call, request) =>
        {
            FriendshipOf(Self(call, request.ExternalToken), request.PtcsAccountGuid);
            return new GetFriendOnlineStatusResponseT { Online = Live.IsOnline(request.PtcsAccountGuid), DorbevioAccountGuid = request.PtcsAccountGuid };
        });

        // blocking ends the friendship and the requests between the two, and refuses new ones until unblocked
        platform.Api<NamedFriendActionT>(app, "/friend/v1/external/block", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            var target = platform.Find(request.PtcsAccountGuid).Id;
            Friendships.RemoveAll(f => (f.A == self && f.B == target) || (f.A == target && f.B == self));
            Requests.RemoveAll(r => (r.From == self && r.To == target) || (r.From == target && r.To == self));
            BlockedOf(self).Add(new BlockedInfoT { BlockedAccountId = target, BlockedScreenName = request.PtcsScreenName });
            return new BlockFriendRequestResponseT { Message = "blocked " + request.PtcsScreenName };
        });
        platform.Api<FriendActionT>(app, "/friend/v1/external/unblock", (call, request) =>
        {
            var self = Self(call, request.ExternalToken);
            if (request.PtcsAccountGuid == self) throw new ApiError(FriendCannotUnblockYourself, "cannot unblock yourself");
            BlockedOf(self).RemoveAll(b => b.BlockedAccountId == request.PtcsAccountGuid);
            return NoFields();
        });
        platform.Api<SelfActionT>(app, "/friend/v1/external/blocked/list", (call, request) =>
            new GetAllBlockedResponseT { BlockedInfos = BlockedOf(Self(call, request.ExternalToken)) });

        // inbox: newest first, in pages; the continue key is the last message id of the page before
        platform.Api<LatestInboxMessagesRequestT>(app, "/inbox/v1/external/latest", (call, request) =>
        {
            var latest = Enumerable.Reverse(InboxOf(call.Account.Id)).ToList();
            var start = 0;
            if (request.PaginationContinueKey != null)
            {
                start = latest.FindIndex(m => m.MessageId == request.PaginationContinueKey) + 1;
                if (start == 0) throw new ApiError(InboxBadMessageId, "unknown continue key " + request.PaginationContinueKey, 404);
            }
            var page = latest.Skip(start).Take(_seed.InboxPageSize).ToList();
            var more = start + page.Count < latest.Count;
            return new LatestInboxMessagesResponseT { InboxMessages = page, HasMoreMessages = more, PaginationContinueKey = more ? page[^1].MessageId : null };
        });
        platform.Api<GetInboxMessageRequestT>(app, "/inbox/v1/external/get", (call, request) =>
            new GetInboxMessageResponseT { InboxMessageInfo = MessageOf(call, request.MessageId) });
        platform.Api<MarkReceivedRequestT>(app, "/inbox/v1/external/received", (call, request) =>
        {
            MessageOf(call, request.MessageId).ReceivedOn = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return NoFields();
        });
        platform.Api<MarkSeenRequestT>(app, "/inbox/v1/external/seen", (call, request) =>
        {
            MessageOf(call, request.MessageId).SeenOn = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return NoFields();
        });
    }

    static InboxMessageInfoT MessageOf(Call call, string messageId) =>
        InboxOf(call.Account.Id).FirstOrDefault(m => m.MessageId == messageId) ?? throw new ApiError(InboxBadMessageId, "unknown message " + messageId, 404);
}

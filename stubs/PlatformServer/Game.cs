// Part of the STAND-IN for the platform's servers (see Program.cs): the matchmaker, direct matches, the game server
// (tickets, games, relayed game messages with their timers) and the queries a game's engine would answer.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.daldedor.studio.contracts.client_config;
using com.daldedor.studio.contracts.client_gameserver;
using com.daldedor.studio.contracts.client_inbox;
using com.daldedor.studio.contracts.client_matchmaker;
using com.daldedor.studio.contracts.client_query;
using com.daldedor.studio.contracts.client_signeddata;

namespace PlatformServer;

public static class Game
{
    const int GameServerInvalidTicket = 15001, GameServerMismatchedTicket = 15002, GameServerNotAllowed = 15005,
        MatchmakerEngineDeniedEntry = 16100, MatchmakerInvalidDirectMatchRequest = 16101;

    /// <summary>The "game" part of the seed.</summary>
    public class Seed
    {
        public ServiceInfoResponseT ServiceInfo = new();
        public int TurnMilliseconds = 30000;
        public int GameMilliseconds = 600000;
    }

    class Ticket
    {
        public string AccountId;
        public GameState Game;
    }

    class GameState
    {
        public string Id;
        public string MmToken;
        public List<string> Players = new();
        public HashSet<string> Joined = new();
        public DateTime Started = DateTime.UtcNow;
    }

    /// <summary>A proposed direct match, until it is accepted or cancelled.</summary>
    class Proposal
    {
        public string Proposer;
        public long Txid;
        public string Target;
    }

    static Seed _seed = new();
    // the matchmaker's queue: account id and the txid of its BeginMatchmaking, first come first paired
    static readonly List<(string AccountId, long Txid)> Queue = new();
    static readonly Dictionary<string, Proposal> Proposals = new();
    static readonly Dictionary<string, Ticket> Tickets = new();
    static readonly Dictionary<string, GameState> Games = new();
    // contexts already claimed, per account id
    static readonly Dictionary<string, HashSet<string>> Claims = new();

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    static string Base64(List<byte> bytes) => bytes == null ? "" : Convert.ToBase64String(bytes.ToArray());

    static List<byte> Sign(Platform platform, string data) => platform.Sign(data).ToList();

    static bool Verify(Platform platform, string data, List<byte> signature) => platform.Verify(data, signature?.ToArray());

    static string InvitationData(DirectMatchInvitationT i) => $"invitation|{i.SourceAccountId}|{i.MmToken}|{i.IssuedAt}|{Base64(i.SharedContext)}";

    static string MatchContextData(SignedMatchContextT c) => $"match|{c.MmToken}|{c.IssuedAt}|{Base64(c.MatchContext)}";

    static List<byte> Json(object value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, Formatting.None)).ToList();

    static string Text(List<byte> bytes) => bytes == null ? null : Encoding.UTF8.GetString(bytes.ToArray());

    /// <summary>Makes the game of a match and sends each player its JoinGame with its own ticket.</summary>
    static void Match(Platform platform, string mmToken, params (string AccountId, long Txid)[] players)
    {
        var game = new GameState { Id = "game-" + Guid.NewGuid(), MmToken = mmToken, Players = players.Select(p => p.AccountId).ToList() };
        Games[game.Id] = game;
        foreach (var (accountId, txid) in players)
        {
            var ticket = "ticket-" + Guid.NewGuid();
            Tickets[ticket] = new Ticket { AccountId = accountId, Game = game };
            Live.Push(accountId, new JoinGameT { Txid = txid, MmToken = mmToken, Region = platform.Region, Ticket = ticket });
        }
    }

    static void Deny(Session session, long txid, int code, string message) =>
        session.Push(new MatchmakingDeniedT { Txid = txid, ErrorCode = code, Message = message });

    public static void Map(WebApplication app, Platform platform)
    {
        _seed = platform.Section<Seed>("game") ?? new Seed();

        // matchmaking: the first two queued players that are still online make a game
        Live.On<BeginMatchmakingT>((session, request) =>
        {
            var accountId = session.Account.Id;
            if (Queue.Any(q => q.AccountId == accountId))
            {
                Deny(session, request.Txid, MatchmakerEngineDeniedEntry, "already matchmaking");
                return;
            }
            Queue.Add((accountId, request.Txid));
            Queue.RemoveAll(q => !Live.IsOnline(q.AccountId));
            if (Queue.Count < 2) return;
            var pair = Queue.Take(2).ToArray();
            Queue.RemoveRange(0, 2);
            Match(platform, "mm-" + Guid.NewGuid(), pair);
        });
        Live.On<CancelMatchmakingT>((session, request) =>
        {
            Queue.RemoveAll(q => q.AccountId == session.Account.Id);
            session.Push(new MatchmakingCancelledT { Txid = request.Txid });
        });

        // direct matches: invitations, match contexts and cancellation tokens are signed here and verified when they come back
        Live.On<ProposeDirectMatchT>((session, request) =>
        {
            var target = request.TargetAccountId;
            if (!Social.IsSigned(platform, target))
            {
                Deny(session, request.Txid, MatchmakerInvalidDirectMatchRequest, "target account id is not signed by the platform");
                return;
            }
            var mmToken = "dm-" + Guid.NewGuid();
            var issuedAt = Now;
            Proposals[mmToken] = new Proposal { Proposer = session.Account.Id, Txid = request.Txid, Target = target.AccountId };
            var invitation = new DirectMatchInvitationT { SourceAccountId = session.Account.Id, MmToken = mmToken, IssuedAt = issuedAt, SharedContext = request.Context };
            invitation.Signature = Sign(platform, InvitationData(invitation));
            Live.Push(target.AccountId, invitation);
            Social.AddInboxMessage(target.AccountId, InboxMessageType.MATCH_REQUEST, session.Account.Id, new Dictionary<string, string> { ["mmToken"] = mmToken });
            var context = new SignedMatchContextT { MmToken = mmToken, IssuedAt = issuedAt, MatchContext = request.Context };
            context.Signature = Sign(platform, MatchContextData(context));
            session.Push(context);
        });
        Live.On<AcceptDirectMatchT>((session, request) =>
        {
            var invitation = request.Invitation;
            var proposal = invitation == null ? null : Proposals.GetValueOrDefault(invitation.MmToken ?? "");
            if (proposal == null || proposal.Target != session.Account.Id || !Verify(platform, InvitationData(invitation), invitation.Signature))
            {
                Deny(session, request.Txid, MatchmakerInvalidDirectMatchRequest, "not a valid invitation for this account");
                return;
            }
            Proposals.Remove(invitation.MmToken);
            Match(platform, invitation.MmToken, (proposal.Proposer, proposal.Txid), (session.Account.Id, request.Txid));
        });
        Live.On<CancelDirectMatchT>((session, request) =>
        {
            var context = request.SignedMatchContext;
            var proposal = context == null ? null : Proposals.GetValueOrDefault(context.MmToken ?? "");
            if (proposal == null || proposal.Proposer != session.Account.Id || !Verify(platform, MatchContextData(context), context.Signature))
            {
                Deny(session, 0, MatchmakerInvalidDirectMatchRequest, "not a valid match context of this account");
                return;
            }
            Proposals.Remove(context.MmToken);
            var token = new CancellationTokenT { MmToken = context.MmToken, IssuedAt = Now };
            token.Signature = Sign(platform, $"cancel|{token.MmToken}|{token.IssuedAt}");
            Live.Push(proposal.Target, token);
            session.Push(new MatchmakingCancelledT { Txid = proposal.Txid });
        });

        // game server: a ticket joins its game; a joined player's game message goes to the game's players with its timers
        platform.Api<JoinGameRequestT>(app, "/gameserver/v1/external/join", (call, request) =>
        {
            var ticket = Tickets.GetValueOrDefault(request.Ticket ?? "") ?? throw new ApiError(GameServerInvalidTicket, "unknown ticket", 404);
            if (ticket.AccountId != call.Account.Id) throw new ApiError(GameServerMismatchedTicket, "ticket of another account", 403);
            var context = request.MatchContext;
            if (context != null && (context.MmToken != ticket.Game.MmToken || !Verify(platform, MatchContextData(context), context.Signature)))
                throw new ApiError(GameServerMismatchedTicket, "match context does not fit the ticket", 403);
            ticket.Game.Joined.Add(call.Account.Id);
            return new JoinGameResponseT { GameId = ticket.Game.Id };
        });
        Live.On<GameMessageT>((session, message) =>
        {
            var game = Games.GetValueOrDefault(message.GameId ?? "");
            if (game == null || !game.Joined.Contains(session.Account.Id))
                throw new ApiError(GameServerNotAllowed, "not a player of game " + message.GameId, 403);
            // the turn passes to the next player; the game's clock runs from its start
            var next = game.Players[(game.Players.IndexOf(session.Account.Id) + 1) % game.Players.Count];
            var left = _seed.GameMilliseconds - (int) (DateTime.UtcNow - game.Started).TotalMilliseconds;
            var timers = new List<GameTimerT>
            {
                new() { Tag = "turn:" + next, DurationMilliseconds = _seed.TurnMilliseconds },
                new() { Tag = "game", DurationMilliseconds = Math.Max(0, left) }
            };
            foreach (var player in game.Joined)
                Live.Push(player, new PlayerMessageT { GameId = game.Id, Message = message.Message, Timers = timers });
        });
        platform.Api<object>(app, "/gameserver/v1/external/info", (call, request) => _seed.ServiceInfo);

        // queries, as the game's engine would answer them
        platform.Api<QueryRequestT>(app, "/gameserver/v1/external/query", (call, request) =>
        {
            var result = Json(new { queryId = request.QueryId, accountId = call.Account.Id, context = Text(request.GameContext), contextBytes = request.GameContext?.Count ?? 0 });
            Live.Push(call.Account.Id, new QueryMessageT { QueryId = request.QueryId, Message = result });
            return new QueryResponseT { Result = result };
        });
        platform.Api<ClaimQueryRequestT>(app, "/gameserver/v1/external/query/claim", (call, request) =>
        {
            var accountId = call.Account.Id;
            if (!Claims.TryGetValue(accountId, out var contexts)) Claims[accountId] = contexts = new();
            var claimed = !contexts.Add(Base64(request.Context));
            var (_, profile) = UserData.ProfileOf(platform, call, null);
            var result = new JObject
            {
                ["profile"] = new JObject((request.Keys ?? new()).Select(k => new JProperty(k, profile.FirstOrDefault(p => p.Key == k)?.Data))),
                ["configs"] = new JObject((request.ConfigDocIds ?? new()).Select(id => new JProperty(id,
                    new JObject(UserData.Document(new GetConfigDocumentRequestT { Id = id }).Data.Select(d => new JProperty(d.Key, d.Value.ContentString))))))
            };
            if (request.InventoryNeeded) result["inventory"] = JArray.FromObject(UserData.InventoryOf(accountId).Select(i => new { hi = i.Hi, lo = i.Lo, count = i.Count }));
            if (request.WalletNeeded) result["wallet"] = JObject.FromObject(UserData.WalletOf(accountId));
            return new ClaimQueryResponseT { Result = Json(result), AlreadyClaimed = claimed };
        });
        // the target account's public profile (all of it for the caller's own) and, per further account id, the named keys
        platform.Api<ProfileQueryRequestT>(app, "/gameserver/v1/external/query/profile", (call, request) =>
        {
            var result = new JObject();
            var (target, profile) = UserData.ProfileOf(platform, call, request.TargetKey);
            result[target] = new JObject(profile.Where(p => !p.Private || target == call.Account.Id).Select(p => new JProperty(p.Key, p.Data)));
            foreach (var entry in request.AdditionalKeys ?? new())
            {
                var (owner, values) = UserData.ProfileOf(platform, call, entry.Key);
                result[owner] = new JObject(values.Where(p => entry.Value.Contains(p.Key) && (!p.Private || owner == call.Account.Id)).Select(p => new JProperty(p.Key, p.Data)));
            }
            return new QueryResponseT { Result = Json(result) };
        });
        platform.Api<InfoQueryRequestT>(app, "/gameserver/v1/external/query/info", (call, request) =>
        {
            var account = call.Account;
            return new QueryResponseT
            {
                Result = Json(new
                {
                    accountId = account.Id, externalId = account.External?.ExternalId, screenName = account.External?.ScreenName, country = account.External?.Country,
                    wallet = UserData.WalletOf(account.Id), items = UserData.InventoryOf(account.Id).Sum(i => i.Count), context = Text(request.Context)
                })
            };
        });
    }
}

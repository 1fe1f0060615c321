/*
 * End-to-end tests that drive signed-in clients against the shared "platform" fixture, covering
 * matchmaking, joining games by ticket, in-game messages and their timers, direct matches between
 * friends, and the query and claim calls. Each test builds fresh clients and shares no accounts
 * except the seed users. In every test the PlatformFixture.Next waiter is created before the
 * command that triggers the push, because a message that arrives before its handler exists is
 * missed and the wait times out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Platform.Sdk.Models;
using Platform.Sdk.Models.GameServer;
using Platform.Sdk.Models.Inbox;
using Platform.Sdk.Models.Matchmaking;
using Platform.Sdk.Models.Query;
using Xunit;

namespace Platform.Sdk.Tests
{
   [Collection("platform")]
   public class GameTests
   {
      private readonly PlatformFixture _platform;

      public GameTests(PlatformFixture platform)
      {
         _platform = platform;
      }

      /// <summary>
      /// Registers a new account through the fixture and then opens the live session that later
      /// commands and pushes travel over.
      /// </summary>
      private async Task<Client> Connected()
      {
         var client = await _platform.Registered();
         await client.Connect();
         return client;
      }

      /// <summary>
      /// Encodes a context string as UTF-8; for example, "board:3" gives the 7 bytes that the query
      /// test expects to get back.
      /// </summary>
      private static byte[] Bytes(string text) => Encoding.UTF8.GetBytes(text);

      [Fact]
      public async Task QueuedPlayersAreMatchedJoinTheGameAndExchangeMessages()
      {
         var alice = await Connected();
         var bob = await Connected();
         var outsider = await Connected();
         var aliceJoin = PlatformFixture.Next<JoinGame>(alice);
         var bobJoin = PlatformFixture.Next<JoinGame>(bob);
         // Both clients queue with the same context bytes, and their txids 1 and 7 come back
         // unchanged in each JoinGame; the outsider never queues.
         alice.Send(Commands.BeginMatchmaking, new BeginMatchmaking(1, Bytes("ranked")));
         bob.Send(Commands.BeginMatchmaking, new BeginMatchmaking(7, Bytes("ranked")));

         var (a, b) = (await aliceJoin, await bobJoin);
         Assert.Equal((1L, 7L), (a.txid, b.txid));
         // A shared mmToken marks both players as being in one match, while each player gets its
         // own ticket.
         Assert.Equal(a.mmToken, b.mmToken);
         Assert.NotEqual(a.ticket, b.ticket);
         Assert.Equal("local-1", a.region);

         // a ticket is its owner's only
         ErrorResponse error = null;
         // With a failure callback, JoinGame returns null and hands over the error instead of
         // throwing. An unknown ticket and another player's ticket give different codes.
         Assert.Null(await alice.JoinGame("no-such-ticket", failure: e => error = e));
         Assert.Equal(ErrorCodes.GameServerInvalidTicket, error.FirstError.code);
         Assert.Null(await bob.JoinGame(a.ticket, failure: e => error = e));
         Assert.Equal(ErrorCodes.GameServerMismatchedTicket, error.FirstError.code);

         var gameId = (await alice.JoinGame(a.ticket)).gameId;
         Assert.Equal(gameId, (await bob.JoinGame(b.ticket)).gameId);

         var toAlice = PlatformFixture.Next<PlayerMessage>(alice);
         var toBob = PlatformFixture.Next<PlayerMessage>(bob);
         // The anonymous object is sent as JSON, and the sender also receives its own move, which
         // is checked at the end of this block.
         alice.Send(Commands.GameMessage, GameMessage.FromJson(gameId, new { move = "e4" }));
         var message = await toBob;
         Assert.Equal((gameId, "e4"), (message.gameId, (string) message.AsJson<JObject>()["move"]));
         // The first timer is the turn timer: it is tagged with the account whose turn comes next
         // and lasts 30000 ms. The second is the game timer, checked as a range because part of it
         // may already have run.
         Assert.Equal(("turn:" + bob.AccountId, 30000), (message.timers[0].tag, message.timers[0].durationMilliseconds));
         Assert.Equal("game", message.timers[1].tag);
         Assert.InRange(message.timers[1].durationMilliseconds, 500000, 600000);
         Assert.Equal("e4", (await toAlice).AsJson<JObject>()["move"]);

         // A Next task completes only once, so the reply needs a new waiter. The reply passes the
         // turn back, so the tag now names the first player.
         toAlice = PlatformFixture.Next<PlayerMessage>(alice);
         bob.Send(Commands.GameMessage, GameMessage.FromJson(gameId, new { move = "e5" }));
         Assert.Equal("turn:" + alice.AccountId, (await toAlice).timers[0].tag);

         // A client that never joined the game gets a pushed ErrorMessage instead of having its
         // move relayed.
         var refused = PlatformFixture.Next<ErrorMessage>(outsider);
         outsider.Send(Commands.GameMessage, GameMessage.FromJson(gameId, new { move = "resign" }));
         Assert.Equal(ErrorCodes.GameServerNotAllowed, (await refused).errorCode);

         var info = await outsider.GetServiceInfo();
         Assert.Equal(("platform-stand-in", "stand-in-1"), (info.image, info.engineVersion));
         await Task.WhenAll(alice.Disconnect(), bob.Disconnect(), outsider.Disconnect());
      }

      [Fact]
      public async Task MatchmakingTwiceIsDeniedAndCancelLeavesTheQueue()
      {
         var client = await Connected();
         // Denials are collected rather than awaited once, so the end of the test can check that
         // exactly one arrived.
         var denied = new ConcurrentQueue<MatchmakingDenied>();
         client.AddHandler<MatchmakingDenied>(denied.Enqueue);
         // A second begin while already queued is denied, and the denial carries that command's
         // txid, 2.
         client.Send(Commands.BeginMatchmaking, new BeginMatchmaking(1, null));
         client.Send(Commands.BeginMatchmaking, new BeginMatchmaking(2, null));
         await LiveSessionTests.Until(() => denied.Count == 1, "denied");
         Assert.Equal((2L, ErrorCodes.MatchmakerEngineDeniedEntry), (denied.Single().txid, denied.Single().errorCode));

         var cancelled = PlatformFixture.Next<MatchmakingCancelled>(client);
         client.Send(Commands.CancelMatchmaking, new CancelMatchmaking(3));
         Assert.Equal(3, (await cancelled).txid);

         // out of the queue: beginning again is not denied
         cancelled = PlatformFixture.Next<MatchmakingCancelled>(client);
         // Begin and cancel go out back to back and only the cancel is awaited; the unchanged
         // denial count shows this begin was accepted.
         client.Send(Commands.BeginMatchmaking, new BeginMatchmaking(4, null));
         client.Send(Commands.CancelMatchmaking, new CancelMatchmaking(5));
         Assert.Equal(5, (await cancelled).txid);
         Assert.Single(denied);
         await client.Disconnect();
      }

      [Fact]
      public async Task DirectMatchWithAFriendIsAcceptedCancelledOrDeniedForABadSignature()
      {
         // seed users of this test only: friends once, for the signed account id
         var sybil = await _platform.LoggedIn("sybil");
         var trent = await _platform.LoggedIn("trent");
         // The friendship is made over REST before either client connects. The friend list then
         // yields the signed account id that a proposal must carry, and Single fails if the
         // proposer has any other friend.
         await sybil.SendFriendRequest("token-sybil", trent.AccountId);
         await trent.AcceptFriendRequest("token-trent", sybil.AccountId);
         var signedTrent = (await sybil.GetAllFriends("token-sybil", new string[0])).friendInfos.Single().signedAccountId;
         await trent.Connect();
         await sybil.Connect();

         var invited = PlatformFixture.Next<DirectMatchInvitation>(trent);
         var matchContext = PlatformFixture.Next<SignedMatchContext>(sybil);
         // One proposal yields three results that share one mmToken and the "casual" context: the
         // proposer's signed match context, the invitee's pushed invitation, and a MATCH_REQUEST
         // inbox entry.
         sybil.Send(Commands.ProposeDirectMatch, new ProposeDirectMatch(11, signedTrent, Bytes("casual")));
         var (invitation, context) = (await invited, await matchContext);
         Assert.Equal((sybil.AccountId, context.mmToken, "casual"), (invitation.sourceAccountId, invitation.mmToken, Encoding.UTF8.GetString(invitation.sharedContext)));
         Assert.Equal("casual", Encoding.UTF8.GetString(context.matchContext));
         var request = (await trent.GetLatestInboxMessages()).inboxMessages[0];
         Assert.Equal((InboxMessageType.MATCH_REQUEST, sybil.AccountId, invitation.mmToken), (request.type, request.senderId, request.data["mmToken"]));

         var sybilJoin = PlatformFixture.Next<JoinGame>(sybil);
         var trentJoin = PlatformFixture.Next<JoinGame>(trent);
         // Accepting hands the invitation back. Each JoinGame carries its own command's txid: 11
         // for the proposal and 21 for the acceptance.
         trent.Send(Commands.AcceptDirectMatch, new AcceptDirectMatch(21, invitation, null));
         var (s, t) = (await sybilJoin, await trentJoin);
         Assert.Equal((11L, 21L, invitation.mmToken, invitation.mmToken), (s.txid, t.txid, s.mmToken, t.mmToken));
         // Only the proposer passes its signed match context when joining, and both still reach
         // the same game.
         var gameId = (await sybil.JoinGame(s.ticket, context)).gameId;
         Assert.Equal(gameId, (await trent.JoinGame(t.ticket)).gameId);

         matchContext = PlatformFixture.Next<SignedMatchContext>(sybil);
         sybil.Send(Commands.ProposeDirectMatch, new ProposeDirectMatch(12, signedTrent, null));
         context = await matchContext;
         var token = PlatformFixture.Next<CancellationToken>(trent);
         var cancelled = PlatformFixture.Next<MatchmakingCancelled>(sybil);
         // The invitee learns of the cancel through a CancellationToken with the proposal's
         // mmToken. The proposer's MatchmakingCancelled echoes txid 12, because CancelDirectMatch
         // carries no txid of its own.
         sybil.Send(Commands.CancelDirectMatch, new CancelDirectMatch(signedTrent, context));
         Assert.Equal(context.mmToken, (await token).mmToken);
         Assert.Equal(12, (await cancelled).txid);

         var denied = PlatformFixture.Next<MatchmakingDenied>(sybil);
         // The forged id keeps the real account id and issue time but replaces the signature
         // bytes, so proposal 13 is denied as an invalid direct match request.
         var forged = new SignedAccountId(trent.AccountId, signedTrent.issuedAt, new byte[32]);
         sybil.Send(Commands.ProposeDirectMatch, new ProposeDirectMatch(13, forged, null));
         Assert.Equal((13L, ErrorCodes.MatchmakerInvalidDirectMatchRequest), ((await denied).txid, (await denied).errorCode));
         await Task.WhenAll(sybil.Disconnect(), trent.Disconnect());
      }

      [Fact]
      public async Task QueryAnswersAndPushesItsQueryMessage()
      {
         var client = await Connected();
         var pushed = PlatformFixture.Next<QueryMessage>(client);
         // The result echoes the query id, the caller's account, the context text and its byte
         // count: "board:3" is 7 UTF-8 bytes.
         var response = await client.Query("q-42", Bytes("board:3"));
         var result = response.resultAsJson<JObject>();
         Assert.Equal(("q-42", client.AccountId, "board:3", 7), ((string) result["queryId"], (string) result["accountId"], (string) result["context"], (int) result["contextBytes"]));
         // The same result is also pushed as a QueryMessage and is compared as text.
         var message = await pushed;
         Assert.Equal(("q-42", response.resultAsString()), (message.queryId, message.messageAsString()));
         await client.Disconnect();
      }

      [Fact]
      public async Task ClaimGathersTheAskedDataAndReportsASecondClaim()
      {
         var client = await _platform.Registered();
         // The first claim for "reward-1" returns the requested profile field and config, together
         // with inventory and wallet data.
         var first = await client.ClaimQuery(new List<string> { "title" }, new List<string> { "game-settings" }, true, true, Bytes("reward-1"));
         Assert.False(first.alreadyClaimed);
         var result = first.resultAsJson<JObject>();
         Assert.Equal("Rookie", (string) result["profile"]["title"]);
         Assert.Equal("normal", (string) result["configs"]["game-settings"]["difficulty"]);
         Assert.Equal(new[] { 5, 1 }, result["inventory"].Select(i => (int) i["count"]));
         Assert.Equal(100, (long) result["wallet"]["coins"]);

         // Repeating "reward-1" is reported as already claimed. With both flags false, the result
         // holds only the profile field and an empty configs object, and the exact string also
         // fixes the key order.
         var second = await client.ClaimQuery(new List<string> { "avatar" }, null, false, false, Bytes("reward-1"));
         Assert.True(second.alreadyClaimed);
         Assert.Equal("{\"profile\":{\"avatar\":\"red-fox\"},\"configs\":{}}", second.resultAsString());
         // A different context counts as a new claim, even when both lists are null.
         Assert.False((await client.ClaimQuery(null, null, false, false, Bytes("reward-2"))).alreadyClaimed);
      }

      [Fact]
      public async Task ProfileAndInfoQueriesAnswerFromTheAccounts()
      {
         var client = await _platform.LoggedIn("alice");
         var target = await _platform.Registered();

         // The caller asks for the extra field "email" on its own account, while the target
         // account answers with only avatar and title, in that order.
         var additional = new Dictionary<string, List<string>> { { client.AccountId, new List<string> { "email" } } };
         var profiles = (await client.ProfileQuery(target.AccountId, additional, Bytes("lobby"))).resultAsJson<JObject>();
         Assert.Equal(new[] { "avatar", "title" }, ((JObject) profiles[target.AccountId]).Properties().Select(p => p.Name));
         Assert.Equal("player@example.com", (string) profiles[client.AccountId]["email"]);

         // The info query answers from the caller's own account and echoes the context text.
         var info = (await client.InfoQuery(Bytes("lobby"))).resultAsJson<JObject>();
         Assert.Equal((client.AccountId, "ext-alice", "Alice", "DE", "lobby"),
            ((string) info["accountId"], (string) info["externalId"], (string) info["screenName"], (string) info["country"], (string) info["context"]));
      }
   }
}

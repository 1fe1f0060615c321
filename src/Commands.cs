/*
 * Holds one shared Command instance per outgoing message type, each fixed to a destination path
 * whose frame header bytes are built once when the class initializes.
 */
using Platform.Sdk.Models.Account;
using Platform.Sdk.Models.GameServer;
using Platform.Sdk.Models.Matchmaking;
using Platform.Sdk.Models.WebSocket;

namespace Platform.Sdk
{
   public static class Commands
   {
      /// <summary>
      /// All five matchmaking commands send to this one destination; the receiver can tell them
      /// apart only by the pay header, which Command fills with the payload type name.
      /// </summary>
      private const string MatchMakingIntake = "/app/mm";
      /// <summary>
      /// The fields are static readonly, so every client shares the same prebuilt header bytes.
      /// </summary>
      public static readonly Command<PingPayload> Ping = new Command<PingPayload>("/app/ping");
      public static readonly Command<HeartbeatPayload> Heartbeat = new Command<HeartbeatPayload>("/app/hb");
      public static readonly Command<SessionUpdatePayload> Refresh = new Command<SessionUpdatePayload>("/app/refresh");
      public static readonly Command<GameMessage> GameMessage = new Command<GameMessage>("/app/game/request");
      public static readonly Command<SessionStart> SessionStart = new Command<SessionStart>("/app/session-start");

      public static readonly Command<BeginMatchmaking> BeginMatchmaking = new Command<BeginMatchmaking>(MatchMakingIntake);
      public static readonly Command<CancelMatchmaking> CancelMatchmaking = new Command<CancelMatchmaking>(MatchMakingIntake);

      public static readonly Command<ProposeDirectMatch> ProposeDirectMatch = new Command<ProposeDirectMatch>(MatchMakingIntake);
      public static readonly Command<CancelDirectMatch> CancelDirectMatch = new Command<CancelDirectMatch>(MatchMakingIntake);
      public static readonly Command<AcceptDirectMatch> AcceptDirectMatch = new Command<AcceptDirectMatch>(MatchMakingIntake);
   }
}

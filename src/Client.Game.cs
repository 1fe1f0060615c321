/*
 * Client calls for joining a game server, reading its service info and running server-side
 * queries. Each method builds its request from the arguments and goes through Call. With an
 * ErrorHandler a failure gives a null result; without one it throws PlatformException. The byte[]
 * context arguments go to the request constructors as given.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Platform.Sdk.Models;
using Platform.Sdk.Models.GameServer;
using Platform.Sdk.Models.Query;

namespace Platform.Sdk
{
   public partial class Client
   {
      #region game server

      /// <summary>
      /// Joins the game of a matchmaker's ticket (JoinGame message); a direct match may pass its signed match context.
      /// </summary>
      public Task<JoinGameResponse> JoinGame(string ticket, SignedMatchContext matchContext = null, ErrorHandler failure = null)
      {
         return Call<JoinGameResponse>("/gameserver/v1/external/join", new JoinGameRequest(ticket, matchContext), failure);
      }

      public Task<ServiceInfoResponse> GetServiceInfo(ErrorHandler failure = null)
      {
         return Call<ServiceInfoResponse>("/gameserver/v1/external/info", null, failure);
      }

      #endregion

      #region queries

      /// <summary>
      /// Query, ProfileQuery and InfoQuery all answer with QueryResponse, so one reader of that
      /// type serves all three.
      /// </summary>
      public Task<QueryResponse> Query(string queryId, byte[] gameContext, ErrorHandler failure = null)
      {
         return Call<QueryResponse>("/gameserver/v1/external/query", new QueryRequest(queryId, gameContext), failure);
      }

      /// <summary>
      /// Unlike the friend and coupon calls, this method takes List arguments directly and makes no
      /// copy of its own.
      /// </summary>
      public Task<ClaimQueryResponse> ClaimQuery(List<string> keys, List<string> configDocIds, bool inventoryNeeded, bool walletNeeded, byte[] context, ErrorHandler failure = null)
      {
         var request = new ClaimQueryRequest(keys, configDocIds, inventoryNeeded, walletNeeded, context);
         return Call<ClaimQueryResponse>("/gameserver/v1/external/query/claim", request, failure);
      }

      public Task<QueryResponse> ProfileQuery(string targetKey, Dictionary<string, List<string>> additionalKeys, byte[] context, ErrorHandler failure = null)
      {
         return Call<QueryResponse>("/gameserver/v1/external/query/profile", new ProfileQueryRequest(targetKey, additionalKeys, context), failure);
      }

      public Task<QueryResponse> InfoQuery(byte[] context, ErrorHandler failure = null)
      {
         return Call<QueryResponse>("/gameserver/v1/external/query/info", new InfoQueryRequest(context), failure);
      }

      #endregion
   }
}

/*
 * Pairs a game id with a payload; FromJson turns any value into UTF-8 JSON bytes through
 * Utils.ToJsonBytes.
 */
using Platform.Sdk.Util;

namespace Platform.Sdk.Models.GameServer
{
    public class GameMessage 
    { 
        public string gameId;
        public byte[] message;

        public static GameMessage FromJson<T>(string gameId, T message) 
        { 
            return new GameMessage { gameId = gameId, message = Utils.ToJsonBytes(message) };
        }
    }
}

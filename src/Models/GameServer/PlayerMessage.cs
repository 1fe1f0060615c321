/*
 * A game message for a player, made of the game id, the raw message bytes and internal timers,
 * each a tag with a duration in milliseconds. AsString decodes the bytes as UTF-8, and AsJson
 * passes them to Utils.FromJsonBytes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Platform.Sdk.Util;
using System.Text;

namespace Platform.Sdk.Models.GameServer {
  internal class GameTimer
  {
    public string tag;
    public int durationMilliseconds;

    public override string ToString()
    {
      return $"[{tag}({durationMilliseconds} ms)]";
    }
  }

  public class PlayerMessage
  {
    public string gameId;
    public byte[] message;
    /// <summary>
    /// JsonProperty makes the serializer include this non-public field.
    /// </summary>
    [JsonProperty]
    internal List<GameTimer> timers;

    public string AsString()
    {
      return Encoding.UTF8.GetString(message);
    }

    public T AsJson<T>()
    {
      return Utils.FromJsonBytes<T>(message);
    }
  }
}

/*
 * A player's collection with its id, name, metadata and member items, all readonly after
 * construction. ToString lists the items through DumpList from the Util namespace.
 */
using System.Collections.Generic;
using Platform.Sdk.Util;

namespace Platform.Sdk.Models.Commerce
{
  public class PlayerCollection
  {
    public readonly string id;
    public readonly string name;
    public readonly List<PlayerItem> items;
    public readonly string metadata;

    public PlayerCollection(string id, string name, List<PlayerItem> items, string metadata)
    {
      this.id = id;
      this.name = name;
      this.items = items;
      this.metadata = metadata;
    }

    public override string ToString()
    {
      return "id: " + id + ", name: " + name + ", items: " + items.DumpList() + ", metadata: " + metadata;
    }
  }
}

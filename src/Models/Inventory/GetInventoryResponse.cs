/*
 * Inventory items with a version number. ToString prints the items through Utils.DumpList, which
 * shows "(null)" for a null list.
 */
using System.Collections.Generic;

using Platform.Sdk.Util;

namespace Platform.Sdk.Models.Inventory
{
    public class GetInventoryResponse
    {
        public List<CountedItem> items;
        public long version;

        public override string ToString()
        {
            return $"Version: {version}, Items: {Utils.DumpList(items)}";
        }
    }
}

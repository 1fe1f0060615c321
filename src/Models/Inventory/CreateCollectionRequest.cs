/*
 * Request to create a named collection from a list of counted items. metadata is optional and
 * stays null when it is omitted.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inventory
{
    public class CreateCollectionRequest 
    {
        public readonly string name;
        public readonly List<CountedItem> items;
        public readonly string metadata;

        public CreateCollectionRequest(string name, List<CountedItem> items, string metadata = null)
        {
            this.name = name;
            this.items = items;
            this.metadata = metadata;
        }
    }
}

/*
 * Request to update the collection named by collectionId. It carries a name, a list of counted
 * items and optional metadata, which defaults to null.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inventory
{
    public class UpdateCollectionRequest
    {
        public readonly string collectionId;
        public readonly string name;
        public readonly List<CountedItem> items;
        public readonly string metadata;

        public UpdateCollectionRequest(string collectionId, string name, List<CountedItem> items, string metadata = null)
        {
            this.collectionId = collectionId;
            this.name = name;
            this.items = items;
            this.metadata = metadata;
        }
    }
}

/*
 * Lists collection summaries, each holding an id, a name and metadata.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inventory
{
    public class ListCollectionsResponse
    {
        public List<CollectionInfo> collections;
    }
}

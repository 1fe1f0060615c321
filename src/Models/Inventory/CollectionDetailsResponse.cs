/*
 * Holds several collections; ToString joins each collection's own ToString text with commas.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inventory
{
    public class CollectionDetailsResponse
    {
        public List<GetCollectionResponse> collections;

        public override string ToString()
        {
            return string.Join(",", collections);
        }
    }
}

/*
 * One collection with its items. ToString lists the fields in order and joins the items with ", ",
 * using each CountedItem's own text.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inventory
{
    public class GetCollectionResponse
    {
        public string collectionId;
        public string name;
        public List<CountedItem> items;
        public string metadata;

        public override string ToString()
        {
            return "collectionId : " + collectionId + ", name : " + name + ", items : " + string.Join(", ", items) + ", metadata : " + metadata;
        }
    }
}

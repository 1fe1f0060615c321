using System.Collections.Generic;

namespace Platform.Sdk.Models.Inventory
{
    /// <summary>
    /// Part of V2 of the inventory service API;
    /// represents a collection from inventory server as a round-trippable object
    /// (i.e. can create this class and send to server and the serialization produced will be accurate to the class)
    /// </summary>
    public class CollectionDetail
    {
        public string id;
        public string name;
        public List<CountedItem> items;
        public string metadata;

        /// <summary>
        /// The parameterless constructor lets the JSON serializer create the object before filling
        /// its fields.
        /// </summary>
        public CollectionDetail()
        {
        }
    
        /// <summary>
        /// Parameter order differs from field order: metadata comes before items.
        /// </summary>
        public CollectionDetail(string id, string name, string metadata, List<CountedItem> items)
        {
            this.id = id;
            this.name = name;
            this.metadata = metadata;
            this.items = items;
        }
    }
}

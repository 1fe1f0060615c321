/*
 * Summary of one collection: its id, name and metadata, with no items.
 */
namespace Platform.Sdk.Models.Inventory
{
    public class CollectionInfo 
    {
        public string collectionId;
        public string name;
        public string metadata;
    }
}

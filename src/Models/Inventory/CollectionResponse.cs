/*
 * Reply that carries only the id of a collection.
 */
namespace Platform.Sdk.Models.Inventory
{
    public class CollectionResponse
    {
        public string collectionId;
    }
}

/*
 * Request naming, by its id, the collection to fetch.
 */
namespace Platform.Sdk.Models.Inventory
{
    public class GetCollectionRequest 
    {
        public readonly string collectionId;

        public GetCollectionRequest(string collectionId)
        {
            this.collectionId = collectionId;
        }
    }
}

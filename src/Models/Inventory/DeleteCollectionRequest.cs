/*
 * Request naming, by its id, the collection to delete.
 */
namespace Platform.Sdk.Models.Inventory
{
    public class DeleteCollectionRequest 
    { 
        public readonly string collectionId;

        public DeleteCollectionRequest(string collectionId)
        {
            this.collectionId = collectionId;
        }
    }
}

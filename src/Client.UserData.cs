/*
 * Client calls for the per-user key/value store, profile data, config documents, inventory
 * collections and the TCGO migration. The data store methods turn wire responses into
 * DataStoreItem values, using ?. so that a failure already given to the ErrorHandler yields null.
 * The other methods return the wire response as is. SaveData is the checked write: read with
 * GetData, change the data, and save with the version that was read. OverwriteData skips that
 * check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Platform.Sdk.Models.Client;
using Platform.Sdk.Models.Config;
using Platform.Sdk.Models.Inventory;
using Platform.Sdk.Models.Migration;
using Platform.Sdk.Models.Profile;
using Platform.Sdk.Models.User;

namespace Platform.Sdk
{
   public partial class Client
   {
      #region data store

      public async Task<DataStoreItem> GetData(string key, ErrorHandler failure = null)
      {
         var response = await Call<DataStoreGetResponse>("/user/v1/external/data/get", new DataStoreGetRequest(key), failure);
         return response?.ToDataStoreItem();
      }

      /// <summary>
      /// Saves the item if the stored version is still the item's version; the answer carries the new version.
      /// </summary>
      public async Task<DataStoreItem> SaveData(DataStoreItem item, ErrorHandler failure = null)
      {
         // item must not be null, since its key, data and version are read before any call. For
         // example, two devices both read version v; the first save moves the version on, and the
         // second still sends v and is refused, so it must GetData again before retrying.
         var request = new DataStoreSaveRequest(item.key, item.data, item.version);
         var response = await Call<DataStorePutResponse>("/user/v1/external/data/save", request, failure);
         // The returned item takes its data from item.data, the data just sent, rather than from
         // the answer. Use it for the next SaveData, since it carries the new version.
         return response?.ToDataStoreItem(item.data);
      }

      /// <summary>
      /// Saves the item whatever the stored version is.
      /// </summary>
      public async Task<DataStoreItem> OverwriteData(DataStoreItem item, ErrorHandler failure = null)
      {
         // No version goes into the request, so whatever another writer stored in between is
         // replaced.
         var request = new DataStoreOverwriteRequest(item.key, item.data);
         var response = await Call<DataStorePutResponse>("/user/v1/external/data/overwrite", request, failure);
         return response?.ToDataStoreItem(item.data);
      }

      #endregion

      #region profile

      public Task<ProfileDataGetResponse> GetProfileData(string owner, IEnumerable<string> keys, ErrorHandler failure = null)
      {
         // keys is copied into a new List when the method runs; a null sequence throws
         // ArgumentNullException first.
         return Call<ProfileDataGetResponse>("/profile/v1/external/get", new ProfileDataGetRequest(owner, new List<string>(keys)), failure);
      }

      public Task<ProfileDataGetResponse> GetAllProfileData(string owner, ErrorHandler failure = null)
      {
         return Call<ProfileDataGetResponse>("/profile/v1/external/getall", new ProfileDataGetAllRequest(owner), failure);
      }

      #endregion

      #region config

      /// <summary>
      /// A config document; given the revision the caller has, an unchanged document comes without data.
      /// </summary>
      public Task<ConfigDocumentGetResponse> GetConfigDocument(string id, string ifNewerThan = null, ErrorHandler failure = null)
      {
         return Call<ConfigDocumentGetResponse>("/config/v1/external/document/get", new ConfigDocumentGetRequest(id, ifNewerThan), failure);
      }

      public Task<ConfigDocumentGetMultipleResponse> GetConfigDocuments(IEnumerable<ConfigDocumentGetRequest> requests, ErrorHandler failure = null)
      {
         // Each ConfigDocumentGetRequest keeps its own id and ifNewerThan, so one call can mix
         // documents held at different revisions.
         return Call<ConfigDocumentGetMultipleResponse>("/config/v1/external/documents/get", new ConfigDocumentGetMultipleRequest(requests), failure);
      }

      #endregion

      #region inventory

      public Task<GetInventoryResponse> GetInventory(ErrorHandler failure = null)
      {
         return Call<GetInventoryResponse>("/inventory/v1/external/get", null, failure);
      }

      public Task<CollectionResponse> CreateCollection(string name, List<CountedItem> items, string metadata = null, ErrorHandler failure = null)
      {
         return Call<CollectionResponse>("/inventory/v1/external/collection/create", new CreateCollectionRequest(name, items, metadata), failure);
      }

      public Task<CollectionResponse> UpdateCollection(string collectionId, string name, List<CountedItem> items, string metadata = null, ErrorHandler failure = null)
      {
         var request = new UpdateCollectionRequest(collectionId, name, items, metadata);
         return Call<CollectionResponse>("/inventory/v1/external/collection/update", request, failure);
      }

      /// <summary>
      /// Delete answers with the same CollectionResponse type as create and update.
      /// </summary>
      public Task<CollectionResponse> DeleteCollection(string collectionId, ErrorHandler failure = null)
      {
         return Call<CollectionResponse>("/inventory/v1/external/collection/delete", new DeleteCollectionRequest(collectionId), failure);
      }

      public Task<GetCollectionResponse> GetCollection(string collectionId, ErrorHandler failure = null)
      {
         return Call<GetCollectionResponse>("/inventory/v1/external/collection/get", new GetCollectionRequest(collectionId), failure);
      }

      public Task<ListCollectionsResponse> ListCollections(ErrorHandler failure = null)
      {
         return Call<ListCollectionsResponse>("/inventory/v1/external/collection/list", null, failure);
      }

      public Task<CollectionDetailsResponse> GetCollectionDetails(ErrorHandler failure = null)
      {
         return Call<CollectionDetailsResponse>("/inventory/v1/external/collection/details", null, failure);
      }

      #endregion

      #region migration

      /// <summary>
      /// Grants the legacy (TCGO) items and currency of the signed-in external user; a dry run only reports them.
      /// </summary>
      public Task<TCGOMigrationResponse> MigrateTCGOData(bool dryRun = false, ErrorHandler failure = null)
      {
         // dryRun defaults to false, so a call with no arguments performs the migration; pass true
         // to only see the result.
         return Call<TCGOMigrationResponse>("/migration/v1/external/tcgo/migrate", new TCGOMigrationRequest(dryRun), failure);
      }

      public Task<TCGOMigrationStatusResponse> GetTCGOMigrationStatus(ErrorHandler failure = null)
      {
         return Call<TCGOMigrationStatusResponse>("/migration/v1/external/tcgo/status", null, failure);
      }

      #endregion
   }
}

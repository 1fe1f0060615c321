/*
 * Item-grant invoice detail types: currency grants, inventory items given as hi/lo pairs with
 * quantities, collections to create, and the ids of the collections that were created.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Platform.Sdk.Models.Commerce
{
  [Obsolete]
  public class CollectionItem
  {
    public long hi;
    public long lo;
    public int quantity;
  }

  [Obsolete]
  public class CreateCollectionInfo
  {
    public string name;
    public List<CollectionItem> items;
    public string metadata;
  }

  [Obsolete]
  public class ItemGrantInvoiceDetails
  {
    /// <summary>
    /// These attributes bind the snake_case JSON keys, so a field can be renamed safely, but
    /// changing a key breaks the binding.
    /// </summary>
    [JsonProperty("grant_items_request_version")]
    public int grantItemsRequestVersion;
    [JsonProperty("grant_currency_request_data")]
    public List<ItemGrantInvoiceCurrency> grantCurrency;
    [JsonProperty("grant_inventory_items_request_data")]
    public List<ItemGrantInvoiceItem> grantInventoryItems;
    [JsonProperty("grant_collections_request_data")]
    public List<CreateCollectionInfo> createdCollections;
    [JsonProperty("grant_collections_response_data")]
    public List<string> createdCollectionIds;
  }
}

/*
 * Game engine reply to a purchase query: whether the purchase is allowed, the currency, inventory
 * and profile changes, what is missing, an optional wallet version, and a denial, metadata and
 * client response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class PurchaseQueryResponse
  {
    public bool allowed;
    public Dictionary<string, long> currencyToUpdate;
    public Dictionary<string, int> inventoryToUpdate;
    public Dictionary<string, string> profileDataToUpdate;
    public Dictionary<string, long> missingCurrency;
    public Dictionary<string, int> missingInventoryItems;
    public Dictionary<string, string> missingProfileData;
    /// <summary>
    /// Being nullable keeps an absent wallet version distinct from zero; the full constructor never
    /// sets it.
    /// </summary>
    public int? walletVersion;
    //nested json
    private PurchaseDenial denial;
    private string metadata;
    private string clientResponse;

    public PurchaseQueryResponse()
    {

    }

    public PurchaseQueryResponse(bool allowed, Dictionary<string, long> currencyToUpdate, Dictionary<string, int> inventoryToUpdate, Dictionary<string, string> profileDataToUpdate,
      Dictionary<string, long> missingCurrency, Dictionary<string, int> missingInventoryItems, Dictionary<string, string> missingProfileData, string denial, string metadata, string clientResponse)
    {
      this.allowed = allowed;
      this.currencyToUpdate = currencyToUpdate;
      this.inventoryToUpdate = inventoryToUpdate;
      this.profileDataToUpdate = profileDataToUpdate;
      this.missingCurrency = missingCurrency;
      this.missingInventoryItems = missingInventoryItems;
      this.missingProfileData = missingProfileData;
      // The denial arrives as JSON text and is parsed into a PurchaseDenial here; a null string
      // stays null.
      this.denial = denial != null ? JsonConvert.DeserializeObject<PurchaseDenial>(denial) : null;
      this.metadata = metadata;
      this.clientResponse = clientResponse;
    }
    /// <summary>
    /// Prints only allowed, denial, metadata and clientResponse; the dictionaries and walletVersion
    /// are left out.
    /// </summary>
    public override string ToString()
    {
      return string.Format("(Purchase Query Response:(allowed:{0},denial:{1},metadata:{2},clientResponse:{3}))",
          allowed, denial, metadata, clientResponse);
    }
  }
}

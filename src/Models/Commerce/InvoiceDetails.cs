/*
 * Invoice detail payload parsed from the JSON text that InvoiceInfo stores: the requested shop
 * offering lines and the game engine's purchase response, each with its own data version.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class InvoiceDetails
  {
    /// <summary>
    /// The JSON keys contain spaces, so these attributes are needed to bind them; the field names
    /// alone would not match.
    /// </summary>
    [JsonProperty("purchase request data")]
    public List<PurchaseRequestDatum> purchaseRequestData;
    [JsonProperty("purchase request data version")]
    public int purchaseRequestDataVersion;
    [JsonProperty("game engine response data")]
    public PurchaseQueryResponse gameEngineResponseData;
    [JsonProperty("game engine response data version")]
    public int gameEngineResponseDataVersion;
    public InvoiceDetails()
    {

    }
    public InvoiceDetails(List<PurchaseRequestDatum> purchaseRequestData, int purchaseRequestDataVersion, PurchaseQueryResponse gameEngineResponseData, int gameEngineResponseDataVersion)
    {
      this.purchaseRequestData = purchaseRequestData;
      // A null list becomes an empty one, so anything built through this constructor can iterate
      // purchaseRequestData directly.
      if(purchaseRequestData == null)
      {
        this.purchaseRequestData = new List<PurchaseRequestDatum>();
      }
      this.purchaseRequestDataVersion = purchaseRequestDataVersion;
      this.gameEngineResponseData = gameEngineResponseData;
      this.gameEngineResponseDataVersion = gameEngineResponseDataVersion;
    }
    public override string ToString()
    {
      string prdString = "";
      // This check covers the parameterless path, where the list can be unset; two entries print
      // as "(id:a,quantity:2),(id:b,quantity:1)".
      if (purchaseRequestData != null)
      {
        prdString = string.Join(",", purchaseRequestData);
      }
      return string.Format("(Purchase Request Data:[{0}],:versioned={1}; Game Engine Response Data:[{2}]:versioned={3})",
          prdString, purchaseRequestDataVersion, gameEngineResponseData, gameEngineResponseDataVersion);
    }
  }
}

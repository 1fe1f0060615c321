/*
 * Wraps the list of shop offerings returned by an active-offerings query; the constructor keeps
 * the list it is given.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class GetActiveShopOfferingsResponse
  {
    public List<ShopOfferingInfo> shopOfferingInfos;

    public GetActiveShopOfferingsResponse(List<ShopOfferingInfo> shopOfferingInfos)
    {
      this.shopOfferingInfos = shopOfferingInfos;
    }
  }
}

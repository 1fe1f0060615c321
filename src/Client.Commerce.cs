/*
 * Client calls for the shop, the wallet, invoices, store-receipt fulfilment and coupons. Each
 * method builds its request model from the arguments, or sends none, and hands it to Call with its
 * API path. When an ErrorHandler is given and the call fails with a PlatformException, Call passes
 * the error to the handler and returns null. Without a handler the exception reaches the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Platform.Sdk.Models.Commerce;

namespace Platform.Sdk
{
   public partial class Client
   {
      #region shop and wallet

      public Task<GetActiveShopOfferingsResponse> GetActiveShopOfferings(ErrorHandler failure = null)
      {
         return Call<GetActiveShopOfferingsResponse>("/commerce/v1/external/offerings/active", null, failure);
      }

      /// <summary>
      /// Buys the offerings; a repeated idempotency key gets the first answer again. The invoice's outcome also
      /// arrives in the live session as a PurchaseUpdateNotification.
      /// </summary>
      public Task<PurchaseShopOfferingsResponse> PurchaseShopOfferings(List<PurchaseRequestDatum> details, string idempotencyKey, byte[] gameContext, ErrorHandler failure = null)
      {
         // A retry of the same purchase must reuse the first attempt's key, so the earlier answer
         // comes back instead of a second purchase.
         var request = new PurchaseShopOfferingsRequest(details, idempotencyKey, gameContext);
         return Call<PurchaseShopOfferingsResponse>("/commerce/v1/external/offerings/purchase", request, failure);
      }

      public Task<GetWalletResponse> GetWallet(ErrorHandler failure = null)
      {
         return Call<GetWalletResponse>("/commerce/v1/external/wallet/get", null, failure);
      }

      public async Task<InvoiceInfo> GetInvoice(string invoiceId, ErrorHandler failure = null)
      {
         // Call returns null when an ErrorHandler took the failure, and ?. passes that null on
         // instead of throwing; otherwise the wire response is turned into an InvoiceInfo.
         var response = await Call<GetInvoiceResponse>("/commerce/v1/external/invoice/get", new GetInvoiceRequest(invoiceId), failure);
         return response?.ToInvoiceInfo();
      }

      #endregion

      #region in-app purchases

      // the outcome of a fulfilment arrives in the live session as an InAppPurchaseValidationNotification

      public Task<FulfillInAppPurchaseResponse> FulfillAppleInAppPurchase(string receiptData, byte[] gameContext, ErrorHandler failure = null)
      {
         // Each fulfil method wraps its store's proof of purchase with the gameContext bytes:
         // Apple receipt data, Google's package, product and token, or Epic's entitlement token.
         // All three answer with the same FulfillInAppPurchaseResponse type.
         var request = new FulfillAppleInAppPurchaseRequest(receiptData, gameContext);
         return Call<FulfillInAppPurchaseResponse>("/commerce/v1/external/iap/apple/fulfill", request, failure);
      }

      public Task<FulfillInAppPurchaseResponse> FulfillGoogleInAppPurchase(string packageName, string productId, string purchaseToken, byte[] gameContext, ErrorHandler failure = null)
      {
         var request = new FulfillGoogleInAppPurchaseRequest(packageName, productId, purchaseToken, gameContext);
         return Call<FulfillInAppPurchaseResponse>("/commerce/v1/external/iap/google/fulfill", request, failure);
      }

      public Task<FulfillInAppPurchaseResponse> FulfillEpicInAppPurchase(string entitlementToken, byte[] gameContext, ErrorHandler failure = null)
      {
         var request = new FulfillEpicInAppPurchaseRequest(entitlementToken, gameContext);
         return Call<FulfillInAppPurchaseResponse>("/commerce/v1/external/iap/epic/fulfill", request, failure);
      }

      #endregion

      #region coupons

      /// <summary>
      /// Reports what redeeming the codes would do, without redeeming them.
      /// </summary>
      public Task<VerifyCouponsResponse> VerifyCoupons(IEnumerable<string> codes, string locale, ErrorHandler failure = null)
      {
         // new List copies codes when the method runs, so a lazy sequence is enumerated once here
         // and later changes to the caller's collection don't reach the request. A null codes
         // throws ArgumentNullException before anything is sent.
         var request = new VerifyCouponsRequest { couponCodes = new List<string>(codes), locale = locale };
         return Call<VerifyCouponsResponse>("/coupon/v1/external/verify", request, failure);
      }

      public Task<RedeemCouponsResponse> RedeemCoupons(IEnumerable<string> codes, string locale, ErrorHandler failure = null)
      {
         // Builds the same two fields as VerifyCoupons, so one code list can be verified first and
         // then redeemed.
         var request = new RedeemCouponsRequest { couponCodes = new List<string>(codes), locale = locale };
         return Call<RedeemCouponsResponse>("/coupon/v1/external/redeem", request, failure);
      }

      #endregion
   }
}

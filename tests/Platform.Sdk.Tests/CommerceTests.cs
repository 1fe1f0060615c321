/*
 * Exercises the commerce calls of a registered client against the shared platform fixture: shop
 * purchases, in-app purchase fulfilment for three stores, and coupons. Each test reads the wallet
 * back as one compact string and the inventory through an item check, so any change in a balance
 * or a version shows up as a string mismatch. Pushed notifications are caught by starting the wait
 * for the next notification of a type before making the call that triggers it. Two tests run once
 * in each serialization format, FlatBuffers and JSON, so both encodings must carry the same
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Platform.Sdk.Models.Commerce;
using Xunit;

namespace Platform.Sdk.Tests
{
    /// <summary>
    /// Places the class in the xUnit "platform" collection, so its tests share the collection's
    /// PlatformFixture, which is injected through the constructor, and do not run in parallel with
    /// the other tests of that collection.
    /// </summary>
    [Collection("platform")]
    public class CommerceTests
    {
        private readonly PlatformFixture _platform;

        public CommerceTests(PlatformFixture platform)
        {
            _platform = platform;
        }

        /// <summary>The wallet as "id:name=quantity@version" by name, then "v" and the wallet's version.</summary>
        private static async Task<string> Wallet(Client client)
        {
            var wallet = await client.GetWallet();
            // Stacks are ordered by name so the string does not depend on the order the server
            // lists them in; coins with id 1 and quantity 30 at stack version 1, plus gems, in a
            // wallet at version 2 read "1:coins=30@1,2:gems=10@1 v2".
            return string.Join(",", wallet.currencyStacks.OrderBy(s => s.name).Select(s => $"{s.currencyId}:{s.name}={s.quantity}@{s.version}")) + " v" + wallet.version;
        }

        /// <summary>
        /// Matches only a stack with exactly this count, so a stack with more or fewer of the item
        /// fails the check.
        /// </summary>
        private static async Task<bool> Holds(Client client, long hi, long lo, int count) =>
            (await client.GetInventory()).items.Any(i => i.hi == hi && i.lo == lo && i.count == count);

        private static async Task<T> Pushed<T>(Client client, Func<Task> call) where T : class
        {
            // The wait is started before the call, so it already exists when the server pushes its
            // answer to that call; it is awaited only after the call returns.
            var pushed = PlatformFixture.Next<T>(client);
            await call();
            return await pushed;
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers)]
        [InlineData(SerializationFormat.Json)]
        public async Task PurchaseOfTwoOfferingsPaysFromTheWalletAndIsInvoicedAndNotified(SerializationFormat format)
        {
            var client = await _platform.Registered(format);
            await client.Connect();
            var offerings = (await client.GetActiveShopOfferings()).shopOfferingInfos;
            // Offerings must come back in this order, and the first one's priceData and
            // offeringData come through as JSON text.
            Assert.Equal(new[] { "gem-pouch", "booster" }, offerings.Select(o => o.shopOfferingId));
            Assert.Equal(("quickstart-game", "{\"coins\":30}", "{\"currency\":{\"gems\":10}}"), (offerings[0].app, offerings[0].priceData, offerings[0].offeringData));

            var details = new List<PurchaseRequestDatum> { new PurchaseRequestDatum("gem-pouch", 1), new PurchaseRequestDatum("booster", 2) };
            PurchaseShopOfferingsResponse purchase = null;
            // purchase is assigned inside the lambda, so both the response and the pushed update
            // are available once Pushed returns.
            var update = await Pushed<PurchaseUpdateNotification>(client, async () => purchase = await client.PurchaseShopOfferings(details, "key-1", new byte[] { 7 }));
            Assert.Equal((PurchaseStatus.PAID, 0), (purchase.purchaseStatus, purchase.invalidShopOfferings.Count));
            Assert.Equal((purchase.invoiceId, true, InvoiceStatus.PAID, false), (update.invoiceId, update.isSuccess, update.invoiceStatus, update.IsInAppPurchase));

            // Coins end at 30, which is 100 less the engine's 70 (100 is the balance a new
            // registration shows in the other tests), and gems at 10. Each stack was written once
            // (@1), and the wallet is at version 2, the walletVersion the engine reports below.
            Assert.Equal("1:coins=30@1,2:gems=10@1 v2", await Wallet(client));
            // Item 3/30 with count 10 is the inventory grant that the engine reports under the key
            // "3:30".
            Assert.True(await Holds(client, 3, 30, 10));
            var invoice = await client.GetInvoice(purchase.invoiceId);
            Assert.Equal(("PAID", "quickstart-game"), (invoice.finalStatus, invoice.app));
            var invoiceDetails = invoice.GetInvoiceDetails();
            // Details print in request order in the (id:...,quantity:...) form, so the ToString
            // format is part of what is checked here.
            Assert.Equal(new[] { "(id:gem-pouch,quantity:1)", "(id:booster,quantity:2)" }, invoiceDetails.purchaseRequestData.Select(d => d.ToString()));
            var engine = invoiceDetails.gameEngineResponseData;
            // The engine's answer is given as deltas: -70 coins, +10 gems, 10 of item 3:30, and
            // the wallet version it wrote.
            Assert.Equal((true, -70L, 10L, 10, 2), (engine.allowed, engine.currencyToUpdate["coins"], engine.currencyToUpdate["gems"], engine.inventoryToUpdate["3:30"], engine.walletVersion));
            // an invoice without details and an allowed answer without a denial print too
            Assert.Contains("invoiceDetails:,", new InvoiceInfo().ToString());
            // Only allowed is set among the ten positional arguments; the null ones must print as
            // empty values rather than fail.
            Assert.Contains("allowed:True,denial:,", new PurchaseQueryResponse(true, null, null, null, null, null, null, null, null, null).ToString());

            // the same idempotency key gets the first answer and pays nothing
            Assert.Equal(purchase.invoiceId, (await client.PurchaseShopOfferings(details, "key-1", null)).invoiceId);
            // The unchanged wallet string shows that the replay did not pay again, even though it
            // passed null instead of the byte payload.
            Assert.Equal("1:coins=30@1,2:gems=10@1 v2", await Wallet(client));
            await client.Disconnect();
        }

        [Fact]
        public async Task UnpaidReceiptIsRefused()
        {
            var client = await _platform.Registered();
            await client.Connect();
            // Unlike in the paid test, this receipt is not marked paid through the stub and has no
            // transactionId; the push reports it as invalid.
            var refused = await Pushed<InAppPurchaseValidationNotification>(client,
                () => client.FulfillAppleInAppPurchase("{\"bundleId\":\"com.example.game\",\"productId\":\"gems-100\"}", null));
            Assert.Equal((InAppValidationStatus.INVALID, false), (refused.status, refused.isSuccess));
            Assert.Null(refused.invoiceId);
            Assert.Equal(InAppPurchaseProperties.PROVIDER_APPLE, refused.iapProperties.Provider);
            // The wallet is still as registered, with coins at 100, stack version 0 and wallet
            // version 0.
            Assert.Equal("1:coins=100@0 v0", await Wallet(client));
            await client.Disconnect();
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers)]
        [InlineData(SerializationFormat.Json)]
        public async Task PaidInAppPurchasesOfEachStoreAreFulfilledOnce(SerializationFormat format)
        {
            var client = await _platform.Registered(format);
            await client.Connect();
            // Fresh GUIDs make every receipt and token unique, so the second format's run is not
            // answered ALREADY_FULFILLED because of the first run's tokens.
            var receipt = "{\"bundleId\":\"com.example.game\",\"productId\":\"gems-100\",\"transactionId\":\"" + Guid.NewGuid() + "\"}";
            var googleToken = "gp-" + Guid.NewGuid();
            var unknownToken = "gp-" + Guid.NewGuid();
            var entitlement = "ent-" + Guid.NewGuid();
            // Marks each token paid on the fixture's stub stores before fulfilment. The Apple
            // receipt is escaped because it is JSON text inside a query string, and the Epic
            // entitlement is tied to the card-bundle item.
            await _platform.Stub("/stub/iap/apple/paid?token=" + Uri.EscapeDataString(receipt), HttpMethod.Post);
            await _platform.Stub("/stub/iap/google/paid?token=" + googleToken, HttpMethod.Post);
            // This token is paid too, so the later MISSING_SHOP_ITEM answer comes from the unknown
            // product and not from a missing payment.
            await _platform.Stub("/stub/iap/google/paid?token=" + unknownToken, HttpMethod.Post);
            await _platform.Stub("/stub/iap/epic/paid?token=" + entitlement + "&item=card-bundle", HttpMethod.Post);

            var apple = await Pushed<InAppPurchaseValidationNotification>(client, () => client.FulfillAppleInAppPurchase(receipt, null));
            Assert.Equal((InAppValidationStatus.VALID, true), (apple.status, apple.isSuccess));
            Assert.Equal(("com.example.game", "gems-100"), (apple.iapProperties.AppleProperties.BundleId, apple.iapProperties.AppleProperties.ProductIds.Single()));
            Assert.Equal("PAID", (await client.GetInvoice(apple.invoiceId)).finalStatus);

            var google = await Pushed<InAppPurchaseValidationNotification>(client, () => client.FulfillGoogleInAppPurchase("com.example.game", "coins-500", googleToken, null));
            Assert.Equal((InAppValidationStatus.VALID, "coins-500"), (google.status, google.iapProperties.GoogleProperties.ProductId));

            var epic = await Pushed<InAppPurchaseValidationNotification>(client, () => client.FulfillEpicInAppPurchase(entitlement, null));
            Assert.Equal(InAppValidationStatus.VALID, epic.status);
            Assert.Equal(("card-bundle", entitlement), (epic.iapProperties.EpicProperties.CatalogItemIds.Single(), epic.iapProperties.EpicProperties.EntitlementIds.Single()));
            // Coins 100 + 500 = 600 from coins-500 and gems 0 + 100 from gems-100; each stack was
            // written once, and the wallet is at version 2.
            Assert.Equal("1:coins=600@1,2:gems=100@1 v2", await Wallet(client));
            // Item 4/40 with count 3 is expected after the three fulfilments.
            Assert.True(await Holds(client, 4, 40, 3));

            var again = await Pushed<InAppPurchaseValidationNotification>(client, () => client.FulfillGoogleInAppPurchase("com.example.game", "coins-500", googleToken, null));
            // A second fulfilment with the same Google token is refused with isSuccess false.
            Assert.Equal((InAppValidationStatus.ALREADY_FULFILLED, false), (again.status, again.isSuccess));
            var unknown = await Pushed<InAppPurchaseValidationNotification>(client, () => client.FulfillGoogleInAppPurchase("com.example.game", "no-such-product", unknownToken, null));
            Assert.Equal(InAppValidationStatus.MISSING_SHOP_ITEM, unknown.status);
            // Neither the repeated token nor the unknown product changed the wallet.
            Assert.Equal("1:coins=600@1,2:gems=100@1 v2", await Wallet(client));
            await client.Disconnect();
        }

        [Fact]
        public async Task CouponIsVerifiedThenRedeemedWithItsGrants()
        {
            var client = await _platform.Registered();
            // Verifying in German returns one result per code, in request order, with a localized
            // name or a localized error; it grants nothing, as the wallet check below shows.
            var verified = await client.VerifyCoupons(new[] { "WELCOME", "NOPE" }, "de");
            var welcome = verified.couponResults[0];
            // totalAfterRedemption is the count that a redemption would reach, here 0 to 1 against
            // a limit of 5.
            Assert.Equal(("VALID", "Willkommenspaket", 0, 1, 5), (welcome.validationStatus, welcome.localizedName, welcome.totalRedeemed, welcome.totalAfterRedemption, welcome.redemptionLimit));
            Assert.Null(welcome.localizedError);
            Assert.Equal(("NOT_FOUND", "Diesen Code gibt es nicht."), (verified.couponResults[1].validationStatus, verified.couponResults[1].localizedError));
            Assert.Equal("1:coins=100@0 v0", await Wallet(client));

            var redeemed = (await client.RedeemCoupons(new[] { "WELCOME" }, "en")).redeemCouponResults.Single();
            Assert.Equal((true, 1, "Welcome pack", "welcome-pack"), (redeemed.redemptionSuccessful, redeemed.totalRedeemed, redeemed.localizedName, redeemed.productId));
            Assert.Equal("gems=25", string.Join(",", redeemed.grantedCurrency.Select(c => $"{c.name}={c.count}")));
            Assert.Equal("5/50x2", string.Join(",", redeemed.grantedItems.Select(i => $"{i.hi}/{i.lo}x{i.count}")));
            var collection = redeemed.grantedCollections.Single();
            Assert.Equal(("starter deck", "{\"theme\":\"fire\"}", 2), (collection.name, collection.metadata, collection.items.Single().count));

            // Gems 25 arrives as a new stack at version 1 and moves the wallet to version 1, while
            // coins stay at @0.
            Assert.Equal("1:coins=100@0,2:gems=25@1 v1", await Wallet(client));
            Assert.True(await Holds(client, 5, 50, 2));
            // The stored collection has the same id as the granted one, and its single item
            // carries lo 50, the lo of the granted 5/50 items.
            var stored = (await client.GetCollectionDetails()).collections.Single();
            Assert.Equal((collection.id, "starter deck", 50L), (stored.collectionId, stored.name, stored.items.Single().lo));
        }
    }
}

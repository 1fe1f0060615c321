// Part of the STAND-IN for the platform's servers (see Program.cs): shop offerings, purchases and invoices, wallets,
// in-app purchase fulfilment (standing in for the app stores too) and coupons.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.daldedor.studio.contracts.client_commerce;
using com.daldedor.studio.contracts.client_inventory;

namespace PlatformServer;

public static class Commerce
{
    const int ResourceNotFound = 10404;
    const string CouponValid = "VALID", CouponNotFound = "NOT_FOUND", CouponLimitReached = "LIMIT_REACHED";

    /// <summary>The "commerce" part of the seed.</summary>
    public class Seed
    {
        // currency name -> the currency id in wallet answers
        public Dictionary<string, int> Currencies = new();
        public List<Offering> Offerings = new();
        // app store product id -> what a fulfilled purchase of it grants
        public Dictionary<string, Grant> Products = new();
        public List<Coupon> Coupons = new();
        // coupon validation status -> locale -> message
        public Dictionary<string, Dictionary<string, string>> CouponErrors = new();
    }

    /// <summary>
    /// A shop offering; it is active from offerStartsOn until offerEndsOn (epoch milliseconds). Its priceData and
    /// offeringData are JSON objects in the seed and go out as their JSON text:
    ///   priceData    {"coins": 30}                                              the price of one, per currency
    ///   offeringData {"currency": {"gems": 10}, "items": [{"hi": 3, "lo": 30, "count": 5}]}   what one grants
    /// </summary>
    public class Offering
    {
        public string ShopOfferingId;
        public string CreatorId;
        public long CreatedOn;
        public long OfferStartsOn;
        public long OfferEndsOn;
        public string Name;
        public string Description;
        public JObject PriceData;
        public JObject OfferingData;
    }

    /// <summary>Currency and items granted at once (offerings, products, coupons).</summary>
    public class Grant
    {
        public Dictionary<string, long> Currency = new();
        public List<CountedItemT> Items = new();
    }

    /// <summary>A coupon code: its name per locale, how often it may be redeemed in all, and what it grants.</summary>
    public class Coupon : Grant
    {
        public string Code;
        public string ProductId;
        public string ProductLocId;
        public string CodeGroupName;
        public Dictionary<string, string> Name = new();
        public int RedemptionLimit;
        public List<CollectionDetailT> Collections = new();
    }

    static Seed _seed = new();

    // state per account id
    static readonly Dictionary<string, Dictionary<string, int>> StackVersions = new();
    static readonly Dictionary<string, Dictionary<string, InvoiceInfoT>> Invoices = new();
    static readonly Dictionary<(string Account, string Key), PurchaseShopOfferingsResponseT> Purchases = new();
    // global state: sold count per offering, redemptions per coupon code, store purchases marked paid by a test
    // (provider and receipt/token -> the product an Epic entitlement names) and the ones fulfilled
    static readonly Dictionary<string, long> Sold = new();
    static readonly Dictionary<string, int> Redeemed = new();
    static readonly Dictionary<(string Provider, string Token), string> Paid = new();
    static readonly HashSet<(string Provider, string Token)> Fulfilled = new();

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    static T Of<T>(Dictionary<string, T> state, string accountId) where T : new()
    {
        if (!state.TryGetValue(accountId, out var value)) state[accountId] = value = new T();
        return value;
    }

    public static void Map(WebApplication app, Platform platform)
    {
        _seed = platform.Section<Seed>("commerce") ?? new Seed();

        // shop: a purchase takes the offerings' price from the wallet and grants what they hold, or grants nothing
        platform.Api<object>(app, "/commerce/v1/external/offerings/active", (call, request) => new GetActiveShopOfferingsResponseT
        {
            ShopOfferingInfos = Active().Select(o => new ShopOfferingInfoT
            {
                App = platform.App, ShopOfferingId = o.ShopOfferingId, CreatorId = o.CreatorId, CreatedOn = o.CreatedOn,
                OfferStartsOn = o.OfferStartsOn, OfferEndsOn = o.OfferEndsOn, Name = o.Name, Description = o.Description,
                SoldCount = Sold.GetValueOrDefault(o.ShopOfferingId),
                PriceData = o.PriceData.ToString(Formatting.None), OfferingData = o.OfferingData.ToString(Formatting.None)
            }).ToList()
        });
        platform.Api<PurchaseShopOfferingsRequestT>(app, "/commerce/v1/external/offerings/purchase", (call, request) =>
        {
            var accountId = call.Account.Id;
            if (Purchases.TryGetValue((accountId, request.IdempotencyKey), out var first)) return first;

            var active = Active().ToList();
            var lines = request.PurchaseRequestDetails.Select(d => (Datum: d, Offering: active.FirstOrDefault(o => o.ShopOfferingId == d.ShopOfferingId))).ToList();
            var invalid = lines.Where(l => l.Offering == null).Select(l => l.Datum.ShopOfferingId).ToList();
            var price = new Dictionary<string, long>();
            foreach (var (datum, offering) in lines.Where(l => l.Offering != null))
            foreach (var (name, amount) in offering.PriceData.ToObject<Dictionary<string, long>>())
                price[name] = price.GetValueOrDefault(name) + amount * datum.Quantity;
            var wallet = UserData.WalletOf(accountId);
            var missing = price.Where(p => wallet.GetValueOrDefault(p.Key) < p.Value).ToDictionary(p => p.Key, p => p.Value - wallet.GetValueOrDefault(p.Key));

            var engine = new JObject();
            string message = null;
            PurchaseStatus status;
            if (invalid.Count > 0)
            {
                status = PurchaseStatus.DENIED;
                message = "unknown or inactive shop offerings: " + string.Join(", ", invalid);
            }
            else if (missing.Count > 0)
            {
                status = PurchaseStatus.MISSING_FUNDS;
                message = "missing " + string.Join(", ", missing.Select(m => m.Value + " " + m.Key));
                engine["missingCurrency"] = JObject.FromObject(missing);
            }
            else
            {
                status = PurchaseStatus.PAID;
                var currency = new Dictionary<string, long>();
                var items = new Dictionary<string, int>();
                foreach (var (name, amount) in price) Credit(accountId, name, -amount, currency);
                foreach (var (datum, offering) in lines)
                {
                    Give(accountId, offering.OfferingData.ToObject<Grant>(), datum.Quantity, currency, items);
                    Sold[offering.ShopOfferingId] = Sold.GetValueOrDefault(offering.ShopOfferingId) + datum.Quantity;
                }
                engine["currencyToUpdate"] = JObject.FromObject(currency);
                engine["inventoryToUpdate"] = JObject.FromObject(items);
            }
            engine.AddFirst(new JProperty("allowed", status == PurchaseStatus.PAID));
            engine["walletVersion"] = WalletVersion(accountId);

            var purchased = new JArray(request.PurchaseRequestDetails.Select(d => new JObject { ["shopOfferingId"] = d.ShopOfferingId, ["quantity"] = d.Quantity }));
            var invoice = Record(platform, accountId, status, message, purchased, engine, null);
            return Purchases[(accountId, request.IdempotencyKey)] = new PurchaseShopOfferingsResponseT
            {
                InvoiceId = invoice.InvoiceId, Status = status, Message = message, InvalidShopOfferings = invalid
            };
        });

        platform.Api<object>(app, "/commerce/v1/external/wallet/get", (call, request) =>
        {
            var versions = Of(StackVersions, call.Account.Id);
            return new GetWalletResponseT
            {
                CurrencyStacks = UserData.WalletOf(call.Account.Id).Select(c => new CurrencyStackInfoT
                {
                    CurrencyId = _seed.Currencies.GetValueOrDefault(c.Key), Name = c.Key, Version = versions.GetValueOrDefault(c.Key), Quantity = c.Value
                }).ToList(),
                Version = WalletVersion(call.Account.Id)
            };
        });
        platform.Api<GetInvoiceRequestT>(app, "/commerce/v1/external/invoice/get", (call, request) => new GetInvoiceResponseT
        {
            InvoiceInfo = Of(Invoices, call.Account.Id).GetValueOrDefault(request.InvoiceId ?? "")
                          ?? throw new ApiError(ResourceNotFound, "unknown invoice " + request.InvoiceId, 404)
        });

        // in-app purchases: the stores answer unpaid for every receipt, purchase token or entitlement that a test did
        // not mark paid. The product: Apple's receipt is the JSON {"bundleId": ..., "productId": ...}, Google's
        // request names it, an Epic entitlement names its catalog item when it is marked paid.
        app.MapPost("/stub/iap/{provider}/paid", (string provider, HttpContext http) =>
        {
            lock (platform.Lock) Paid[(provider, http.Request.Query["token"].ToString())] = http.Request.Query["item"].FirstOrDefault();
        });
        platform.Api<FulfillAppleInAppPurchaseRequestT>(app, "/commerce/v1/external/iap/apple/fulfill", (call, request) =>
        {
            var receipt = Paid.ContainsKey(("apple", request.ReceiptData)) ? JObject.Parse(request.ReceiptData) : null;
            var properties = receipt == null ? new JObject() : new JObject { ["bundleId"] = receipt["bundleId"], ["productIds"] = new JArray(receipt["productId"]) };
            return Fulfill(platform, call, "apple", request.ReceiptData, (string) receipt?["productId"], properties);
        });
        platform.Api<FulfillGoogleInAppPurchaseRequestT>(app, "/commerce/v1/external/iap/google/fulfill", (call, request) =>
            Fulfill(platform, call, "google", request.PurchaseToken, request.ProductId, new JObject { ["productId"] = request.ProductId }));
        platform.Api<FulfillEpicInAppPurchaseRequestT>(app, "/commerce/v1/external/iap/epic/fulfill", (call, request) =>
        {
            var item = Paid.GetValueOrDefault(("epic", request.EntitlementToken));
            var properties = item == null ? new JObject() : new JObject { ["catalogItemIds"] = new JArray(item), ["entitlementIds"] = new JArray(request.EntitlementToken) };
            return Fulfill(platform, call, "epic", request.EntitlementToken, item, properties);
        });

        // coupons: each code may be redeemed redemptionLimit times in all
        platform.Api<VerifyCouponsRequestT>(app, "/coupon/v1/external/verify", (call, request) =>
        {
            var results = request.CouponCodes.Select(code =>
            {
                var (coupon, status, error) = CouponOf(code, request.Locale);
                var total = Redeemed.GetValueOrDefault(code);
                return new CouponStatusDataT
                {
                    CouponCode = code, ProductId = coupon?.ProductId, ValidationStatus = status, TotalRedeemed = total,
                    TotalAfterRedemption = error == null ? total + 1 : total, RedemptionLimit = coupon?.RedemptionLimit ?? 0,
                    LocalizedName = Localized(coupon?.Name, request.Locale), LocalizedError = error, ProductLocId = coupon?.ProductLocId,
                    GrantedProductLocId = error == null ? coupon.ProductLocId : null, CodeGroupName = coupon?.CodeGroupName
                };
            }).ToList();
            return new VerifyCouponsResponseT { CouponResults = results, Locale = request.Locale, LocalizedError = results.FirstOrDefault(r => r.LocalizedError != null)?.LocalizedError };
        });
        platform.Api<RedeemCouponsRequestT>(app, "/coupon/v1/external/redeem", (call, request) =>
        {
            var results = request.CouponCodes.Select(code =>
            {
                var (coupon, _, error) = CouponOf(code, request.Locale);
                var result = new CouponRedeemDataT
                {
                    CouponCode = code, ProductId = coupon?.ProductId, RedemptionSuccessful = error == null, RedemptionLimit = coupon?.RedemptionLimit ?? 0,
                    LocalizedName = Localized(coupon?.Name, request.Locale), LocalizedError = error, ProductLocId = coupon?.ProductLocId,
                    CodeGroupName = coupon?.CodeGroupName, GrantedCurrency = new(), GrantedItems = new(), GrantedCollections = new()
                };
                if (error == null)
                {
                    Redeemed[code] = Redeemed.GetValueOrDefault(code) + 1;
                    Give(call.Account.Id, coupon, 1, new(), new());
                    result.GrantedProductLocId = coupon.ProductLocId;
                    result.GrantedCurrency = coupon.Currency.Select(c => new PlayerCurrencyT { Name = c.Key, Count = c.Value }).ToList();
                    result.GrantedItems = PlayerItems(coupon.Items);
                    foreach (var granted in coupon.Collections)
                    {
                        var collection = new CollectionDetailT
                        {
                            CollectionId = Guid.NewGuid().ToString(), Name = granted.Name, Metadata = granted.Metadata,
                            Items = granted.Items.Select(i => new CountedItemT { Hi = i.Hi, Lo = i.Lo, Count = i.Count }).ToList()
                        };
                        Of(UserData.Collections, call.Account.Id).Add(collection);
                        result.GrantedCollections.Add(new PlayerCollectionT { Id = collection.CollectionId, Name = collection.Name, Items = PlayerItems(collection.Items), Metadata = collection.Metadata });
                    }
                }
                result.TotalRedeemed = Redeemed.GetValueOrDefault(code);
                return result;
            }).ToList();
            return new RedeemCouponsResponseT { RedeemCouponResults = results, Locale = request.Locale, LocalizedError = results.FirstOrDefault(r => r.LocalizedError != null)?.LocalizedError };
        });
    }

    static IEnumerable<Offering> Active()
    {
        var now = Now;
        return _seed.Offerings.Where(o => o.OfferStartsOn <= now && now < o.OfferEndsOn);
    }

    static int WalletVersion(string accountId) => Of(StackVersions, accountId).Values.Sum();

    /// <summary>Adds amount to the account's currency and bumps the currency's version, noting the change.</summary>
    static void Credit(string accountId, string currency, long amount, Dictionary<string, long> changes)
    {
        var wallet = UserData.WalletOf(accountId);
        wallet[currency] = wallet.GetValueOrDefault(currency) + amount;
        var versions = Of(StackVersions, accountId);
        versions[currency] = versions.GetValueOrDefault(currency) + 1;
        changes[currency] = changes.GetValueOrDefault(currency) + amount;
    }

    /// <summary>Grants times the grant's currency and items, noting the changes (items as "hi:lo").</summary>
    static void Give(string accountId, Grant grant, int times, Dictionary<string, long> currency, Dictionary<string, int> items)
    {
        foreach (var (name, amount) in grant.Currency) Credit(accountId, name, amount * times, currency);
        foreach (var item in grant.Items)
        {
            UserData.GrantItem(accountId, item.Hi, item.Lo, item.Count * times);
            items[item.Hi + ":" + item.Lo] = items.GetValueOrDefault(item.Hi + ":" + item.Lo) + item.Count * times;
        }
    }

    /// <summary>
    /// Records an invoice whose details are the JSON that the SDK's InvoiceInfo.GetInvoiceDetails reads, and pushes
    /// its PurchaseUpdateNotification to the account's live sessions.
    /// </summary>
    static InvoiceInfoT Record(Platform platform, string accountId, PurchaseStatus status, string failure, JArray purchased, JObject engine, string iapProperties)
    {
        var details = new JObject
        {
            ["purchase request data"] = purchased, ["purchase request data version"] = 1,
            ["game engine response data"] = engine, ["game engine response data version"] = 1
        };
        var now = Now;
        var invoice = new InvoiceInfoT
        {
            App = platform.App, InvoiceId = "inv-" + Guid.NewGuid(), CreatedOn = now, StartedOn = now, FinishedOn = now,
            CurrentStatus = status.ToString(), FinalStatus = status.ToString(), FailureReason = failure, InvoiceDetails = details.ToString(Formatting.None)
        };
        Of(Invoices, accountId)[invoice.InvoiceId] = invoice;
        Live.Push(accountId, new PurchaseUpdateNotificationT
        {
            InvoiceId = invoice.InvoiceId, IsSuccess = status == PurchaseStatus.PAID, PurchaseStatus = status.ToString(), Message = failure,
            EngineResponse = engine.ToString(Formatting.None), CompletionTime = now, IapProperties = iapProperties
        });
        return invoice;
    }

    /// <summary>Grants the grant once and records it as a PAID invoice (store purchases, the legacy data migration).</summary>
    public static string GivePaid(Platform platform, string accountId, Grant grant, string iapProperties)
    {
        var currency = new Dictionary<string, long>();
        var items = new Dictionary<string, int>();
        Give(accountId, grant, 1, currency, items);
        var engine = new JObject
        {
            ["allowed"] = true, ["currencyToUpdate"] = JObject.FromObject(currency), ["inventoryToUpdate"] = JObject.FromObject(items),
            ["walletVersion"] = WalletVersion(accountId)
        };
        return Record(platform, accountId, PurchaseStatus.PAID, null, new JArray(), engine, iapProperties).InvoiceId;
    }

    /// <summary>
    /// Fulfils a store purchase once if the store has it paid and the seed knows its product; the outcome goes out as an
    /// InAppPurchaseValidationNotification. It is also the HTTP answer, of which the SDK's FulfillInAppPurchaseResponse reads nothing.
    /// </summary>
    static InAppPurchaseValidationNotificationT Fulfill(Platform platform, Call call, string provider, string token, string product, JObject properties)
    {
        properties.AddFirst(new JProperty("provider", provider));
        var iapProperties = properties.ToString(Formatting.None);
        InAppValidationStatus status;
        string message, invoiceId = null;
        Grant grant = null;
        if (!Paid.ContainsKey((provider, token)))
            (status, message) = (InAppValidationStatus.INVALID, "the store has no payment for this purchase");
        else if (Fulfilled.Contains((provider, token)))
            (status, message) = (InAppValidationStatus.ALREADY_FULFILLED, "this purchase was fulfilled before");
        else if (!_seed.Products.TryGetValue(product ?? "", out grant))
            (status, message) = (InAppValidationStatus.MISSING_SHOP_ITEM, "no shop item for product " + product);
        else
        {
            (status, message) = (InAppValidationStatus.VALID, null);
            Fulfilled.Add((provider, token));
            invoiceId = GivePaid(platform, call.Account.Id, grant, iapProperties);
        }
        var notification = new InAppPurchaseValidationNotificationT
        {
            IsSuccess = status == InAppValidationStatus.VALID, Status = status, Message = message, InvoiceId = invoiceId, IapProperties = iapProperties
        };
        Live.Push(call.Account.Id, notification);
        return notification;
    }

    /// <summary>The coupon of the code (null when unknown), its validation status and the localized error of a code that cannot be redeemed.</summary>
    static (Coupon, string, string) CouponOf(string code, string locale)
    {
        var coupon = _seed.Coupons.FirstOrDefault(c => c.Code == code);
        var status = coupon == null ? CouponNotFound : Redeemed.GetValueOrDefault(code) >= coupon.RedemptionLimit ? CouponLimitReached : CouponValid;
        return (coupon, status, status == CouponValid ? null : Localized(_seed.CouponErrors.GetValueOrDefault(status), locale));
    }

    /// <summary>The text for the locale, else the English one.</summary>
    static string Localized(Dictionary<string, string> texts, string locale) =>
        texts == null ? null : texts.GetValueOrDefault(locale ?? "") ?? texts.GetValueOrDefault("en");

    static List<PlayerItemT> PlayerItems(List<CountedItemT> items) => items.Select(i => new PlayerItemT { Hi = i.Hi, Lo = i.Lo, Count = i.Count }).ToList();
}

// Part of the STAND-IN for the platform's servers (see Program.cs): user data store, profile data, config documents,
// inventory and collections, wallets and the legacy (TCGO) data migration.
using com.daldedor.studio.contracts.client_config;
using com.daldedor.studio.contracts.client_inventory;
using com.daldedor.studio.contracts.client_migration;
using com.daldedor.studio.contracts.client_profile;
using com.daldedor.studio.contracts.client_user;

namespace PlatformServer;

public static class UserData
{
    const int ResourceNotFound = 10404, UserUnknownKey = 12001, UserKeyVersionConflict = 12002,
        ConfigDocumentNotFound = 13008, ProfileUnknownKey = 14001, ProfileKeyPrivate = 14004;

    /// <summary>The "userData" part of the seed.</summary>
    public class Seed
    {
        public List<CountedItemT> Inventory = new();
        public Dictionary<string, long> Wallet = new();
        public List<ProfileDefault> Profile = new();
        public List<GetConfigDocumentResponseT> ConfigDocuments = new();
        public int MigrationVersion;
        public Dictionary<string, LegacyData> Legacy = new();
    }

    public class ProfileDefault
    {
        public string Key;
        public string Data;
        public long? Version;
        public bool Private;
    }

    /// <summary>An external user's legacy data; an item without hi/lo has no counterpart and is not migrated.</summary>
    public class LegacyData
    {
        public List<LegacyItem> Items = new();
        public Dictionary<string, long> Currency = new();
    }

    public class LegacyItem
    {
        public string ItemId;
        public int Quantity;
        public long? Hi;
        public long? Lo;
    }

    class StoredData
    {
        public List<byte> Data;
        public long Version;
    }

    static Seed _seed = new();

    // state per account id (wallets, inventories and collections are shared with the other stand-in services)
    public static readonly Dictionary<string, Dictionary<string, long>> Wallets = new();
    public static readonly Dictionary<string, List<CountedItemT>> Inventories = new();
    public static readonly Dictionary<string, long> InventoryVersions = new();
    static readonly Dictionary<string, Dictionary<string, StoredData>> Stores = new();
    static readonly Dictionary<string, List<ProfileDefault>> Profiles = new();
    public static readonly Dictionary<string, List<CollectionDetailT>> Collections = new();
    // invoice ids of the migration, per external user
    static readonly Dictionary<string, List<string>> Migrations = new();

    /// <summary>The account's currencies, the seed's wallet at first (call under platform.Lock).</summary>
    public static Dictionary<string, long> WalletOf(string accountId) => Of(Wallets, accountId, () => new Dictionary<string, long>(_seed.Wallet));

    /// <summary>The account's items, the seed's inventory at first (call under platform.Lock).</summary>
    public static List<CountedItemT> InventoryOf(string accountId) =>
        Of(Inventories, accountId, () => _seed.Inventory.Select(i => new CountedItemT { Hi = i.Hi, Lo = i.Lo, Count = i.Count }).ToList());

    /// <summary>Adds count of the item to the account's inventory and bumps its version (call under platform.Lock).</summary>
    public static void GrantItem(string accountId, long hi, long lo, int count)
    {
        var items = InventoryOf(accountId);
        var item = items.FirstOrDefault(i => i.Hi == hi && i.Lo == lo);
        if (item == null) items.Add(new CountedItemT { Hi = hi, Lo = lo, Count = count });
        else item.Count += count;
        InventoryVersions[accountId] = InventoryVersions.GetValueOrDefault(accountId) + 1;
    }

    static T Of<T>(Dictionary<string, T> state, string accountId, Func<T> initial)
    {
        if (!state.TryGetValue(accountId, out var value)) state[accountId] = value = initial();
        return value;
    }

    public static void Map(WebApplication app, Platform platform)
    {
        _seed = platform.Section<Seed>("userData") ?? new Seed();

        // data store: each write bumps the key's version; a save must name the version it read (0 for a new key)
        platform.Api<UserDataGetRequestT>(app, "/user/v1/external/data/get", (call, request) =>
        {
            var stored = Of(Stores, call.Account.Id, () => new()).GetValueOrDefault(request.Key ?? "")
                         ?? throw new ApiError(UserUnknownKey, "unknown key " + request.Key, 404);
            return new UserDataGetResponseT { Key = request.Key, Data = stored.Data, Version = stored.Version };
        });
        platform.Api<UserDataSaveRequestT>(app, "/user/v1/external/data/save", (call, request) =>
        {
            var current = Of(Stores, call.Account.Id, () => new()).GetValueOrDefault(request.Key ?? "")?.Version ?? 0;
            if (current != request.ExpectedVersion)
                throw new ApiError(UserKeyVersionConflict, $"version of {request.Key} is {current}, not {request.ExpectedVersion}", 409);
            return Write(call.Account.Id, request.Key, request.Data);
        });
        platform.Api<UserDataOverwriteRequestT>(app, "/user/v1/external/data/overwrite", (call, request) =>
            Write(call.Account.Id, request.Key, request.Data));

        // profile: an account's own keys, or another account's public ones
        platform.Api<ProfileDataGetRequestT>(app, "/profile/v1/external/get", (call, request) =>
        {
            var (owner, profile) = ProfileOf(platform, call, request.Owner);
            var values = request.Keys.Select(key =>
            {
                var value = profile.FirstOrDefault(p => p.Key == key) ?? throw new ApiError(ProfileUnknownKey, "unknown profile key " + key, 404);
                if (value.Private && owner != call.Account.Id) throw new ApiError(ProfileKeyPrivate, "profile key " + key + " is private", 403);
                return value;
            });
            return ProfileResponse(owner, values);
        });
        platform.Api<ProfileDataGetAllRequestT>(app, "/profile/v1/external/getall", (call, request) =>
        {
            var (owner, profile) = ProfileOf(platform, call, request.Owner);
            return ProfileResponse(owner, profile.Where(p => !p.Private || owner == call.Account.Id));
        });

        // config documents: an unchanged one (ifNewerThan is its revision) comes without data
        platform.Api<GetConfigDocumentRequestT>(app, "/config/v1/external/document/get", (call, request) => Document(request));
        platform.Api<GetConfigDocumentsRequestT>(app, "/config/v1/external/documents/get", (call, request) => new GetConfigDocumentsResponseT
        {
            Documents = request.Requests.Select(r => new ConfigDocumentEntryT { Key = r.Id, Value = Document(r) }).ToList()
        });

        // inventory and collections
        platform.Api<object>(app, "/inventory/v1/external/get", (call, request) => new GetInventoryResponseT
        {
            Items = InventoryOf(call.Account.Id), Version = InventoryVersions.GetValueOrDefault(call.Account.Id)
        });
        platform.Api<CreateCollectionRequestT>(app, "/inventory/v1/external/collection/create", (call, request) =>
        {
            var collection = new CollectionDetailT { CollectionId = Guid.NewGuid().ToString(), Name = request.Name, Items = request.Items, Metadata = request.Metadata };
            Of(Collections, call.Account.Id, () => new()).Add(collection);
            return new CollectionResponseT { CollectionId = collection.CollectionId };
        });
        platform.Api<UpdateCollectionRequestT>(app, "/inventory/v1/external/collection/update", (call, request) =>
        {
            var collection = CollectionOf(call, request.CollectionId);
            collection.Name = request.Name;
            collection.Items = request.Items;
            collection.Metadata = request.Metadata;
            return new CollectionResponseT { CollectionId = collection.CollectionId };
        });
        platform.Api<DeleteCollectionRequestT>(app, "/inventory/v1/external/collection/delete", (call, request) =>
        {
            var collection = CollectionOf(call, request.CollectionId);
            Collections[call.Account.Id].Remove(collection);
            return new CollectionResponseT { CollectionId = request.CollectionId };
        });
        platform.Api<GetCollectionRequestT>(app, "/inventory/v1/external/collection/get", (call, request) =>
        {
            var collection = CollectionOf(call, request.CollectionId);
            return new GetCollectionResponseT { CollectionId = collection.CollectionId, Name = collection.Name, Items = collection.Items, Metadata = collection.Metadata };
        });
        platform.Api<object>(app, "/inventory/v1/external/collection/list", (call, request) => new ListCollectionsResponseT
        {
            Collections = Of(Collections, call.Account.Id, () => new())
                .Select(c => new CollectionInfoT { CollectionId = c.CollectionId, Name = c.Name, Metadata = c.Metadata }).ToList()
        });
        platform.Api<object>(app, "/inventory/v1/external/collection/details", (call, request) => new CollectionDetailsResponseT
        {
            Collections = Of(Collections, call.Account.Id, () => new())
        });

        // legacy data migration, once per external user: a dry run reports what a real run would grant
        platform.Api<MigrateTCGODataRequestT>(app, "/migration/v1/external/tcgo/migrate", (call, request) =>
        {
            var externalId = call.Account.External?.ExternalId;
            var legacy = externalId == null || Migrations.ContainsKey(externalId) ? new LegacyData() : _seed.Legacy.GetValueOrDefault(externalId) ?? new LegacyData();
            var migrated = legacy.Items.Where(i => i.Hi != null && i.Lo != null).ToList();
            var response = new MigrateTCGODataResponseT
            {
                MigrationVersion = _seed.MigrationVersion,
                ItemsMigrated = migrated.Select(i => new MigratedItemT { ItemId = i.ItemId, Quantity = i.Quantity }).ToList(),
                CurrencyGranted = legacy.Currency.Select(c => new MigratedCurrencyT { CurrencyName = c.Key, Quantity = c.Value }).ToList(),
                ItemsNotMigrated = legacy.Items.Count - migrated.Count,
                MigrationInvoiceIds = new List<string>()
            };
            if (request.DryRun || (migrated.Count == 0 && legacy.Currency.Count == 0)) return response;

            var grant = new Commerce.Grant
            {
                Currency = legacy.Currency, Items = migrated.Select(i => new CountedItemT { Hi = i.Hi.Value, Lo = i.Lo.Value, Count = i.Quantity }).ToList()
            };
            response.MigrationInvoiceIds.Add(Commerce.GivePaid(platform, call.Account.Id, grant, null));
            Migrations[externalId] = response.MigrationInvoiceIds;
            return response;
        });
        platform.Api<object>(app, "/migration/v1/external/tcgo/status", (call, request) =>
        {
            var externalId = call.Account.External?.ExternalId;
            if (externalId != null && Migrations.TryGetValue(externalId, out var invoices))
                return new GetTCGOMigrationStatusResponseT { Status = PlayerDataMigrationStatus.MIGRATED, MigrationInvoiceIds = invoices };
            var legacy = externalId == null ? null : _seed.Legacy.GetValueOrDefault(externalId);
            return new GetTCGOMigrationStatusResponseT
            {
                Status = legacy == null ? PlayerDataMigrationStatus.NO_MIGRATION : PlayerDataMigrationStatus.NOT_MIGRATED, MigrationInvoiceIds = new List<string>()
            };
        });
    }

    static UserDataWriteResponseT Write(string accountId, string key, List<byte> data)
    {
        var store = Of(Stores, accountId, () => new());
        var version = (store.GetValueOrDefault(key ?? "")?.Version ?? 0) + 1;
        store[key ?? ""] = new StoredData { Data = data, Version = version };
        return new UserDataWriteResponseT { Key = key, Version = version };
    }

    /// <summary>The owner (the caller when none is named) and that account's profile, the seed's defaults at first.</summary>
    public static (string, List<ProfileDefault>) ProfileOf(Platform platform, Call call, string owner)
    {
        var account = string.IsNullOrEmpty(owner) ? call.Account : platform.Find(owner);
        return (account.Id, Of(Profiles, account.Id, () => _seed.Profile.Select(p => new ProfileDefault { Key = p.Key, Data = p.Data, Version = p.Version, Private = p.Private }).ToList()));
    }

    static ProfileDataGetResponseT ProfileResponse(string owner, IEnumerable<ProfileDefault> values) => new()
    {
        Owner = owner, Profile = values.Select(p => new ProfileKeyValueT { Key = p.Key, Data = p.Data, Version = p.Version }).ToList()
    };

    public static GetConfigDocumentResponseT Document(GetConfigDocumentRequestT request)
    {
        var document = _seed.ConfigDocuments.FirstOrDefault(d => d.Id == request.Id)
                       ?? throw new ApiError(ConfigDocumentNotFound, "unknown config document " + request.Id, 404);
        return new GetConfigDocumentResponseT { Id = document.Id, Revision = document.Revision, Data = request.IfNewerThan == document.Revision ? null : document.Data };
    }

    static CollectionDetailT CollectionOf(Call call, string collectionId) =>
        Of(Collections, call.Account.Id, () => new()).FirstOrDefault(c => c.CollectionId == collectionId)
        ?? throw new ApiError(ResourceNotFound, "unknown collection " + collectionId, 404);
}

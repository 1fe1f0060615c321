/*
 * Integration tests for per-account data: the versioned data store, profile keys, config
 * documents, inventory and item collections, and migration of earlier game data. Each test gets a
 * freshly registered client from the shared platform fixture. The migration test also creates a
 * separate client and logs it in with an external token. Several tests run as a theory over
 * FlatBuffers and JSON, so the same assertions cover both wire formats. Errors are captured
 * through failure callbacks, which make the call return null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Platform.Sdk.Models;
using Platform.Sdk.Models.Client;
using Platform.Sdk.Models.Config;
using Platform.Sdk.Models.Inventory;
using Platform.Sdk.Models.Migration;
using Xunit;

namespace Platform.Sdk.Tests
{
    [Collection("platform")]
    public class UserDataTests
    {
        private readonly PlatformFixture _platform;

        public UserDataTests(PlatformFixture platform)
        {
            _platform = platform;
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers)]
        [InlineData(SerializationFormat.Json)]
        public async Task DataStoreSavesWithVersionsAndOverwrites(SerializationFormat format)
        {
            var client = await _platform.Registered(format);
            ErrorResponse error = null;
            // Reading a key that was never saved fails with UserUnknownKey.
            Assert.Null(await client.GetData("deck", e => error = e));
            Assert.Equal(ErrorCodes.UserUnknownKey, error.FirstError.code);

            // A first save without a version creates the key at version 1.
            var saved = await client.SaveData(new DataStoreItem("deck", "fire"));
            Assert.Equal(1, saved.version);
            var read = await client.GetData("deck");
            Assert.Equal("fire", read.AsString());
            Assert.Equal(1, read.version);

            // Saving with the current version 1 succeeds and bumps it to 2; reusing that now stale
            // version 1 fails with UserKeyVersionConflict, so a save only lands on top of the
            // version it was based on.
            Assert.Equal(2, (await client.SaveData(new DataStoreItem("deck", "water", read.version))).version);
            Assert.Null(await client.SaveData(new DataStoreItem("deck", "grass", read.version), e => error = e));
            Assert.Equal(ErrorCodes.UserKeyVersionConflict, error.FirstError.code);

            // Overwrite takes no version and replaces the value anyway, still advancing the
            // version from 2 to 3.
            Assert.Equal(3, (await client.OverwriteData(new DataStoreItem("deck", "grass"))).version);
            read = await client.GetData("deck");
            Assert.Equal("grass", read.AsString());
            Assert.Equal(3, read.version);
        }

        [Fact]
        public async Task ProfileGivesKeysAndRefusesAnotherAccountsPrivateKey()
        {
            var client = await _platform.Registered();
            var other = await _platform.Registered();

            // An account's own profile includes the private email key, with each entry at version
            // 1.
            var own = await client.GetProfileData(client.AccountId, new[] { "title", "email" });
            Assert.Equal(client.AccountId, own.owner);
            Assert.Equal(new[] { "title:Rookie:1", "email:player@example.com:1" }, own.profile.Select(p => $"{p.key}:{p.data}:{p.version}"));
            // Another account's full profile lists only avatar and title and leaves out the
            // private email.
            var all = await client.GetAllProfileData(other.AccountId);
            Assert.Equal(new[] { "avatar", "title" }, all.profile.Select(p => p.key));
            // With a null account id the listing has three entries, one more than another
            // account's view.
            Assert.Equal(3, (await client.GetAllProfileData(null)).profile.Count);

            ErrorResponse error = null;
            // Naming the private key explicitly for another account is refused with
            // ProfileKeyPrivate rather than silently dropped.
            Assert.Null(await client.GetProfileData(other.AccountId, new[] { "email" }, e => error = e));
            Assert.Equal(ErrorCodes.ProfileKeyPrivate, error.FirstError.code);
            // A key the profile does not define fails with ProfileUnknownKey.
            await client.GetProfileData(other.AccountId, new[] { "nickname" }, e => error = e);
            Assert.Equal(ErrorCodes.ProfileUnknownKey, error.FirstError.code);
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers)]
        [InlineData(SerializationFormat.Json)]
        public async Task ConfigDocumentsOneSeveralAndIfNewerThan(SerializationFormat format)
        {
            var client = await _platform.Registered(format);
            var settings = await client.GetConfigDocument("game-settings");
            Assert.Equal("r3", settings.revision);
            Assert.Equal("normal", settings.data["difficulty"].contentString);
            Assert.Equal("text/plain", settings.data["difficulty"].contentType);

            // Passing the revision already held returns that revision with null data, meaning
            // there is nothing newer to send.
            var unchanged = await client.GetConfigDocument("game-settings", "r3");
            Assert.Equal("r3", unchanged.revision);
            Assert.Null(unchanged.data);

            // The batch call applies the same rule to each entry: news comes back in full, while
            // game-settings known at r3 comes back without data.
            var several = await client.GetConfigDocuments(new[] { new ConfigDocumentGetRequest("news"), new ConfigDocumentGetRequest("game-settings", "r3") });
            Assert.Equal("Season 2 is live", several.documents["news"].data["headline"].contentString);
            Assert.Null(several.documents["game-settings"].data);

            ErrorResponse error = null;
            // The failure argument is named because the second positional parameter is the known
            // revision.
            await client.GetConfigDocument("missing", failure: e => error = e);
            Assert.Equal(ErrorCodes.ConfigDocumentNotFound, error.FirstError.code);
        }

        [Fact]
        public async Task InventoryAndCollections()
        {
            var client = await _platform.Registered();
            var inventory = await client.GetInventory();
            // Each item renders as hi/lo followed by its count, so "1/10x5" is hi 1, lo 10, five
            // of it.
            Assert.Equal(new[] { "1/10x5", "1/11x1" }, inventory.items.Select(i => $"{i.hi}/{i.lo}x{i.count}"));

            // long.MaxValue and a negative lo check that extreme and signed ids come back
            // unchanged.
            var items = new List<CountedItem> { new CountedItem(1, 10, 2), new CountedItem(long.MaxValue, -7, 1) };
            // Metadata is an opaque string, returned exactly as stored.
            var deck = (await client.CreateCollection("deck", items, "{\"fav\":true}")).collectionId;
            var binder = (await client.CreateCollection("binder", new List<CountedItem> { new CountedItem(1, 11, 1) })).collectionId;
            var got = await client.GetCollection(deck);
            Assert.Equal(new[] { $"1/10x2", $"{long.MaxValue}/-7x1" }, got.items.Select(i => $"{i.hi}/{i.lo}x{i.count}"));
            Assert.Equal("{\"fav\":true}", got.metadata);

            // Update replaces name, items and metadata together; the deck now holds four of 1/10.
            await client.UpdateCollection(deck, "main deck", new List<CountedItem> { new CountedItem(1, 10, 4) }, "m2");
            got = await client.GetCollection(deck);
            Assert.Equal(("main deck", "m2", 4), (got.name, got.metadata, got.items.Single().count));

            var list = await client.ListCollections();
            // Listing keeps creation order, deck before binder, and shows the new name.
            Assert.Equal(new[] { "main deck", "binder" }, list.collections.Select(c => c.name));
            var details = await client.GetCollectionDetails();
            Assert.Equal(new[] { deck, binder }, details.collections.Select(c => c.collectionId));
            // Details also carry items, so the binder at index 1 shows lo 11.
            Assert.Equal(11, details.collections[1].items.Single().lo);

            // Deleting returns the id of the deleted collection; afterwards it is gone from the
            // list, and fetching it fails with ResourceNotFound.
            Assert.Equal(binder, (await client.DeleteCollection(binder)).collectionId);
            Assert.Equal(new[] { deck }, (await client.ListCollections()).collections.Select(c => c.collectionId));
            ErrorResponse error = null;
            Assert.Null(await client.GetCollection(binder, e => error = e));
            Assert.Equal(ErrorCodes.ResourceNotFound, error.FirstError.code);
        }

        [Fact]
        public async Task MigrationDryRunThenRealRunGrantsOnce()
        {
            var nobody = await _platform.Registered();
            // A freshly registered account has nothing to migrate.
            Assert.Equal(TCGOMigrationStatus.NO_MIGRATION, (await nobody.GetTCGOMigrationStatus()).status);

            // This client is created and logged in with an external token, and its account is
            // expected to hold data not yet migrated.
            var client = _platform.Builder().Create("migrate-alice");
            await client.Login("token-alice", "PTOK");
            Assert.Equal(TCGOMigrationStatus.NOT_MIGRATED, (await client.GetTCGOMigrationStatus()).status);

            // A dry run reports what would move: two item kinds, 250 gems and one item left out,
            // at migration version 2. It creates no invoice.
            var dry = await client.MigrateTCGOData(dryRun: true);
            Assert.Equal(new[] { "tcgo-booster:3", "tcgo-sleeve:1" }, dry.itemsMigrated.Select(i => $"{i.itemId}:{i.quantity}"));
            Assert.Equal(("gems", 250L), (dry.currencyGranted.Single().currencyName, dry.currencyGranted.Single().quantity));
            Assert.Equal((2, 1), (dry.migrationVersion, dry.itemsNotMigrated));
            Assert.Empty(dry.migrationInvoiceIds);
            var before = await client.GetInventory();
            // The dry run leaves the inventory untouched, so lo 10 still counts 5.
            Assert.Equal(5, before.items.Single(i => i.lo == 10).count);

            var real = await client.MigrateTCGOData();
            Assert.Equal(2, real.itemsMigrated.Count);
            var invoice = Assert.Single(real.migrationInvoiceIds);
            // The real run creates exactly one invoice, which is paid and then listed in the
            // status.
            Assert.Equal("PAID", (await client.GetInvoice(invoice)).finalStatus);
            var status = await client.GetTCGOMigrationStatus();
            Assert.Equal(TCGOMigrationStatus.MIGRATED, status.status);
            Assert.Equal(invoice, status.migrationInvoiceIds.Single());

            var after = await client.GetInventory();
            // The count for lo 10 grows from 5 to 8, a rise of 3, and a new hi 2, lo 20 entry
            // appears with count 1.
            Assert.Equal(8, after.items.Single(i => i.lo == 10).count);
            Assert.Equal(1, after.items.Single(i => i.hi == 2 && i.lo == 20).count);
            Assert.True(after.version > before.version);

            // A second real run grants nothing, so migration applies only once; the inventory
            // keeps the same number of entries.
            var again = await client.MigrateTCGOData();
            Assert.Empty(again.itemsMigrated);
            Assert.Empty(again.currencyGranted);
            Assert.Equal(after.items.Count, (await client.GetInventory()).items.Count);
        }
    }
}

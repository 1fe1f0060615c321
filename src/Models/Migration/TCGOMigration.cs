/*
 * Request and reply shapes for a migration. The request can ask for a dry run. The reply lists
 * migrated items, granted currency, a count of items not migrated and invoice ids, and a status
 * reply pairs a status with invoice ids.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Migration
{
    public class TCGOMigrationGrantedCurrency
    {
        public string currencyName;
        public long quantity;
    }

    public class TCGOMigrationGrantedItem
    {
        public string itemId;
        public int quantity;
    }
    
    public class TCGOMigrationRequest
    {
        public readonly bool dryRun;

        /// <summary>
        /// dryRun is false when it is omitted.
        /// </summary>
        public TCGOMigrationRequest(bool dryRun=false) {
            this.dryRun = dryRun;
        }
    }

    public class TCGOMigrationResponse
    {
        public int migrationVersion;
        public List<TCGOMigrationGrantedItem> itemsMigrated;
        public List<TCGOMigrationGrantedCurrency> currencyGranted;
        public int itemsNotMigrated;
        public List<string> migrationInvoiceIds;
    }
    
    public class TCGOMigrationStatusResponse
    {
        public TCGOMigrationStatus status;
        public List<string> migrationInvoiceIds;
    }
}

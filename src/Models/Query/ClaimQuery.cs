/*
 * Request for a claim query. It carries keys, config document ids, flags for whether inventory and
 * wallet data are needed, and context bytes, and the constructor sets every field.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Query
{
    public class ClaimQueryRequest
    {
        public List<string> keys;
        public List<string> configDocIds;
        public bool inventoryNeeded;
        public bool walletNeeded;
        public byte[] context;
        
        public ClaimQueryRequest(List<string> keys, List<string> configDocIds, bool inventoryNeeded, bool walletNeeded, byte[] context)
        {
            this.keys = keys;
            this.configDocIds = configDocIds;
            this.inventoryNeeded = inventoryNeeded;
            this.walletNeeded = walletNeeded;
            this.context = context;
        }
    }
}

/*
 * Request and reply shapes for a store of bytes kept under keys. A get returns data with its
 * version. An overwrite sends only key and data, while a save also sends an expected version. Both
 * get and put replies convert to DataStoreItem.
 */
using Newtonsoft.Json;
using Platform.Sdk.Models.Client;

namespace Platform.Sdk.Models.User
{
    public class DataStoreGetRequest
    {
        public readonly string key;
        public DataStoreGetRequest(string key)
        {
            this.key = key;
        }
    }
    
    /// <summary>
    /// Fields that are null are left out when this object is serialized to JSON.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class DataStoreGetResponse
    {
        public string key;
        public byte[] data;
        public long version;

        public DataStoreItem ToDataStoreItem()
        {
            return new DataStoreItem(key, data, version);
        }
    }
    
    public class DataStoreOverwriteRequest
    {
        public readonly string key;
        public readonly byte[] data;
        public DataStoreOverwriteRequest(string key, byte[] data)
        {
            this.key = key;
            this.data = data;
        }
    }
    
    public class DataStorePutResponse
    {
        public string key;
        public long newVersion;

        /// <summary>
        /// The caller passes the bytes it wrote, because the put reply carries only the key and the
        /// new version.
        /// </summary>
        public DataStoreItem ToDataStoreItem(byte[] data)
        {
            return new DataStoreItem(key, data, newVersion);
        }
    }

    public class DataStoreSaveRequest
    {
        public readonly string key;
        public readonly byte[] data;
        /// <summary>
        /// The version the caller expects the stored entry to have.
        /// </summary>
        public readonly long expectedVersion;

        public DataStoreSaveRequest(string key, byte[] data, long expectedVersion)
        {
            this.key = key;
            this.data = data;
            this.expectedVersion = expectedVersion;
        }
    }
}

/*
 * Request and reply shapes for profile data. A request fetches every entry for an owner, or only
 * listed keys, and the reply is a list of key, data and version entries.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Profile
{
    public class ProfileDataGetAllRequest
    {
        public readonly string owner;

        public ProfileDataGetAllRequest(string owner)
        {
            this.owner = owner;
        }
    }

    public class ProfileDataGetRequest
    {
        public readonly string owner;
        public readonly List<string> keys;

        public ProfileDataGetRequest(string owner, List<string> keys)
        {
            this.owner = owner;
            this.keys = keys;
        }
    }

    public class ProfileDataGetResponse
    {
        public string owner;
        public List<ProfileKeyValue> profile;
    }

    public class ProfileKeyValue
    {
        public string key;
        public string data;
        /// <summary>
        /// Nullable, so a missing version stays null instead of becoming zero.
        /// </summary>
        public long? version;
    }
}

/*
 * Profile query for a target key, with further key lists grouped under string names in
 * additionalKeys, plus context bytes.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Query
{
    public class ProfileQueryRequest
    {
        public string targetKey;
        public Dictionary<string, List<string>> additionalKeys;
        public byte[] context;

        public ProfileQueryRequest(string targetKey, Dictionary<string, List<string>> additionalKeys, byte[] context)
        {
            this.targetKey = targetKey;
            this.context = context;
            this.additionalKeys = additionalKeys;
        }
    }
}

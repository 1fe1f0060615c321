namespace Platform.Sdk.Models.Inbox
{
    /// <summary>
    /// Immutable once built; the constructor stores the key as given and never checks it.
    /// </summary>
    public class LatestInboxMessagesRequest
    {
        public readonly string paginationContinueKey;

        /**
         * 
         * @param paginationContinueKey If this is set to some value other than null, this parameter must be set to the value of
         * the paginationContinueKey returned from the last GetLatestInboxMessages request. Otherwise, set to 
         * null for the first request.  
         */
        public LatestInboxMessagesRequest( string paginationContinueKey )
        {
            this.paginationContinueKey = paginationContinueKey;
        }
    }
}

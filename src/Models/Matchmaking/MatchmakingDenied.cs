namespace Platform.Sdk.Models.Matchmaking
{
    public class MatchmakingDenied
    {
        public readonly long txid;
        public readonly string message;
        public readonly int errorCode;

        public MatchmakingDenied(long txid, string message, int errorCode)
        {
            this.txid = txid;
            this.message = message;
            this.errorCode = errorCode;
        }
        
        public override string ToString()
        {
            var missingThingString = $"MatchmakingDenied<{nameof(errorCode)}: {errorCode}";
            var missingThingName = ErrorCodes.NameOf(errorCode);
            if (missingThingName != null)
            {
                missingThingString += $" ({missingThingName})";
            }

            if (txid != 0)
            {
                missingThingString += $", responding to txid {txid}";
            }

            if (!string.IsNullOrEmpty(message))
            {
                missingThingString += $", message: " + message;
            }

            missingThingString += ">";
            return missingThingString;
        }
    }
}

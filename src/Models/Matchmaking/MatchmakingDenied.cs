/*
 * A refusal of a matchmaking request, with a message and an error code. ToString uses the same
 * layout as ErrorMessage: the code, its name when ErrorCodes.NameOf knows it, the txid unless it
 * is zero, and the message unless it is null or empty.
 */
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
            var text = $"MatchmakingDenied<{nameof(errorCode)}: {errorCode}";
            var errorCodeName = ErrorCodes.NameOf(errorCode);
            if (errorCodeName != null)
            {
                text += $" ({errorCodeName})";
            }

            if (txid != 0)
            {
                text += $", responding to txid {txid}";
            }

            if (!string.IsNullOrEmpty(message))
            {
                text += $", message: " + message;
            }

            // The closing bracket is added last, so every optional part ends up inside it.
            text += ">";
            return text;
        }
    }
}

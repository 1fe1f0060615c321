using System;

namespace Platform.Sdk.Models
{
    public class ErrorMessage
    {
        public long txid;
        public int errorCode;
        public string message;

        public ErrorMessage(long txid, int errorCode, string message)
        {
            this.txid = txid;
            this.errorCode = errorCode;
            this.message = message;
        }
        
        public override string ToString()
        {
            var missingThingString = $"ErrorMessage<{nameof(errorCode)}: {errorCode}";
            var missingThingName = ErrorCodes.NameOf(errorCode);
            if (missingThingName != null)
            {
                missingThingString += $" ({missingThingName})";
            }

            if (txid != 0)
            {
                missingThingString += $", responding to txid {txid}";
            }

            if (!String.IsNullOrEmpty(message))
            {
                missingThingString += $", message: " + message;
            }

            missingThingString += ">";
            return missingThingString;
        }
    }
}

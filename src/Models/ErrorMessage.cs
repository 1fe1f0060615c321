/*
 * Holds an error reply to a transaction and turns it into readable text. ToString starts with
 * "ErrorMessage<errorCode: N". It then adds the code's name when ErrorCodes.NameOf returns
 * non-null, the txid unless it is zero, and the message unless it is null or empty.
 */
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
            var text = $"ErrorMessage<{nameof(errorCode)}: {errorCode}";
            var errorCodeName = ErrorCodes.NameOf(errorCode);
            if (errorCodeName != null)
            {
                text += $" ({errorCodeName})";
            }

            // A zero txid is left out. For example, code 5 with txid 0 and message "x" gives
            // "ErrorMessage<errorCode: 5, message: x>" when NameOf returns null.
            if (txid != 0)
            {
                text += $", responding to txid {txid}";
            }

            if (!String.IsNullOrEmpty(message))
            {
                text += $", message: " + message;
            }

            text += ">";
            return text;
        }
    }
}

/*
 * An account id with its issue time and signature bytes; ToString prints the signature as
 * uppercase hex.
 */
using System;

namespace Platform.Sdk.Models
{
    public class SignedAccountId
    {
        public string accountId;
        public long issuedAt;
        public byte[] signature;
        
        public SignedAccountId(string accountId, long issuedAt, byte[] signature)
        {
            this.accountId = accountId;
            this.issuedAt = issuedAt;
            this.signature = signature;
        }
        
        public override string ToString()
        {
            // BitConverter gives text such as "0A-FF", and removing the dashes yields "0AFF". A
            // null signature makes BitConverter.ToString throw.
            var signatureString = BitConverter.ToString(signature).Replace("-","");
            return $"{nameof(SignedAccountId)}<{nameof(accountId)}: {accountId}, {nameof(issuedAt)}: {issuedAt}, {nameof(signature)}: {signatureString}>";
        }
    }
}

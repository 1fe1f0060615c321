/*
 * Decodes base64url JWT segments to UTF-8 text and converts Unix-second claims to DateTime.
 */
using System;
using System.Text;

namespace Platform.Sdk
{
    internal static class JwtUtil
    {
        public static string Decode(string encoded)
        {
            encoded = encoded.Replace('-', '+');
            encoded = encoded.Replace('_', '/');

            // Restores padding: a length remainder of 2 gets "==" and 3 gets "=", while 1 cannot
            // occur in valid base64 and throws; for example 22 characters become 24.
            switch(encoded.Length % 4)
            {
                case 0:
                    break;

                case 2:
                    encoded += "==";
                    break;

                case 3:
                    encoded += "=";
                    break;

                default:
                    throw new FormatException("Illegal base64url string.");
            }
            
            byte[] bytes = Convert.FromBase64String(encoded);
            return Encoding.UTF8.GetString(bytes);
        }

        public static DateTime ConvertTimestamp(string timestamp)
        {
            // Seconds since the Unix epoch; the result holds UTC clock time with Kind Unspecified.
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(timestamp)).DateTime;
        }
    }
}

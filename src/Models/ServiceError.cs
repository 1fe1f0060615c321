/*
 * One error with a numeric code and a message. ToString puts the message in quotes, for example
 * code: 7, message: "x".
 */
namespace Platform.Sdk.Models
{
    public class ServiceError
    {
        public readonly int code;
        public readonly string message;

        public ServiceError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public override string ToString()
        {
            return $"{nameof(code)}: {code}, {nameof(message)}: \"{message}\"";
        }
    }
}

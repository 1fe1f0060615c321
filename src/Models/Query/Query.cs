/*
 * Shapes for running a query by id with game context and receiving its result as raw bytes.
 * QueryMessage, QueryResponse and ClaimQueryResponse each expose their bytes either as a UTF-8
 * string or as JSON read through Utils.FromJsonBytes. When the bytes are null, each returns null
 * or default(T) instead of decoding.
 */
using System.Text;

using Platform.Sdk.Util;

namespace Platform.Sdk.Models.Query
{
    public class QueryMessage
    {
        public string queryId;
        public byte[] message;
        
        public string messageAsString()
        {
            return message == null? null: Encoding.UTF8.GetString(message);
        }

        public T messageAsJson<T>()
        {
            // With null bytes, a reference type T gives null and a value type such as int gives 0.
            return message == null? default(T): Util.Utils.FromJsonBytes<T>(message);
        }
    }
    public class QueryRequest
    {
        public string queryId;
        public byte[] gameContext;

        public QueryRequest(string queryId, byte[] gameContext)
        {
            this.queryId = queryId;
            this.gameContext = gameContext;
        }
    }

    public class QueryResponse
    {
        public byte [] result;
        
        public string resultAsString()
        {
            return result == null? null: Encoding.UTF8.GetString(result);
        }

        public T resultAsJson<T>()
        {
            return result == null? default(T): Util.Utils.FromJsonBytes<T>(result);
        }
    }

    public class ClaimQueryResponse
    {
        public byte [] result;
        /// <summary>
        /// Returned next to the result; it does not change how the result bytes are read.
        /// </summary>
        public bool alreadyClaimed;
        
        public string resultAsString()
        {
            return result == null? null: Encoding.UTF8.GetString(result);
        }

        public T resultAsJson<T>()
        {
            return result == null? default(T): Utils.FromJsonBytes<T>(result);
        }
    }
}

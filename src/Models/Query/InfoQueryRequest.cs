/*
 * Info query request that carries only context bytes.
 */
namespace Platform.Sdk.Models.Query
{
    public class InfoQueryRequest
    {
        public byte[] context;

        public InfoQueryRequest(byte[] context)
        {
            this.context = context;
        }
    }
}

/*
 * The amount held of one currency, identified by a one-byte id.
 */
namespace Platform.Sdk.Models.Inventory
{
    public class CurrencyCount
    {
        public byte id;
        public long count;
    }
}

/*
 * An item identified by the pair hi and lo, together with a count. ToString prints all three, for
 * example "<hi: 1, lo: 2, count: 3>".
 */
namespace Platform.Sdk.Models.Inventory
{
    public class CountedItem
    {
        public long hi;
        public long lo;
        public int count;

        public CountedItem()
        {
        }

        public CountedItem(long hi, long lo, int count)
        {
            this.hi = hi;
            this.lo = lo;
            this.count = count;
        }

        public override string ToString()
        {
            return $"<{nameof(hi)}: {hi}, {nameof(lo)}: {lo}, {nameof(count)}: {count}>";
        }
    }
}

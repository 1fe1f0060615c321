/*
 * A player item given by its hi and lo values, with a count; for 1, 2 and 3, ToString yields "hi:
 * 1, lo: 2, count: 3".
 */
namespace Platform.Sdk.Models.Commerce
{
  public class PlayerItem
  {
    public readonly long hi;
    public readonly long lo;
    public readonly int count;

    public PlayerItem(long hi, long lo, int count)
    {
      this.hi = hi;
      this.lo = lo;
      this.count = count;
    }

    public override string ToString()
    {
      return $"{nameof(hi)}: {hi}, {nameof(lo)}: {lo}, {nameof(count)}: {count}";
    }
  }
}

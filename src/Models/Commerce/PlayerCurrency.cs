/*
 * A named currency amount held by a player; with name gold and count 5, ToString gives "name:
 * gold, count: 5".
 */
namespace Platform.Sdk.Models.Commerce
{
  public class PlayerCurrency
  {
    public readonly string name;
    public readonly long count;

    public PlayerCurrency(string name, long count)
    {
      this.name = name;
      this.count = count;
    }

    public override string ToString()
    {
      return $"{nameof(name)}: {name}, {nameof(count)}: {count}";
    }
  }
}

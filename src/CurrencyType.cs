/// <summary>
/// The game's virtual currencies.
/// </summary>
public enum CurrencyType
{
    GD
}

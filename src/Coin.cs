/// <summary>
/// A coin's saved state, as Coins loads it from the player prefs.
/// </summary>
public class Coin
{
	public string CoinID { get; private set; }
	public bool IsCollected { get; private set; }

	public Coin(string id, bool isCollected)
	{
		CoinID = id;
		IsCollected = isCollected;
	}
}

/// <summary>
/// Power-up kinds. PowerUpManager indexes its arrays with these values, so they run 0, 1, 2.
/// </summary>
public enum PowerUpType
{
	Coins = 0,
	RubberPlane = 1,
	SlowMotion = 2
}

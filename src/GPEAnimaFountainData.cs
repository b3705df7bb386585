/// <summary>
/// Tunable settings for the anima fountain: price curve, action lists and delay in seconds.
/// </summary>
public class GPEAnimaFountainData : GameData
{
	public int startingPrice;

	public int priceIncrease;

	public GameAction[] toDoOnBuy;

	public GameAction[] toDoOnBuyAfterTimer;

	public GameAction[] toDoOnCannotBuy;

	public float timing = 1f;
}

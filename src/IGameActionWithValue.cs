/// <summary>
/// An action whose amount can be shown to the player, e.g. "+5".
/// </summary>
public interface IGameActionWithValue
{
    string GetValueAsString();
}

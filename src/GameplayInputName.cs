/// <summary>
/// Base of the game's table of input types (DA_InputType): the constants that fields marked
/// [GameplayInputName] choose from, and that the input handler reads.
/// </summary>
public class GameplayInputName
{
}

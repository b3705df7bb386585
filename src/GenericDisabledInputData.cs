/// <summary>
/// The base of a game's table of disable levels, one per input.
/// </summary>
public class GenericDisabledInputData
{
}

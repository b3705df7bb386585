/*
 * A MapIcon subtype that adds no members of its own.
 */
using Magic.RoomEditor;

public class BasicMapIcon : MapIcon
{

}

/*
 * Declares an empty attribute type that has no members and no usage restrictions.
 */
using System;

public class CurseAttributeDrawer : Attribute
{
}

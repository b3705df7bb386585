/*
 * A UIObjectsList subclass that adds nothing.
 */
using UnityEngine;

public class DAUIObjectsList : UIObjectsList
{
}

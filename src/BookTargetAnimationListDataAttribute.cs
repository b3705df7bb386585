/*
 * Empty PropertyAttribute that a custom property drawer can target on serialized fields.
 */
using UnityEngine;

public class BookTargetAnimationListDataAttribute : PropertyAttribute
{

    public BookTargetAnimationListDataAttribute()
    {
    }

}

/*
 * Empty PropertyAttribute placed on SetBookAttackData.bookPosition as a hook for a custom drawer.
 */
using UnityEngine;

public class BookTargetListDataAttribute : PropertyAttribute
{

  public BookTargetListDataAttribute()
  {
  }

}

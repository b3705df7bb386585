/*
 * Singleton asset holding the book's attack slots, each with a name, local position and Z
 * rotation, plus a list of animation clips. The int getters index attackTargetList directly, so an
 * out-of-range index throws.
 */
using Magic;
using UnityEngine;
using System.Collections.Generic;

public class BookTargetListData : SingletonSerializedScriptableObject<BookTargetListData>
{
  public enum BookAttackPosition
  { 
    Head,
    Front,
    Down,
  }
  [System.Serializable]
  public class AttacktargetList
  { 
    public BookAttackPosition name;
    public Vector2 position;
    public float offSetRotation;
  }
    [System.Serializable]
    public class AttacktargetAnimationList
    {
        public AnimationClip anim;
    }

    public List<AttacktargetList> attackTargetList = new List<AttacktargetList>();
    public List<AttacktargetAnimationList> attackTargetAnimationList = new List<AttacktargetAnimationList>();

    public BookAttackPosition GetName(int i)
  {
    return attackTargetList[i].name;
  }
  public Vector2 GetPosition(int i)
  {
    return attackTargetList[i].position;
  }
  public float GetOffsetRotation(int i)
  {
    return attackTargetList[i].offSetRotation;
  }
  /// <summary>
  /// Linear search that needs exact equality on all three fields, floats and vectors included. It
  /// returns the first match among duplicates, or null when nothing matches.
  /// </summary>
  public AttacktargetList GetAttacktargetData(BookAttackPosition name, Vector2 position, float offsetRotation)
  {
    foreach (var item in attackTargetList)
    {
      if(item.name == name && item.position == position && item.offSetRotation == offsetRotation)
      {
        return item;
      }
    }
    return null;
  }
}

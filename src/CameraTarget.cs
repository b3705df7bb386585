/*
 * Serializable pairing of a transform with a field-of-view value.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraTarget
{
  public Transform transform;
  public float fieldOfView;
}

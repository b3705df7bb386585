/*
 * Tuning for the anima cooler: success chance as a curve over failure count, animator parameter
 * names and the delay before the result applies.
 */
using Magic.Helpers;
using UnityEngine;

public class AnimaCoolerManagerData : GameData
{
	public AnimationCurve probabilityOverFails = new AnimationCurve(new Keyframe(0f, 0.25f), new Keyframe(100f, 0.9f));

	public string transformParam = "Transform";
	public string successParam = "Success";
	public float transformDelay = 1f;
}

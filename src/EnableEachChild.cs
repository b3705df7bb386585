/*
 * Activates the direct children of this object one per frame in a coroutine started by Unity, so
 * they turn on in hierarchy order rather than all at once.
 */
using UnityEngine;

public class EnableEachChild : MonoBehaviour
{
	private System.Collections.IEnumerator Start()
	{
		foreach (Transform item in base.transform)
		{
			Transform transform = item;
			transform.gameObject.SetActive(value: true);
			yield return null;
		}
	}
}

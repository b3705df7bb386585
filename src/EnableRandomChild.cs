/*
 * Activates exactly one direct child, picked with a generator seeded from the current sub-level
 * seed so the same seed always picks the same child, and deactivates every other child.
 */
using UnityEngine;

public class EnableRandomChild : MonoBehaviour
{
	private System.Random currentRandom;

	private void Start()
	{
		currentRandom = new System.Random(DALevelManager.Instance.GetCurrentSubLevelSeed());
		DoEnableEnableRandomChild();
	}

	private void DoEnableEnableRandomChild()
	{
		int num = currentRandom.Next(0, base.gameObject.transform.childCount);
		for (int i = 0; i < base.gameObject.transform.childCount; i++)
		{
			base.gameObject.transform.GetChild(i).gameObject.SetActive(i == num);
		}
	}
}

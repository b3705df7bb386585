/*
 * Adds per-object variety at Start: each sprite is randomly flipped, scaled between 0.95 and 1.05
 * on x and y, darkened by up to 15% with its alpha kept, and given a tiny random z offset.
 */
using UnityEngine;

public class RandomizeSpriteRenderer : MonoBehaviour
{
	public SpriteRenderer[] spriteRenderers;

	private const float scaleMin = 0.95f;
	private const float scaleMax = 1.05f;

	private const float zMin = 0;

	private const float zMax = -0.000019f;

	public void Start()
	{
		for (int i = 0; i < spriteRenderers.Length; i++)
		{
			// Every renderer's tint is derived from the first renderer's colour.
			Color c = spriteRenderers[0].color;

			spriteRenderers[i].flipX = Random.value > 0.5f;

			spriteRenderers[i].transform.localScale = new Vector3(Random.Range(scaleMin, scaleMax), Random.Range(scaleMin, scaleMax), 1);

			// A roll of 0.4 gives a factor of 0.94.
			Color newC = c * (1 + Random.value * (-0.15f));
			spriteRenderers[i].color = new Color(newC.r, newC.g, newC.b, c.a);
			Vector3 currentPos = spriteRenderers[i].transform.localPosition;
			// The z lands between -0.000019 and 0.
			spriteRenderers[i].transform.localPosition = new Vector3(currentPos.x, currentPos.y, Random.Range(zMin, zMax));
		}
	}
}

/*
 * Stretches a two-point LineRenderer from a transform to a named bone of a ControllerAnimation
 * skeleton and rewrites both points every frame in Update. The bone position comes back as a 2D
 * point. It is treated as local to the skeleton's transform and moved to world space before the
 * offset and the optional forced z are applied.
 */
using UnityEngine;

public class AdaptLineRendererToBone : MonoBehaviour
{
	public LineRenderer lineRenderer;
	public Transform start;
	public Vector3 startOffset;
	public ControllerAnimation skeletonToFollow;
	public string boneName;
	public Vector3 endOffset;
	public bool setZToValue;
	public float zValue;

	void Start()
	{
		if (lineRenderer == null)
			lineRenderer = GetComponent<LineRenderer>();

		if (start == null)
			start = transform;
	}

	private void Update()
	{
		if (!lineRenderer || !start || !skeletonToFollow || string.IsNullOrEmpty(boneName))
			return;

		Vector3 startPos = start.position + startOffset;
		if (setZToValue)
			startPos.z = zValue;

		Vector2 bonePos = skeletonToFollow.GetBonePosition(boneName);
		// The bone point gets z 0 in skeleton space, so its world depth comes from the skeleton
		// transform unless setZToValue overrides it.
		Vector3 endPos = skeletonToFollow.transform.TransformPoint(new Vector3(bonePos.x, bonePos.y, 0)) + endOffset;
		if (setZToValue)
			endPos.z = zValue;

		if (lineRenderer.useWorldSpace)
		{
			lineRenderer.SetPosition(0, startPos);
			lineRenderer.SetPosition(1, endPos);
		}
		else
		{
			lineRenderer.SetPosition(0, lineRenderer.transform.InverseTransformPoint(startPos));
			lineRenderer.SetPosition(1, lineRenderer.transform.InverseTransformPoint(endPos));
		}
	}
}

/*
 * Makes an object drift around its start position. Each frame it eases toward a random target
 * within maxWidth and maxHeight of that position. It picks a new target when close to the current
 * one or when the timer plus a random extra passes changeTargetOverTime.
 */
using UnityEngine;

public class AnimaMovementInCooler : MonoBehaviour
{
	public float speed = 5.0f;
	public float maxWidth = 1.0f;
	public float maxHeight = 1.0f;
	public float changeTargetOverTime = 0.2f;
	public Vector2 randomRangeForTimer = new Vector2(0,0);

	private float timer;
	private Vector3 endpos;
	private Vector3 basePos;

	private float randomTimerToAdd;

	void Start()
	{
		this.basePos = this.transform.position;
		this.endpos = new Vector3(basePos.x + Random.Range(-this.maxWidth, this.maxWidth), basePos.y + Random.Range(-this.maxHeight, this.maxHeight), 0f);

		randomTimerToAdd = Random.Range(randomRangeForTimer.x, randomRangeForTimer.y);
	}

	void Update()
	{
		// The Lerp factor is fixedDeltaTime times speed, so each frame covers that fraction of the
		// remaining distance and the motion slows near the target.
		this.transform.position = Vector3.Lerp(this.transform.position, this.endpos, Time.fixedDeltaTime * speed);
		
		// A squared distance under about 0.01 means within roughly 0.1 units of the target.
		if ((this.transform.position - this.endpos).sqrMagnitude < 0.010000001f || this.timer + randomTimerToAdd > this.changeTargetOverTime)
		{
			this.endpos = new Vector3(this.basePos.x + Random.Range(-this.maxWidth, this.maxWidth), this.basePos.y + Random.Range(-this.maxHeight, this.maxHeight), 0f);
			this.timer = 0f;

			randomTimerToAdd = Random.Range(randomRangeForTimer.x, randomRangeForTimer.y);
		}

		this.timer += Time.fixedDeltaTime;
	}
}

/*
 * Animation event target that mirrors the owning controller by negating its local X scale. Calling
 * it twice restores the original facing.
 */
using Magic.Helpers;
using UnityEngine;

public class AnimEvent : MagicBehavior
{
	protected override void LinkAllDependencies()
	{
		
	}

	public void FlipCharacter()
    {
		this.controller.transform.localScale = new Vector3(this.controller.transform.localScale.x * -1, this.controller.transform.localScale.y, this.controller.transform.localScale.z);
	}
}

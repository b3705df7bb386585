/*
 * Animation event receiver for a book. One event calls the BookBehavior's StopAttack with true,
 * and the other mirrors the controller by negating its X scale. The BookBehavior is found under
 * the controller's root when not assigned.
 */
using Magic.Helpers;
using UnityEngine;

public class BookAnimEventHolder : AnimationEventHandler
{
	public BookBehavior bookBehavior;

	protected override void LinkAllDependencies()
	{
		if (bookBehavior == null)
		{
			bookBehavior = controller.transform.root.GetComponentInChildren<BookBehavior>();
		}
	}

	public void GoBackInPlace()
	{
		this.bookBehavior.StopAttack(true);
	}

	public void FlipBook()
	{
		this.controller.transform.localScale = new Vector3(this.controller.transform.localScale.x * -1, this.controller.transform.localScale.y, this.controller.transform.localScale.z);
	}
}

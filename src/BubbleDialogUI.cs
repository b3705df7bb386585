/*
 * A single speech bubble: it sets its text from a localization term, shifts sideways toward its
 * speaker's side and keeps its tail aimed at the speaker every frame. It also eases vertically
 * toward verticalTarget, which BubbleDialogBehaviour sets, and reports BubbleSize so the bubbles
 * can be stacked.
 */
using I2.Loc;
using Magic.UI;
using UnityEngine;

public class BubbleDialogUI : UIModule
{
	public enum Side
	{
		RIGHT,
		LEFT
	}

	public RectTransform		myRectTransform;
	public RectTransform		bubbleVisualTransform;
	public RectTransform		bubbleTransform;
	public RectTransform		textTransform;
	public Localize				dialogText;
	public GameObject			skipButton;
	public Side					appendiceSide;
	public RectTransform		appendice;
	public Vector2				offset;
	public Vector2				leftAppendiceBasePosition;
	public Vector2				rightAppendiceBasePosition;
	public GameObject			speaker { get; set; }


	/// <summary>
	/// Target anchored y position; Update moves toward it rather than jumping to it.
	/// </summary>
	public float				verticalTarget { get; set; }
	public float				moveSpeed = 10.0f;
	public float				sideOffset = 100.0f;
	public float				appendiceSize = 50.0f;

	/// <summary>
	/// Text height plus the tail length; for example, 120 + 50 = 170 of stacking space.
	/// </summary>
	public float				BubbleSize => textTransform.sizeDelta.y + appendiceSize;

	public void Update()
    {
		if(speaker)
		{
			Vector2 position = speaker.transform.position + (Vector3)offset;

			//update appendice position and its local position
			switch (appendiceSide)
			{
				case Side.RIGHT:
					appendice.localPosition = rightAppendiceBasePosition;
					break;
				case Side.LEFT:
					appendice.localPosition = leftAppendiceBasePosition;
					break;
			}
			// The tail is first reset to its base position for the current side, so this world
			// position is measured from the same anchor every frame.
			Vector2 appendicePosition = appendice.position;

			Vector2 lookDirection = position - appendicePosition;
			// The angle is measured from up, so the tail's local up axis ends up pointing at the
			// speaker.
			float angle = Vector2.SignedAngle(Vector2.up, lookDirection);

			appendice.sizeDelta = new Vector2(appendice.sizeDelta.x, lookDirection.magnitude / appendice.lossyScale.x); //scale the appendice to get the correct size len (nested scale matter)
			appendice.localRotation = Quaternion.Euler(0, 0, angle);
		}

		//update vertical position
		myRectTransform.anchoredPosition = Vector2.Lerp(myRectTransform.anchoredPosition,
			new Vector2(myRectTransform.anchoredPosition.x, verticalTarget),
			Time.deltaTime * moveSpeed);

		//Scale bubble
		bubbleTransform.sizeDelta = new Vector2(bubbleTransform.sizeDelta.x, textTransform.sizeDelta.y);

	}


    internal void SetInfo(DialogLine dialogLine)
    {
		dialogText.Term = dialogLine.line;
    }

	internal void SetSpeaker(GameObject gameObject, Side side)
	{
		this.speaker = gameObject;

		EnableAppendice(gameObject != null); //No gameObject to follow -> no appendice

		appendiceSide = side;
		switch (side)
		{
			case Side.RIGHT:
				// A right-side bubble is shifted by +sideOffset on x and a left-side bubble by
				// -sideOffset, while its y position is kept.
				bubbleVisualTransform.anchoredPosition = new Vector2(sideOffset, bubbleVisualTransform.anchoredPosition.y);
				break;
			case Side.LEFT:
				bubbleVisualTransform.anchoredPosition = new Vector2(-sideOffset, bubbleVisualTransform.anchoredPosition.y);
				break;
		}
	}

    public void EnableSkipButton(bool enable)
    {
        skipButton.SetActive(enable);
    }

    public void EnableAppendice(bool enable)
    {
        appendice.gameObject.SetActive(enable);
    }
}

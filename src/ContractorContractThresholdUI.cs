/*
 * One discount marker on a contract gauge. InitUI parents the marker and places it at the
 * threshold fraction of the parent's width. It then sets the discount label, font size and color
 * from the reached flags and removes the highlight. Highlight picks the sprite: when highlighted,
 * the last reached marker shows highlightSprite and the others show onSprite; when not
 * highlighted, reached markers show onSprite and unreached ones show offSprite.
 */
using Magic.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContractorContractThresholdUI : MonoBehaviour
{
	#region Fields
		public TextMeshProUGUI discountText;

        public Image thresholdImage;
        public Sprite onSprite;
        public Sprite offSprite;
        public Sprite highlightSprite;

        public float reachedFontSize = 40;
        public float notreachedFontSize = 60;
        public Color reachedColor = Color.white;
        public Color lastReachedColor = Color.yellow;
        public Color notReachedColor = Color.grey;

        bool reached;
        bool lastReached;
	#endregion

	#region Public Functions

    public void Highlight(bool highlight)
	{
		thresholdImage.sprite =  highlight ? 
							(lastReached ? highlightSprite : onSprite) : 
							(reached ? onSprite : offSprite);
	}
	public void InitUI(RectTransform parent, float threshold, int discount, bool reached, bool lastReached)
	{
		this.reached = reached;
		this.lastReached = lastReached;

		// The marker's x position is the fraction times the parent width; for example, 0.25 of 400
		// is 100.
		transform.SetParent(parent);
		(transform as RectTransform).anchoredPosition = new Vector3(parent.rect.width * threshold, 0, 0);
        discountText.SetText(string.Format("-{0}%", discount));
        // Only the last reached marker gets reachedFontSize; every other marker gets
        // notreachedFontSize.
        discountText.fontSize = reached ? (lastReached ? reachedFontSize : notreachedFontSize) : notreachedFontSize;
		discountText.color = reached ? (lastReached ? lastReachedColor : reachedColor) : notReachedColor;
		Highlight(false);
	}
	#endregion
}

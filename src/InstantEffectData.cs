/*
 * Base asset for effects applied to a player controller. It holds a saved guid plus UI settings:
 * color, layout type, an optional title, and a text or a sprite. Subclasses implement Apply. The
 * default text getter returns raw uiText when i2Term is false and otherwise translates uiTextTerm;
 * the sprite getter returns uiSprite.
 */
using UnityEngine;
using I2.Loc;
using Magic.Helpers;

public abstract class InstantEffectData : GameData, IDatabaseSaved
{
	[System.Serializable]
	public enum EUIColor
    {
		Red,
		Blue,
		Yellow,
		None
    }

    [System.Serializable]
    public enum EUIType
    {
		Text,
		TextAndImage,
		BigImage
    }

    [SerializeField]
    private string guid;

    public EUIColor uiColor = EUIColor.Yellow;
    public EUIType uiType = EUIType.TextAndImage;

    public bool hasTitle;
    [I2Term] public string titleTerm;
	public bool i2Term = true;
	[I2Term] public string uiTextTerm;
    public string uiText;
    public Sprite uiSprite;

    public abstract void Apply( MagicCustomController playerController, bool onStart = true );

    public string GetGuid() { return guid; }
    public void Reinit() { GetGuid(); }

    public virtual string GetUITitle()
    {
        return LocalizationManager.GetTermTranslation(titleTerm);
    }

    public virtual string GetUIText()
    {
		if (!i2Term)
			return uiText;

        return LocalizationManager.GetTermTranslation(uiTextTerm);
    }

    public virtual Sprite GetUISprite()
    {
        return uiSprite;
    }
}

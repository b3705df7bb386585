using System.Collections.Generic;
using Magic.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The HUD row of a player's status effects: one icon per effect, its fill showing the time left.</summary>
public class EffectFeedbackUIManager : UIModule
{
    public Image iconPrefab;
    public Transform iconsParent;

    private readonly Dictionary<object, Image> icons = new Dictionary<object, Image>();

    public int Count => icons.Count;

    /// <summary>Shows the effect's icon, once per source.</summary>
    public Image AddFeedback(object source, Sprite icon)
    {
        if (!icons.TryGetValue(source, out Image image) || image == null)
        {
            image = Instantiate(iconPrefab, iconsParent ? iconsParent : transform);
            icons[source] = image;
        }
        image.sprite = icon;
        image.fillAmount = 1f;
        image.gameObject.SetActive(true);
        return image;
    }

    /// <summary>The part of the effect left, 0 to 1.</summary>
    public void SetFeedbackFill(object source, float fill)
    {
        if (icons.TryGetValue(source, out Image image) && image != null)
            image.fillAmount = Mathf.Clamp01(fill);
    }

    public void RemoveFeedback(object source)
    {
        if (icons.TryGetValue(source, out Image image))
        {
            icons.Remove(source);
            if (image != null)
                Destroy(image.gameObject);
        }
    }
}

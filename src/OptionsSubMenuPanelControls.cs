/*
 * Key binding tab that refreshes the binding list on enable and focuses its first key. It never
 * reports a value change, so it never blocks leaving the menu and TryApplyOptions does nothing
 * here. Bindings are stored only by SaveOptions. Each frame after the base update, it scrolls
 * content so that a newly selected key stays inside the visible scrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionsSubMenuPanelControls : OptionsSubMenuPanel
{
    public RectTransform scrollRect; //Visible part
    public RectTransform content; //Contain all key, will be manually scroll to see the correct key
    public DAKeyBindingsUI keyBinding;

    private GameObject previouslySelected;
    protected override void InitPanel()
    {
        keyBinding.RefreshElements();
        GameObject firstElement = keyBinding.GetFirstKeyElement();
        if (firstElement)
        {
            // When the list has no first key, the firstSelectedEntry set in the inspector is kept.
            firstSelectedEntry= firstElement;
        }
    }
    protected override void DoFirstSel()
    {
        base.DoFirstSel();
        DAKeyBindingElement entryUI = firstSelectedEntry.GetComponentInParent<DAKeyBindingElement>();
        if (entryUI)
        {
            entryUI.NextSelSilent = true;
        }
    }

    protected override bool AsValueChange() { return false; }

    public override void Update()
    {
        base.Update();
        ScrollWithSelection();
    }

    private void ScrollWithSelection()
    {
        GameObject currentSel = EventSystem.current.currentSelectedGameObject;

        // previouslySelected limits scrolling to the frame in which the selection changes, so a
        // key is positioned once rather than every frame.
        if (currentSel==null || currentSel==previouslySelected) { return; }
        if(currentSel.transform.parent != content.transform) { return; } //Only for key binding (in the content)

        RectTransform rect = currentSel.GetComponent<RectTransform>();

        Vector2 contentPosition = content.anchoredPosition;
        float contentMinY = contentPosition.y;
        float contentMaxY = contentPosition.y + scrollRect.rect.height;
        float elementMaxY= Mathf.Abs(rect.anchoredPosition.y) + rect.rect.height/2;

        // Abs turns the downward, negative offsets into distances from the top. Example: viewport
        // height 300, content y 0, element y -320, height 40 gives elementMaxY 340, which is at
        // least 300, so content moves to 40. With content y 200 and element y -100, 100 is below
        // 200, so content moves to 100 - 20 = 80.
        if(elementMaxY>=contentMaxY)
        {
            //Bot to top
            float newContentPos = elementMaxY - scrollRect.rect.height;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, newContentPos);
        }
        else if(Mathf.Abs(rect.anchoredPosition.y) < contentMinY)
        {
            //Top to bot
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Abs(rect.anchoredPosition.y)- rect.rect.height/2);
        }

        previouslySelected = currentSel;
    }

    public override void SaveOptions()
    {
        base.SaveOptions();
        GameOption.SetBindingsInSave();
    }
}

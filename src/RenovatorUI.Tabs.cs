using System.Collections.Generic;

public partial class RenovatorUI
{
    /// <summary>
    /// The tab labels name the previous, the current and the next category; a side without a
    /// category hides its label and its input hint.
    /// </summary>
    private void UpdateTabsTitle()
    {
        List<RenovatorManagerData.RenovatorCategoryData> categories = SingletonNoEdit<RenovatorManager>.singleton.RenovatorCategories;
        for (int i = 0; i < tabsText.Count && i < 3; i++)
        {
            int index = currentTabIndex + i - 1;
            bool exists = categories != null && index >= 0 && index < categories.Count;
            tabsText[i].gameObject.SetActive(exists);
            if (exists)
                tabsText[i].SetTerm(categories[index].CategoryName);
        }
        bool previousTab = currentTabIndex > 0;
        bool nextTab = categories != null && currentTabIndex + 1 < categories.Count;
        if (previousTabInput)
            previousTabInput.SetActive(previousTab);
        if (nextTabInput)
            nextTabInput.SetActive(nextTab);
    }
}

/*
 * A tab for one contract category that holds the category and a localization term; Highlight
 * colors its label with selectedColor or with white.
 */
using Magic.Helpers;
using TMPro;
using UnityEngine;

public class ContractCategoryTabUI : MonoBehaviour
{
    #region Fields
        //Contracts categorie
        public ContractData.ECategory   tabRewardTypes;

        //UI elements
        [I2Term]
        public string       locDesc;
        public TextMeshProUGUI tabText;
        public Color        selectedColor = Color.yellow;
    #endregion

    #region Public Functions

    public void Highlight(bool highlight)
    {
        tabText.color = highlight ? selectedColor : Color.white;
    }
    #endregion
}

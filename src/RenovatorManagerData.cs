using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Représente la liste de contrats du jeu
/// </summary>
public class RenovatorManagerData : GameData
{
	[SerializeField]
	private List<RenovatorCategoryData> categoriesData = new List<RenovatorCategoryData>();
    public List<RenovatorCategoryData> CategoriesData => categoriesData;

    /// <summary>
    /// Représente la catégories d'un ensemble des renovateurs (contracts)
    /// </summary>
    [Serializable]
    public class RenovatorCategoryData
    {
        [SerializeField]
        private string categoryID;
        public string CategoryID => categoryID;
        [SerializeField]
        [I2Term]
        private string categoryName;
        public string CategoryName => categoryName;
        [SerializeField]
        private List<RenovatorSlotData> slotsData = new List<RenovatorSlotData>();
        public List<RenovatorSlotData> SlotsData => slotsData;

    }
}

/*
 * Lets a shop item be selected and bought through the first spawned player: selecting calls Near,
 * deselecting calls Leave, buying calls Activate, and the selection effect is shown only while
 * selected.
 */
using UnityEngine;

    public class DABasicShopItemTrigger : InGameShopItemTrigger
    {
        public GameObject selectionVFX;
        public System.Action<bool, bool> OnItemTook;

        public void SelectItem(bool select)
        {
            if (select)
            {
                Near(PlayerSpawner.GetFirstPlayer());
            }
            else
            {
                Leave(PlayerSpawner.GetFirstPlayer());
            }
            selectionVFX.SetActive(select);
        }

        public void TryToBuyItem()
        {
            Activate(PlayerSpawner.GetFirstPlayer());
        }
    }

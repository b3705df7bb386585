/*
 * On enable, it registers itself as the shared collectible UI, resets its counter and shows itself
 * instantly.
 */
using Magic.UI;
using UnityEngine;

public class CollectibleInfoUI : UIModule
{
    #region Fields & Properties

        public CounterUI counter;

    #endregion

    #region Unity Functions

        private void OnEnable()
        {
            UIObjectsList.List.collectibleUI = this;

            counter.Reset();
            DisplayUI(true);
        }

        private void OnDisable()
        {
        }

        private void Update()
        {
        }

    #endregion
}

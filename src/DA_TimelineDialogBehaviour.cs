/*
 * Extends the timeline dialog to highlight the left, right or both characters on a boss versus
 * screen while a line runs, and can restore both afterwards.
 */
using UnityEngine;

[System.Serializable]
    public class DA_TimelineDialogBehaviour : TimelineDialogBehaviour {
        public enum CharacterToHighlight {
            Left, Right, Both
        }
        
        public CharacterToHighlight characterToHighlight = CharacterToHighlight.Both;
        public bool resetHightlightAfterDialog;

        BossVersusScreenUI bossScreen;
        
        protected override void LaunchDialog(object playerData) {
            base.LaunchDialog(playerData);

            // Highlighting happens only when the dialog's player data is a BossVersusScreenUI, and
            // the screen is kept for OnDialogEnd.
            bossScreen = playerData as BossVersusScreenUI;
            if(bossScreen)
                bossScreen.HightlightCharacter(characterToHighlight);
        }
        
        protected override void OnDialogEnd() {
            base.OnDialogEnd();
            if(resetHightlightAfterDialog && bossScreen)
                bossScreen.HightlightCharacter(CharacterToHighlight.Both);
        }
    }

/*
 * Published as inst so other code can call ShowOther, which plays the t1 transition of the panel's
 * view; _uiPanel must be set first.
 */
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**提示*/
    public class TipManager : MonoBehaviour {
        public static TipManager inst;
        public UIPanel _uiPanel;

        private void Awake() {
            inst = this;
        }

        /**击中时的提示*/
        public void ShowOther() {
            _uiPanel.ui.GetTransition("t1").Play();
        }
    }
}

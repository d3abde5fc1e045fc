/*
 * Shows the stage number on a FairyGUI panel that fades in and out over 0.3 s. Awake subscribes
 * UpdateLevel to Player.inst.onLevelUpdate, so Player.inst must already be set when this object
 * wakes.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    public class LevelManager : MonoBehaviour {
        public static LevelManager inst;
        public UIPanel _uiPanel;
        private GComponent _uiView;
        private GTextField _levelTxt;
        private Transform _transform;
        private GameObject _gameObject;

        private void Awake() {
            inst = this;
            _transform = transform;
            _gameObject = gameObject;
            _uiView = _uiPanel.ui;
            _levelTxt = _uiView.GetChild("levelTxt").asTextField;
            Player.inst.onLevelUpdate = UpdateLevel;
        }

        private void Start() {
            _uiView.visible = false;
        }

        public void HideUI() {
            // The view becomes invisible only after the fade completes.
            _uiView.TweenFade(0, 0.3f).OnComplete(() => {
                _uiView.visible = false;
            });
        }

        public void ShowUI() {
            // Alpha is zeroed first so the fade always starts from transparent.
            _uiView.alpha = 0;
            _uiView.visible = true;           
            _uiView.TweenFade(1, 0.3f);
        }

        public void UpdateLevel(int level) {
            // A level of 3 reads "STAGE-3".
            _levelTxt.text = "STAGE-" + level;
        }
    }
}

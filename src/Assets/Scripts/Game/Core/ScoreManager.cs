using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**分数*/
    public class ScoreManager : MonoBehaviour {
        public static ScoreManager inst;
        public UIPanel _uiPanel;
        private GComponent _uiView;
        private GTextField _scoreTxt;

        private void Awake() {
            inst = this;
            _uiView = _uiPanel.ui;
            _scoreTxt = _uiView.GetChild("scoreTxt").asTextField;
            Player.inst.onScoreUpdate = UpdateScore;
        }

        private void Start() {
            _uiView.visible = false;
        }

        public void HideUI() {
            _uiView.TweenFade(0, 0.3f).OnComplete(() => {
                _uiView.visible = false;
            });
        }

        public void ShowUI() {
            _uiView.alpha = 0;
            _uiView.visible = true;
            _uiView.TweenFade(1, 0.3f);
        }

        public void UpdateScore(int score) {
            _scoreTxt.text = score + "";
        }
    }
}

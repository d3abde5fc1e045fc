/*
 * The central target. AddPowBar raises a counter and sets the PowBar child's x scale to
 * counter/_maxPow. Only the call that brings the counter exactly to _maxPow turns on GameManager's
 * show time and shows MainUI's tip. A one-shot timer _showTimeSeconds later turns show time off,
 * clears the bar to 0 so a later full bar can start it again, and starts the show-time score.
 * ShowExpose spawns a shard effect at the center's position.
 */
using Assets.Scripts.Game.UI;
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**中心*/
    public class Center : MonoBehaviour {
        public static Center inst;
        [HideInInspector]
        public Transform _transform;
        [HideInInspector]
        public GameObject _gameObject;
        /**半径*/
        public float _radius = 0.5f;
        /**能量条满的次数*/
        public int _maxPow = 10;
        /**显示时间的秒数*/
        public float _showTimeSeconds = 5f;
        /**能量条*/
        private Transform _powBarTransform;
        private int _pow;

        private void Awake() {
            inst = this;
            _transform = transform;
            _gameObject = gameObject;
            _powBarTransform = _transform.Find("PowBar");
        }

        public void ShowUI() {
            _gameObject.SetActive(true);
        }

        /**中心碎片*/
        public void ShowExpose() {
            GameManager.inst.ShowExpose(_transform.position);
        }

        /**能量条加一, 满了显示时间*/
        public void AddPowBar() {
            _pow++;
            UpdatePowBar();
            if (_pow == _maxPow) {
                GameManager.inst._isShowTime = true;
                MainUI.inst.ShowTimeTip();
                Timers.inst.Add(_showTimeSeconds, 1, s => {
                    GameManager.inst._isShowTime = false;
                    ClearPowBar();
                    GameManager.inst.StartCalcShowTimeScore();
                });
            }
        }

        public void ClearPowBar() {
            _pow = 0;
            UpdatePowBar();
        }

        private void UpdatePowBar() {
            var sca = _powBarTransform.localScale;
            // The float cast avoids integer division: 3 of 10 gives 0.3, not 0.
            sca.x = (float)_pow / _maxPow;
            _powBarTransform.localScale = sca;
        }
    }
}

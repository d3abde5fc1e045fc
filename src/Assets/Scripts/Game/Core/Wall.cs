/*
 * Holds the four wall sides as one object, shown or hidden by activating it and published through
 * inst. FirstShowWall shows it and, 0.5 s later through a one-shot timer, calls
 * GameManager.StartGame. PlayGameOverExpose asks GameManager for one shard effect at each side's
 * world position. _sides must be filled before that call.
 */
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**墙*/
    public class Wall : MonoBehaviour {
        public static Wall inst;
        private GameObject _gameObject;
        /**四边*/
        public Transform[] _sides;

        private void Awake() {
            inst = this;
            _gameObject = gameObject;
        }

        public void HideWall() {
            _gameObject.SetActive(false);
        }

        public void ShowWall() {
            _gameObject.SetActive(true);
        }

        /**第一次显示墙, 出现后开始游戏*/
        public void FirstShowWall() {
            ShowWall();
            Timers.inst.Add(0.5f, 1, s => {
                GameManager.inst.StartGame();
            });
        }

        /**游戏结束时墙碎*/
        public void PlayGameOverExpose() {
            for (var i = 0; i < _sides.Length; i++) {
                GameManager.inst.ShowExpose(_sides[i].position);
            }
        }
    }
}

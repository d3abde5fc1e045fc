/*
 * Wraps the tail's TrailRenderer; both ShowTail and HideTail clear its points, so a reused pooled
 * knife starts without an old streak.
 */
using UnityEngine;
namespace Assets.Scripts.Game.Core {
    public class KnifeTail : MonoBehaviour {
        [HideInInspector]
        public Transform _transform;
        [HideInInspector]
        public GameObject _gameObject;
        [HideInInspector]
        private TrailRenderer _trailRenderer;

        private void Awake() {
            _transform = transform;
            _gameObject = gameObject;
            _trailRenderer = _transform.GetComponent<TrailRenderer>();
        }

        /**显示尾巴*/
        public void ShowTail() {
            _trailRenderer.Clear();
        }

        /**隐藏尾巴*/
        public void HideTail() {
            _trailRenderer.Clear();
        }
    }
}

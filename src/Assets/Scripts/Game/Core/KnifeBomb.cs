/*
 * Caches its transform and game object so GameManager can toggle bombs, and on Start loops a
 * DOTween yoyo forever that adds 0.1 to each scale axis over one second and back.
 */
using DG.Tweening;
using UnityEngine;
namespace Assets.Scripts.Game.Core {
    public class KnifeBomb : MonoBehaviour {
        [HideInInspector]
        public Transform _transform;
        [HideInInspector]
        public GameObject _gameObject;

        private void Awake() {
            _transform = transform;
            _gameObject = gameObject;
        }

        private void Start() {
            _transform.DOBlendableScaleBy(Vector3.one * 0.1f,1).SetLoops(-1,LoopType.Yoyo);
        }
    }
}

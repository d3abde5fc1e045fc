/*
 * A hittable line taken from a pool. ShowEffects grows it along the chosen axis from zero to its
 * current scale over 0.2 s. HideEffects, on a hit, deactivates it and reports to GameManager. Free
 * kills the grow tween and returns the object to the pool. The _isRemove and _isFree flags make
 * each of the last two one-shot, so a repeated hit or free does nothing until something resets
 * them.
 */
using DG.Tweening;
using engine.pools;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**靶子线*/
    public class TargetLine : MonoBehaviour {
        [HideInInspector]
        public Transform _transform;
        [HideInInspector]
        public GameObject _gameObject;
        public bool _isFree;
        /**已被击中移除*/
        public bool _isRemove;
        private BoxCollider2D _collider;
        private Tween _showTween;

        private void Awake() {
            _transform = transform;
            _gameObject = gameObject;
            _collider = GetComponent<BoxCollider2D>();
        }

        /**长轴的长度*/
        public float GetLen() {
            // World bounds include scale, so a 1 by 0.2 line at scale 2 gives 2.
            var size = _collider.bounds.size;
            return Mathf.Max(size.x, size.y);
        }

        /**显示: 沿长轴长出来*/
        public void ShowEffects(bool isVertical) {
            var sca = _transform.localScale;
            var len = isVertical ? sca.y : sca.x;
            _showTween = DOTween.To(() => 0f, v => {
                var s = _transform.localScale;
                if (isVertical) {
                    s.y = v;
                } else {
                    s.x = v;
                }
                _transform.localScale = s;
            }, len, 0.2f);
        }

        /**被击中: 只算一次*/
        public void HideEffects() {
            if (_isRemove) {
                return;
            }
            _isRemove = true;
            _gameObject.SetActive(false);
            GameManager.inst.AddShootTargetLineCount();
        }

        public void Free() {
            if (!_isFree) {
                _isFree = true;
                _showTween.Kill();
                Pools.Free(_gameObject, false);
            }
        }
    }
}

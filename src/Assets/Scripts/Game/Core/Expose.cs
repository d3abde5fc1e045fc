/*
 * A pooled shard effect: Awake caches its transform and game object, and Play starts a one-shot
 * 0.5 s timer that returns the object to the pool.
 */
using engine.pools;
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**碎片*/
    public class Expose : MonoBehaviour {
        [HideInInspector]
        public Transform _transform;
        [HideInInspector]
        public GameObject _gameObject;

        private void Awake() {
            _transform = transform;
            _gameObject = gameObject;
        }

        /**播放碎片, 一会儿后回池*/
        public void Play() {
            Timers.inst.Add(0.5f, 1, s => {
                Pools.Free(_gameObject, false);
            });
        }
    }
}

/*
 * Shakes the camera. While shakeDuration is positive, each frame places it at the position
 * captured in Awake plus a random x and y offset of up to _shakeAmount, and counts the time down.
 * After that it returns to that position. Other code starts a shake through inst.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**摄像头抖动*/
    public class CameraShake : MonoBehaviour {
        public static CameraShake inst;
        /**抖动剩余时间*/
        public float shakeDuration = 0f;
        /**抖动幅度*/
        public float _shakeAmount = 0.1f;
        private Transform _transform;
        private Vector3 _originalPos;

        private void Awake() {
            inst = this;
            _transform = transform;
            _originalPos = _transform.localPosition;
        }

        private void Update() {
            if (shakeDuration > 0) {
                _transform.localPosition = _originalPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * _shakeAmount;
                shakeDuration -= Time.deltaTime;
            } else {
                _transform.localPosition = _originalPos;
            }
        }
    }
}

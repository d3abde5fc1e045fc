// Stand-in for DOTween (DG.Tweening): linear tweens that advance with the host's frame step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease { Linear }
    public enum LoopType { Yoyo }
    public delegate void TweenCallback();

    public class Tween {
        private float _duration, _elapsed;
        private Action<float> _apply;
        private int _loops = 1, _loop;
        private bool _yoyo;
        private TweenCallback _onComplete;

        /**apply得到0到1的进度*/
        internal Tween(float duration, Action<float> apply) {
            _duration = duration;
            _apply = apply;
            DOTween._tweens.Add(this);
        }

        /// <summary>
        /// The ease is ignored and every tween stays linear in this stub, unlike DOTween, which
        /// shapes progress by the chosen ease.
        /// </summary>
        public Tween SetEase(Ease ease) {
            return this;
        }

        public Tween SetLoops(int loops, LoopType loopType) {
            _loops = loops;
            _yoyo = loopType == LoopType.Yoyo;
            return this;
        }

        public Tween OnComplete(TweenCallback action) {
            _onComplete = action;
            return this;
        }

        public void Kill() {
            DOTween._tweens.Remove(this);
        }

        /**完成时返回false*/
        internal bool Update(float dt) {
            _elapsed += dt;
            var p = Math.Min(_elapsed / _duration, 1);
            _apply(_yoyo && _loop % 2 == 1 ? 1 - p : p);
            if (p < 1) return true;
            _elapsed -= _duration;
            _loop++;
            if (_loops < 0 || _loop < _loops) return true;
            _onComplete?.Invoke();
            return false;
        }
    }

    public static class DOTween {
        internal static List<Tween> _tweens = new List<Tween>();

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) {
            var start = getter();
            return new Tween(duration, p => setter(start + (endValue - start) * p));
        }

        internal static void Update(float dt) {
            foreach (var t in _tweens.ToList()) {
                if (_tweens.Contains(t) && !t.Update(dt)) _tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions {
        public static Tween DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration) {
            var last = 0f;
            return new Tween(duration, p => {
                target.localScale += byValue * (p - last);
                last = p;
            });
        }
    }
}

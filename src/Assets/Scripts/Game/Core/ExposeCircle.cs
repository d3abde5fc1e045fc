/*
 * Moves the effect to pos, then plays it, freeing it 0.5 s later.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**碎片光圈*/
    public class ExposeCircle : Expose {
        public void Show(Vector3 pos) {
            _transform.position = pos;
            Play();
        }
    }
}

// Stand-in for Unity's 2D physics and rendering parts (UnityEngine): boxes as axis-aligned bounds,
// trigger enters, casts, dynamic bodies under gravity; sprites are blank rectangles, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct Bounds {
        public Vector3 center;
        public Vector3 size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        internal Vector3 min => center - size * 0.5f;
        internal Vector3 max => center + size * 0.5f;

        /// <summary>
        /// Only x and y are compared, unlike Unity's Bounds.Intersects, which also checks z.
        /// </summary>
        internal bool Intersects(Bounds b) {
            return min.x <= b.max.x && b.min.x <= max.x && min.y <= b.max.y && b.min.y <= max.y;
        }

        /**转了angle度的矩形的包围盒*/
        internal static Bounds Box(Vector2 center, Vector2 size, float angle) {
            var r = angle * Mathf.Deg2Rad;
            var c = MathF.Abs(MathF.Cos(r));
            var s = MathF.Abs(MathF.Sin(r));
            return new Bounds(center, new Vector2(size.x * c + size.y * s, size.x * s + size.y * c));
        }
    }

    public class Camera : Component {
        public float orthographicSize = 5;
        public float aspect = 1;

        public Vector3 WorldToViewportPoint(Vector3 position) {
            var p = position - transform.position;
            return new Vector3(p.x / (2 * orthographicSize * aspect) + 0.5f, p.y / (2 * orthographicSize) + 0.5f, p.z);
        }
    }

    public class Sprite : Object {
        internal Vector2 _size;
        public Sprite(string name, Vector2 size) { this.name = name; _size = size; }
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Bounds bounds => transform.BoxBounds(Vector2.zero, sprite._size);
    }

    public class TrailRenderer : Component {
        /**没有画出的尾巴可清*/
        public void Clear() { }
    }

    public enum ForceMode2D { Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        private float _angularVelocity;

        /// <summary>
        /// The mode and mass are ignored and velocity rises by the whole force, whereas Unity
        /// divides an impulse by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) {
            velocity += force;
        }

        /// <summary>
        /// Inertia is ignored too, whereas Unity divides an impulse torque by the body's rotational
        /// inertia.
        /// </summary>
        public void AddTorque(float torque, ForceMode2D mode) {
            _angularVelocity += torque * Mathf.Rad2Deg;
        }

        internal void Move(float dt) {
            velocity += new Vector2(0, -9.81f) * dt;
            transform.position += (Vector3)velocity * dt;
            transform.Rotate(0, 0, _angularVelocity * dt);
        }
    }

    public class Collider2D : Component {
        public bool isTrigger;
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public Bounds bounds => transform.BoxBounds(offset, size);
    }

    public class BoxCollider2D : Collider2D { }

    public struct LayerMask {
        private static List<string> _names = new List<string> { "Default" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// An unknown name is added and gets the next index, unlike Unity, which returns -1 for a
        /// layer that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName) {
            if (!_names.Contains(layerName)) _names.Add(layerName);
            return _names.IndexOf(layerName);
        }
    }

    public struct RaycastHit2D {
        public Vector2 point;
        public Collider2D collider;
        public Transform transform => collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D {
        private static IEnumerable<Collider2D> InMask(int layerMask) {
            return Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /**只做distance为0的情形: 盒子与碰撞体重叠*/
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask) {
            var box = Bounds.Box(origin, size, angle);
            foreach (var c in InMask(layerMask)) {
                var b = c.bounds;
                if (box.Intersects(b)) {
                    var min = new Vector2(MathF.Max(box.min.x, b.min.x), MathF.Max(box.min.y, b.min.y));
                    var max = new Vector2(MathF.Min(box.max.x, b.max.x), MathF.Min(box.max.y, b.max.y));
                    return new RaycastHit2D { collider = c, point = (min + max) * 0.5f };
                }
            }
            return new RaycastHit2D();
        }

        /**最近的碰撞体*/
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            var len = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y);
            var d = direction * (1 / len);
            var hit = new RaycastHit2D();
            foreach (var c in InMask(layerMask)) {
                var b = c.bounds;
                float near = 0, far = distance;
                for (var i = 0; i < 2; i++) {
                    var o = i == 0 ? origin.x : origin.y;
                    var v = i == 0 ? d.x : d.y;
                    var lo = i == 0 ? b.min.x : b.min.y;
                    var hi = i == 0 ? b.max.x : b.max.y;
                    if (MathF.Abs(v) < 1e-6f) {
                        if (o < lo || o > hi) near = float.MaxValue;
                    } else {
                        var t1 = (lo - o) / v;
                        var t2 = (hi - o) / v;
                        near = MathF.Max(near, MathF.Min(t1, t2));
                        far = MathF.Min(far, MathF.Max(t1, t2));
                    }
                }
                if (near <= far) {
                    distance = near;
                    hit = new RaycastHit2D { collider = c, point = origin + d * near };
                }
            }
            return hit;
        }

        /**动态刚体移动, 刚体与触发器的盒子开始重叠时发OnTriggerEnter2D*/
        internal static void Step(float dt, HashSet<(Collider2D, Collider2D)> touching) {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>()) {
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.Move(dt);
            }
            var colliders = Object.FindObjectsOfType<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in colliders) {
                if (a.GetComponent<Rigidbody2D>() == null) continue;
                foreach (var b in colliders) {
                    if (b.gameObject != a.gameObject && (a.isTrigger || b.isTrigger) && a.bounds.Intersects(b.bounds)) {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) {
                            a.gameObject.Send("OnTriggerEnter2D", b);
                        }
                    }
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}

namespace UnityEngine.U2D {
    public class SpriteAtlas : Object {
        private Sprite[] _sprites;
        public SpriteAtlas(params Sprite[] sprites) { _sprites = sprites; }
        public Sprite GetSprite(string name) => System.Array.Find(_sprites, s => s.name == name);
    }
}

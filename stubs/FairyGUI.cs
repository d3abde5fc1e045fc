// Stand-in for FairyGUI: views built from Resources/UI.xml beside the program (package, components,
// texts, buttons, images, transitions), timers and tweens that advance with the frame step. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI {
    public class GObject {
        public string name;
        public bool visible = true;
        public float alpha = 1;
        public Vector2 xy;
        public float width, height, initHeight;
        public EventListener onClick = new EventListener();
        public GComponent asCom => this as GComponent;
        public GTextField asTextField => this as GTextField;
        public GButton asButton => this as GButton;
        public GImage asImage => this as GImage;

        public void MakeFullScreen() {
            width = GRoot.inst.width;
            height = GRoot.inst.height;
        }

        public void Center() {
            xy = new Vector2((GRoot.inst.width - width) / 2, (GRoot.inst.height - height) / 2);
        }

        public GTweener TweenFade(float endValue, float duration) {
            var start = alpha;
            return new GTweener(duration, p => alpha = start + (endValue - start) * p);
        }

        public GTweener TweenMove(Vector2 endValue, float duration) {
            var start = xy;
            return new GTweener(duration, p => xy = start + (endValue - start) * p);
        }
    }

    public class GComponent : GObject {
        public List<GObject> children = new List<GObject>();
        internal List<Transition> _transitions = new List<Transition>();

        public GObject GetChild(string name) => children.FirstOrDefault(c => c.name == name);
        public Transition GetTransition(string name) => _transitions.FirstOrDefault(t => t._name == name);

        public void AddChild(GObject child) => children.Add(child);
        public void RemoveChild(GObject child) => children.Remove(child);
    }

    public class GTextField : GObject {
        public string text = "";
    }

    public class GButton : GComponent { }

    public class GImage : GObject {
        public float fillAmount = 1;
    }

    public class GRoot : GComponent {
        public static GRoot inst = new GRoot();
        /// <summary>
        /// The root is fixed at 720 by 1280 here, unlike FairyGUI, where GRoot's size follows the
        /// screen.
        /// </summary>
        public GRoot() { width = 720; height = 1280; }
    }

    public static class Stage {
        /// <summary>
        /// A settable field that the host flips by hand, unlike FairyGUI, where the stage works it
        /// out from the current touch.
        /// </summary>
        public static bool isTouchOnUI;
    }

    /**编辑器动效的最简形式: 显示目标子对象time秒后再隐藏*/
    public class Transition {
        internal string _name, _target;
        internal float _time;
        internal GComponent _owner;

        public void Play() {
            var target = _owner.GetChild(_target);
            target.visible = true;
            Timers.inst.Add(_time, 1, s => target.visible = false);
        }
    }

    public delegate void TimerCallback(object param);

    public class Timers {
        public static Timers inst = new Timers();
        private List<Timer> _timers = new List<Timer>();

        private class Timer {
            internal float _interval, _elapsed;
            internal int _repeat;
            internal TimerCallback _callback;
        }

        /**repeat为0时一直重复*/
        public void Add(float interval, int repeat, TimerCallback callback) {
            _timers.Add(new Timer { _interval = interval, _repeat = repeat, _callback = callback });
        }

        internal void Update(float dt) {
            foreach (var t in _timers.ToList()) {
                t._elapsed += dt;
                if (t._elapsed < t._interval) continue;
                t._elapsed -= t._interval;
                if (--t._repeat == 0) _timers.Remove(t);
                t._callback(null);
            }
        }
    }

    public class EventListener {
        private List<Action> _callbacks = new List<Action>();
        public void Add(Action callback) => _callbacks.Add(callback);
        public void Call() => _callbacks.ToList().ForEach(c => c());
    }

    public class GTweener : DG.Tweening.Tween {
        internal GTweener(float duration, Action<float> apply) : base(duration, apply) { }
    }

    public static class UIPackage {
        private static XElement _views;

        /**从程序旁的Resources/UI.xml建出视图*/
        public static GObject CreateObject(string pkgName, string resName) {
            _views ??= XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "UI.xml"));
            return Build(_views.Elements("package").First(p => (string)p.Attribute("name") == pkgName)
                .Elements().First(c => (string)c.Attribute("name") == resName));
        }

        private static GObject Build(XElement e) {
            GObject o = e.Name.LocalName switch {
                "text" => new GTextField { text = (string)e.Attribute("text") ?? "" },
                "button" => new GButton(),
                "image" => new GImage(),
                _ => new GComponent()
            };
            o.name = (string)e.Attribute("name");
            o.visible = (string)e.Attribute("visible") != "false";
            o.height = o.initHeight = (float?)e.Attribute("height") ?? 0;
            foreach (var c in e.Elements()) {
                if (c.Name == "transition") {
                    o.asCom._transitions.Add(new Transition { _name = (string)c.Attribute("name"), _target = (string)c.Attribute("target"), _time = (float)c.Attribute("time"), _owner = o.asCom });
                } else {
                    o.asCom.AddChild(Build(c));
                }
            }
            return o;
        }
    }

    public class UIPanel : MonoBehaviour {
        public string packageName;
        public string componentName;
        private GComponent _ui;

        /**第一次用时建出视图*/
        public GComponent ui {
            get {
                if (_ui == null) {
                    _ui = UIPackage.CreateObject(packageName, componentName).asCom;
                    // Here the panel's view is added under GRoot, unlike FairyGUI, where a UIPanel
                    // shows its view in its own container rather than as a GRoot child.
                    GRoot.inst.AddChild(_ui);
                }
                return _ui;
            }
        }
    }
}

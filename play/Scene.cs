// The Unity host's part: loads the game's scene and prefabs as Unity loads them (fields set while
// inactive, then activated), runs frames of 1/60 s, passes on taps and clicks, and shows the screen as text.
using System;
using System.Linq;
using System.Text;
using Assets.Scripts.Game.Core;
using Assets.Scripts.Game.UI;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Load builds every object that Tap, Click, Wait and Screen act on, so it has to run first.
/// </summary>
public static class Scene {
    /// <summary>
    /// Length of one simulated frame; every step run by Wait, Tap and Click uses it.
    /// </summary>
    public const float Frame = 1f / 60;

    public static void Load(int seed) {
        SceneManager.NewScene();
        // Seeding first makes runs with the same seed draw the same random numbers from
        // UnityEngine.Random.
        Random.InitState(seed);
        // Looked up once because both target-line templates and the GameManager mask need the same
        // index.
        var targetLayer = LayerMask.NameToLayer("TargetLine");

        // The knife is never activated here, only registered as Prefabs/Knife; the same holds for
        // the target-line and shard templates below, which are left out of the activation loop.
        var knife = Root("Knife");
        // Kinematic, so stepping never applies gravity to it, yet as a body with a trigger box it
        // still gets trigger enters against lines, walls and bombs.
        knife.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        knife.AddComponent<BoxCollider2D>().isTrigger = true;
        Child(knife, "View", 0, 0).AddComponent<SpriteRenderer>();
        Sprite(Child(knife, "KnifeStar", 0, 0.5f), "star", 0.4f, 0.4f);
        var tail = Child(knife, "Tail", 0, 0);
        tail.AddComponent<TrailRenderer>();
        knife.AddComponent<Knife>()._knifeTall = tail.AddComponent<KnifeTail>();
        Resources.Add("Prefabs/Knife", knife);
        // The two line templates differ only in shape: X is 1 wide by 0.2 tall, Y is 0.2 wide by 1
        // tall. The collider size matches the sprite, so hits match what Screen shows.
        foreach (var (path, w, h) in new[] { ("Prefabs/TargetLineX", 1f, 0.2f), ("Prefabs/TargetLineY", 0.2f, 1f) }) {
            var line = Box(Sprite(Root("TargetLine"), "line", w, h), w, h, targetLayer);
            line.AddComponent<TargetLine>();
            Resources.Add(path, line);
        }
        Resources.Add("Prefabs/Expose", Sprite(Root("Expose"), "expose", 0.5f, 0.5f).AddComponent<Expose>().gameObject);
        Resources.Add("Prefabs/ExposeCircle", Sprite(Root("ExposeCircle"), "circle", 0.8f, 0.8f).AddComponent<ExposeCircle>().gameObject);

        var camera = Root("Camera");
        var cam = camera.AddComponent<Camera>();
        // Size 6 with aspect 0.75 makes the view 12 units tall and 2*6*0.75 = 9 wide, so walls at
        // x = ±3.75 and y near ±5.2 lie inside it.
        cam.orthographicSize = 6;
        cam.aspect = 0.75f;
        camera.AddComponent<CameraShake>();

        var center = Sprite(Root("Center"), "center", 1, 1);
        var centerScript = center.AddComponent<Center>();
        Sprite(Child(center, "PowBar", 0, -0.8f), "powBar", 1, 0.1f);

        var wall = Root("Wall");
        var wallScript = wall.AddComponent<Wall>();
        // Each tuple is the x, y, width and height of one side: top and bottom bars 7.5 by 0.6,
        // left and right bars 0.6 by 10.6. They are children of Wall, so hiding Wall hides all
        // four.
        wallScript._sides = new[] { (0f, 5.2f, 7.5f, 0.6f), (0f, -5.15f, 7.5f, 0.6f), (-3.75f, 0f, 0.6f, 10.6f), (3.75f, 0f, 0.6f, 10.6f) }
            .Select(s => Box(Sprite(Child(wall, "Side", s.Item1, s.Item2), "wall", s.Item3, s.Item4), s.Item3, s.Item4, LayerMask.NameToLayer("Wall"), "Wall").transform).ToArray();

        // Three bombs at fixed spots, each a separate root with layer and tag both named "Bmob".
        var bombs = new[] { (0f, 2.6f), (-2f, -2f), (2f, -2f) }.Select(p => {
            var bomb = Box(Sprite(Root("Bomb"), "bomb", 0.5f, 0.5f), 0.5f, 0.5f, LayerMask.NameToLayer("Bmob"), "Bmob");
            bomb.transform.localPosition = new Vector3(p.Item1, p.Item2);
            return bomb.AddComponent<KnifeBomb>();
        }).ToArray();

        var gm = Root("GameManager").AddComponent<GameManager>();
        gm._spriteAtlas = new SpriteAtlas(new Sprite("knife_1", new Vector2(0.3f, 1.5f)), new Sprite("knife_2", new Vector2(0.4f, 1.8f)));
        gm._center = centerScript;
        gm._mainCamera = cam;
        // Shifting 1 by the layer index makes a one-bit mask; index 1 gives mask 2.
        gm._knifeTargetLayerMask = 1 << targetLayer;
        gm._knifeBombs = bombs;

        // Each UI script sits beside its own UIPanel, whose component name is the view that panel
        // builds.
        var main = Panel("Main");
        main.gameObject.AddComponent<MainUI>()._uiPanel = main;
        var menu = Panel("Menu");
        menu.gameObject.AddComponent<MenuUI>()._uiPanel = menu;
        var level = Panel("Level");
        level.gameObject.AddComponent<LevelManager>()._uiPanel = level;
        var score = Panel("Score");
        score.gameObject.AddComponent<ScoreManager>()._uiPanel = score;
        var tip = Panel("Tip");
        tip.gameObject.AddComponent<TipManager>()._uiPanel = tip;

        // Activation comes only after every field above is set, and in this order, so the camera,
        // center, wall and GameManager wake before the UI scripts and bombs.
        foreach (var o in new Component[] { cam, centerScript, wallScript, gm, main, menu, level, score, tip }.Concat(bombs)) {
            o.gameObject.SetActive(true);
        }
        Wait(Frame);
    }

    /// <summary>
    /// Seconds are rounded to whole frames: 0.5 s gives 30 steps, while 1/120 s gives 0.5, which
    /// Math.Round rounds to the even value 0, so no step runs.
    /// </summary>
    public static void Wait(float seconds) {
        for (var i = 0; i < Math.Round(seconds / Frame); i++) SceneManager.Step(Frame);
    }

    /// <summary>
    /// The press is registered before the single step, so that step is where the game sees it.
    /// </summary>
    public static void Tap() {
        SceneManager.PressMouse();
        SceneManager.Step(Frame);
    }

    /**按下名为name的可见UI对象; 没有时返回false*/
    public static bool Click(string name) {
        // Only objects reached through visible parents can be clicked; when names repeat, the
        // first in depth-first order wins.
        var o = Visible(GRoot.inst).FirstOrDefault(v => v.name == name);
        if (o == null) return false;
        // isTouchOnUI stays true through the frame step, so code that checks it during that frame
        // can tell this press from a plain Tap. It is reset afterwards so a later Tap is not taken
        // as a UI touch.
        Stage.isTouchOnUI = true;
        SceneManager.PressMouse();
        // The handlers run at once, before the frame step.
        o.onClick.Call();
        SceneManager.Step(Frame);
        Stage.isTouchOnUI = false;
        return true;
    }

    private static System.Collections.Generic.IEnumerable<GObject> Visible(GComponent view) {
        // Pre-order walk over each visible child and then its visible descendants. A hidden
        // component hides its whole subtree, and the given view itself is not yielded: a view
        // holding visible A, which holds hidden b and visible c, yields A, c.
        return view.children.Where(c => c.visible).SelectMany(c => new[] { c }.Concat(c is GComponent com ? Visible(com) : new GObject[0]));
    }

    /**屏幕: 可见的视图和它们的文字按钮, 画出的精灵和它们的位置角度大小*/
    public static string Screen() {
        var sb = new StringBuilder();
        foreach (var view in GRoot.inst.children.Where(v => v.visible)) {
            sb.Append("[" + view.name + "]");
            if (view is GComponent com) {
                foreach (var o in Visible(com)) {
                    // Texts show their content and buttons their name in angle brackets; images
                    // appear only when partly filled, for example bar:0.40, and anything else adds
                    // nothing.
                    if (o is GTextField t) sb.Append($" {o.name}=\"{t.text}\"");
                    else if (o is GButton) sb.Append($" <{o.name}>");
                    else if (o is GImage i && i.fillAmount < 1) sb.Append($" {o.name}:{i.fillAmount:F2}");
                }
            }
            sb.AppendLine();
        }
        // One line per sprite follows: name, world position, angle and the size of its
        // axis-aligned bounds.
        foreach (var r in Object.FindObjectsOfType<SpriteRenderer>()) {
            var size = r.bounds.size;
            // C# % keeps the sign of the dividend, so the angle is shifted twice: -90 becomes (-90
            // % 360 + 360) % 360 = 270.
            sb.AppendLine($"  {r.sprite.name} {(Vector2)r.transform.position} {(r.transform.rotation.angle % 360 + 360) % 360:F0} {size.x:F2}x{size.y:F2}");
        }
        return sb.ToString();
    }

    /**场景的根对象, 先不激活*/
    private static GameObject Root(string name) {
        var o = new GameObject(name);
        o.SetActive(false);
        return o;
    }

    private static GameObject Child(GameObject parent, string name, float x, float y) {
        var o = new GameObject(name);
        // Children are left active; they show only once their root is activated.
        o.transform.parent = parent.transform;
        o.transform.localPosition = new Vector3(x, y);
        return o;
    }

    private static GameObject Sprite(GameObject o, string name, float w, float h) {
        o.AddComponent<SpriteRenderer>().sprite = new Sprite(name, new Vector2(w, h));
        return o;
    }

    /// <summary>
    /// The collider size is passed apart from the sprite size, though every caller gives the same
    /// width and height; the tag defaults to Untagged.
    /// </summary>
    private static GameObject Box(GameObject o, float w, float h, int layer, string tag = "Untagged") {
        o.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        o.layer = layer;
        o.tag = tag;
        return o;
    }

    /**每个UI脚本一个带UIPanel的对象*/
    private static UIPanel Panel(string componentName) {
        // The object name and the component name come from one argument, so the panel named Main
        // builds the Main view of package UI.
        var panel = Root(componentName).AddComponent<UIPanel>();
        panel.packageName = "UI";
        panel.componentName = componentName;
        return panel;
    }
}

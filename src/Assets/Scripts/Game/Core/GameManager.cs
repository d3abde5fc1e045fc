/*
 * Runs the knife game's round loop. A knife at the center spins, and each click while the game
 * runs fires a pooled copy along its current facing. Target lines taken from pools are laid out
 * along the four edges and kept in _targetLineList; when the hit count reaches the list size, a
 * new layout is made and the level rises. Game over waits 0.7 s, then either offers a revive or
 * plays the break-up effects and, 2 s later, the result dialog. Shooting, the combo timer and
 * show-time scoring all read the shared flags _gameState, _isShowTime and _calcShowTimeKnife.
 */
using Assets.Scripts.Game.UI;
using DG.Tweening;
using engine;
using engine.Ad;
using engine.pools;
using engine.utils;
using engine.utils.bmob.utils;
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game.Core {
    /**游戏管理器*/
    public class GameManager : MonoBehaviour {

        /// <summary>
        /// Singleton assigned in Awake, and other scripts reach the manager through it, so it is
        /// null until this object has woken.
        /// </summary>
        public static GameManager inst;
        /**精灵图集*/
        public SpriteAtlas _spriteAtlas;
        /**中心*/
        public Center _center;
        private Transform _transform;
        /**主摄像头*/
        public Camera _mainCamera;
        /**游戏状态*/
        public GameState _gameState;
        /**屏幕状态*/
        public ScreenState _screenState;
        /**刀靶子层*/
        public LayerMask _knifeTargetLayerMask;
        /**是否显示时间*/
        public bool _isShowTime;
        /**子弹*/
        public KnifeBomb[] _knifeBombs;
        /**当前旋转刀*/
        private Knife _nowRotateKnife;
        /**计算时间刀*/
        public bool _calcShowTimeKnife;
        /**当前射击刀的音效idx*/
        private int _shootKnifeSoundIdx = 0;

        /// <summary>
        /// Both effect pools are created lazily on first use in CreateExpose and ShowExposeCircle,
        /// with 50 and 200 passed as the pool sizes.
        /// </summary>
        private GameObjectPool _exposePool;
        private GameObjectPool _exposeCirclePool;

        /**等待计算计时显示*/
        private WaitForSeconds _calcShowTimeWait = new WaitForSeconds(0.03f);

        /**击中靶子线的次数*/
        public int _shootTargetLineCount = 0;

        /**靶子坐标x最大值*/
        public const float _targetLineMaxX = 1.44f;
        /**靶子坐标y最大值*/
        public const float _targetLineMaxY = 3.55f;

        /**右边的坐标位置*/
        private const float RIGHT_POS = 3.47f;
        /**上边的坐标位置*/
        private const float TOP_POS = 4.92f;
        /**下边的坐标位置*/
        private const float Bottom_Pos = -4.859f;
        /**靶子线Y*/
        private GameObjectPool _targetLineYPool;
        /**靶子线X*/
        private GameObjectPool _targetLineXPool;
        /**靶子线列表*/
        public List<TargetLine> _targetLineList = new List<TargetLine>();
        /**刀列表*/
        public List<Knife> _knifeList = new List<Knife>();

        /**开始计算分连*/
        public bool _startCalcCombo = false;
        /**计算时间*/
        public float _calcComboTime = 0;

        /// <summary>
        /// Starts on the menu with no game running, so the knife's Update only spins the display
        /// knife.
        /// </summary>
        private void Awake() {
            inst = this;
            _transform = transform;
            _gameState = GameState.None;
            _screenState = ScreenState.Menu;
        }

        private void Start() {
            // Start runs after every Awake, so Player, Wall and the managers' inst fields are
            // assigned by then.
            InitSelectKnife();
        }

        /// <summary>
        /// Builds the spinning display knife for the menu and hides the HUD, the wall, the bombs
        /// and the power bar.
        /// </summary>
        private void InitSelectKnife() {
            _nowRotateKnife = LoadKnife(Player.inst.GetSelectModelId());
            ResetSelectKnife();
            _center.ClearPowBar();
            ScoreManager.inst.HideUI();
            LevelManager.inst.HideUI();
            Wall.inst.HideWall();
            HideKnifeBombs();
        }


        /**重置选择的刀*/
        public void ResetSelectKnife() {
            // Puts the knife in the same rest rotation that ShowCenterUI uses, and keeps its tail
            // object off.
            _nowRotateKnife._transform.rotation = Quaternion.Euler(0, 0, 180);
            _nowRotateKnife._knifeTall._gameObject.SetActive(false);
        }

        /**重新加载刀模型*/
        public void ReLoadKnifeModel() {
            var id = Player.inst.GetSelectModelId();
            Debug.Log("reload id:"+id);
            // Only the sprite changes; SetSprite re-aligns the view child and collider to the new
            // sprite's size.
            _nowRotateKnife.SetSprite(GetSprite("knife_" + id));
        }

        private void HideKnifeBombs() {
            for(var i = 0; i < _knifeBombs.Length; i++) {
                _knifeBombs[i]._gameObject.SetActive(false);
            }
        }

        private void ShowRandKnifeBomb() {
            HideKnifeBombs();
            // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1
            // can be picked; all other bombs stay hidden.
            var idx = Random.Range(0, _knifeBombs.Length);
            _knifeBombs[idx]._gameObject.SetActive(true);
        }

        public void StartGameReady() {
            _screenState = ScreenState.Main;
            MainUI.inst.ShowUI();
            Player.inst.Clear();
            Wall.inst.FirstShowWall();
        }

        /**获得精灵*/
        public Sprite GetSprite(string name) {
            return _spriteAtlas.GetSprite(name);
        }

        /// <summary>
        /// Begins the first round: resets the combo timer, shows the HUD, spins in a random
        /// direction and lays out lines.
        /// </summary>
        public void StartGame() {
            _calcComboTime = 0;
            LevelManager.inst.ShowUI();
            ScoreManager.inst.ShowUI();
            _gameState = GameState.Run;
            _nowRotateKnife.RandRotateDir();
            _nowRotateKnife._isStartRotate = true;
            RandCreateTargetLine();
        }

        /**清除射击刀列表*/
        private void ClearShootKnifeList() {
            for(var i = 0; i < _knifeList.Count; i++) {
                _knifeList[i].Free();
            }
            _knifeList.Clear();
        }

        /**重新开始游戏*/
        public void RePlayGame() {
            // The ad dialog is requested first, and the rest of the reset runs without waiting for
            // it.
            AdManager.ShowDialog("ad_rand_replay");           
            _center.ClearPowBar();
            MainUI.inst.ShowUI();
            _calcComboTime = 0;
            Player.inst.Clear();
            _gameState = GameState.Run;
            MenuUI.inst.HideUI();
            MainUI.inst.HideGameOverDialog();
            LevelManager.inst.ShowUI();
            ScoreManager.inst.ShowUI();
            Wall.inst.ShowWall();
            // Flying knives return to the pool, then the old display knife is freed and a fresh
            // one loaded, so its sprite matches the current selection.
            ClearShootKnifeList();
            ShowCenterUI();
            _nowRotateKnife.Free();
            _nowRotateKnife = LoadKnife(Player.inst.GetSelectModelId());
            // LoadKnife turns the tail on, so it is switched off again for the spinning knife.
            _nowRotateKnife._knifeTall._gameObject.SetActive(false);
            _nowRotateKnife.RandRotateDir();
            _nowRotateKnife._isStartRotate = true;
            RandCreateTargetLine();
        }

        /**复活游戏*/
        public void FHGame() {
            // Revive only resumes running; the current target lines stay as they were, because
            // ShowGameOverDialog (which clears them) is not reached when the revive dialog is
            // shown.
            MainUI.inst.ShowUI();
            _calcComboTime = 0;
            _gameState = GameState.Run;
        }

        public void HideCenterUI() {
            _center._gameObject.SetActive(false);
            if(_nowRotateKnife!=null)
                _nowRotateKnife._gameObject.SetActive(false);
        }

        public void ShowCenterUI() {
            _center.ShowUI();
            if (_nowRotateKnife != null) {
                // Returns the knife to the origin, kinematic and at rest, undoing the physics of
                // ShowCenterKnifeExpose so it can spin again.
                _nowRotateKnife._gameObject.SetActive(true);
                _nowRotateKnife._isShooting = false;
                _nowRotateKnife._isStartRotate = false;
                _nowRotateKnife._rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
                _nowRotateKnife._rigidbody2D.velocity = Vector2.zero;
                _nowRotateKnife._transform.position = Vector3.zero;
                _nowRotateKnife._transform.rotation = Quaternion.Euler(0, 0, 180);
                HideNowSelectKnifeStar();
            }
        }

        public bool IsRun() {
            return _gameState == GameState.Run;
        }

        public void GameOver() {
            if (LG.Debug) {
                Debug.Log("GameOver....");
            }
            Sounds.inst.PlayOneShotSound("UI", "GameOver");
            Player.inst.ClearComboCnt();
            // The state changes at once, so Update stops firing and knife movement stops while the
            // camera shakes before the deferred dialog choice.
            _gameState = GameState.GameOver;

            Player.inst.SetMaxScoreAndCombo(Player.inst.GetScore(), Player.inst.GetNowMaxComboCnt());
          
            CameraShake.inst.shakeDuration = 0.5f;

            Timers.inst.Add(0.7f, 1, s => {
                ClearShootKnifeList();
                // A revive is offered only when the ad parameter allows it and a rewarded video is
                // loaded; otherwise the result sequence starts.
                var showFH = Param.inst.RandAdParams("isUseFH") && AdManager.IsLoadedRewardedVideo();
                if (showFH) {
                    MainUI.inst.ShowFHDialog();
                } else {
                    ShowGameOverDialog();
                }
            });
        }

        /**中心碎刀*/
        private void ShowCenterKnifeExpose() {
            // Switching to Dynamic lets the impulse and torque act, throwing the knife up and to
            // the left.
            _nowRotateKnife._rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
            _nowRotateKnife._rigidbody2D.AddForce(new Vector2(-1, 5), ForceMode2D.Impulse);
            // The integer Random.Range(-2, 2) yields -2, -1, 0 or 1; 0 becomes 1, so the torque is
            // -2, -1 or 1 and the knife always spins.
            var r = Random.Range(-2, 2);
            if (r == 0) {
                r = 1;
            }
            _nowRotateKnife._rigidbody2D.AddTorque(r, ForceMode2D.Impulse);
        }

        public void ShowGameOverDialog() {
            _center.ClearPowBar();
            HideKnifeBombs();
            MainUI.inst.HideUI();
            _calcComboTime = 0f;
            _startCalcCombo = false;
            ClearTargetLineList();
            Wall.inst.PlayGameOverExpose();
            Wall.inst.HideWall();

            _center.ShowExpose();
            ShowCenterKnifeExpose();

            // The result dialog waits 2 s so that the wall and center break-up effects play first.
            Timers.inst.Add(2f, 1, s => {
                Sounds.inst.PlayOneShotSound("UI", "GameResult");
                LevelManager.inst.HideUI();
                ScoreManager.inst.HideUI();
                MenuUI.inst.ShowGoldPanel();
                HideCenterUI();
                MainUI.inst.ShowGameOverDialog();
            });
        }


        /**开始计算显示时间分数*/
        public void StartCalcShowTimeScore() {
            // The flag is set before the coroutine starts, so ShootKnife and the combo check stop
            // right away.
            _calcShowTimeKnife = true;
            StartCoroutine(CalcShowTimeScore());
        }

        /**计算显示时间分数*/
        private IEnumerator CalcShowTimeScore() {
            // Each pass scores one random stuck knife and removes it, one per 0.03 s; 20 knives
            // take about 0.6 s. Removal also keeps ClearShootKnifeList from touching it later.
            while (_knifeList.Count > 0) {
                var idx = Random.Range(0, _knifeList.Count);
                _knifeList[idx].CalcShowTime();
                _knifeList.RemoveAt(idx);
                PlayShootKnifeSound();
                yield return _calcShowTimeWait;
            }
            _calcShowTimeKnife = false;
            HideNowSelectKnifeStar();
        }

        public void ShowNowSelectKnifeStar() {
            _nowRotateKnife.ShowStar();
        }

        public void HideNowSelectKnifeStar() {
            _nowRotateKnife.HideStar();
        }

        /**射击刀*/
        public void ShootKnife() {
            // Ignored unless the game runs and show-time scoring is idle; the new knife copies the
            // display knife's pose, so it flies along that knife's facing.
            if (IsRun() && !_calcShowTimeKnife) {
                var knife = LoadKnife(Player.inst.GetSelectModelId());
                knife._transform.SetPositionAndRotation(_nowRotateKnife._transform.position, _nowRotateKnife.transform.rotation);
                knife._isShooting = true;
                // In show time, new knives get a 1.5x view.
                if (_isShowTime) {
                    knife.SetShowTimeSize();
                }
                _knifeList.Add(knife);
                PlayShootKnifeSound();
            }
        }

        /**播放射击刀的声音*/
        private void PlayShootKnifeSound() {
            // Cycles clips 1, 2, 3: an index of 0 is treated as 1, and after clip 3 the index
            // becomes 4, exceeds 3 and wraps to 0.
            if (_shootKnifeSoundIdx == 0) { _shootKnifeSoundIdx = 1; }
            Sounds.inst.PlayOneShotSound("UI", "ev_throw_" + _shootKnifeSoundIdx);
            _shootKnifeSoundIdx++;
            if (_shootKnifeSoundIdx > 3) {
                _shootKnifeSoundIdx = 0;
            }
        }

        /**展示碎刀*/
        public void ShowExpose(Vector3 pos) {
            var expose = CreateExpose();
            expose._transform.position = pos;
            expose.Play();
            ShowExposeCircle(pos);
        }

        /**生成碎刀*/
        private Expose CreateExpose() {
            if (_exposePool == null) {
                _exposePool = Pools.Create("p_expose", Resources.Load<GameObject>("Prefabs/Expose"), 50, 200);
            }
            return _exposePool.Obtain().GetComponent<Expose>();
        }

        private void ShowExposeCircle(Vector3 pos) {
            if (_exposeCirclePool == null) {
                _exposeCirclePool = Pools.Create("p_exposCircle", Resources.Load<GameObject>("Prefabs/ExposeCircle"), 50, 200);
            }
            _exposeCirclePool.Obtain().GetComponent<ExposeCircle>().Show(pos);
        }

        public void AddShootTargetLineCount() {
            _shootTargetLineCount++;
            // An equality test: hitting the last line of a layout makes a new layout and raises
            // the level, and RandCreateTargetLine resets the counter through ClearTargetLineList.
            if (_shootTargetLineCount == _targetLineList.Count) {
                RandCreateTargetLine();
                Player.inst.AddLevel();
            }
        }

        /**清除靶子线*/
        private void ClearTargetLineList() {
            for (int i = 0; i < _targetLineList.Count; i++) {
                _targetLineList[i].Free();
            }
            _targetLineList.Clear();
            _shootTargetLineCount = 0;
        }

        /**创建上下靶子线*/
        private void RandCreateTopAndBottom(int cnt, TargetDir dir) {
            // One horizontal line is scaled 1 to 1.7 on x, placed at a random x, then pulled back
            // inside the ±1.44 band.
            var tl = CreateTargetLineX();
            _targetLineList.Add(tl);
            var minLen = 1f;
            var maxLen = 1.7f;
            var xlen = Random.Range(minLen, maxLen);
            var sca = tl._transform.localScale;
            sca.x = xlen;
            tl._transform.localScale = sca;

            var halfLen = tl.GetLen() / 2;
            var maxX = _targetLineMaxX;
            var minX = -_targetLineMaxX;
            var x = Random.Range(minX, maxX);

            var y = TOP_POS;
            if (dir == TargetDir.Bottom) {
                y = Bottom_Pos;
            }

            var pos = tl._transform.position;
            pos.x = x;
            pos.y = y;
            // Clamp example: if GetLen returns 1.3 (halfLen 0.65) and x is 1.2, then 1.85 ≥ 1.44,
            // so x becomes 0.79 and the line ends exactly at 1.44.
            if ((pos.x + halfLen) >= maxX) {
                pos.x = maxX - halfLen;
            } else if ((pos.x - halfLen) <= minX) {
                pos.x = minX + halfLen;
            }

            tl._transform.position = pos;

            tl.ShowEffects(false);
        }

        /**创建左右靶子线*/
        private void RandCreateLeftAndRight(int cnt, TargetDir dir) {
            // One vertical line is scaled 0.6 to 1.7 on y, placed at x = ±3.47, and clamped into
            // ±3.55 the same way as the top and bottom lines.
            var tl = CreateTargetLineY();
            _targetLineList.Add(tl);
            var minLen = 0.6f;
            var maxLen = 1.7f;
            var ylen = Random.Range(minLen, maxLen);
            var sca = tl._transform.localScale;
            sca.y = ylen;
            tl._transform.localScale = sca;

            var halfLen = tl.GetLen() / 2;

            var maxY = _targetLineMaxY;
            var minY = -_targetLineMaxY;
            var y = Random.Range(minY, maxY);

            var x = RIGHT_POS;
            if (dir == TargetDir.Left) {
                x = -RIGHT_POS;
            }

            var pos = tl._transform.position;
            pos.x = x;
            pos.y = y;
            if ((pos.y + halfLen) >= maxY) {
                pos.y = maxY - halfLen;
            } else if ((pos.y - halfLen) <= minY) {
                pos.y = minY + halfLen;
            }
            tl._transform.position = pos;
            tl.ShowEffects(true);

            //创建两个
            if (cnt > 1) {
                // The second line goes in the free span on the far side of the first, leaving a
                // 0.5 gap. For pos.y = 2 and halfLen = 0.5: maxY = 1, the span runs from -3.55 to
                // 1 with length 4.55, and mid = 1 - 2.275 = -1.275.
                var dis = 0.5f;
                var mid = 0f;
                var boundaryLen = 0f;
                if (pos.y > 0) {
                    maxY = pos.y - halfLen - dis;
                    mid = maxY - (maxY - minY) / 2;
                    boundaryLen = maxY - minY;
                } else {
                    minY = pos.y + halfLen + dis;
                    mid = minY + (maxY - minY) / 2;
                    boundaryLen = maxY - minY;
                }

                var tl1 = CreateTargetLineY();
                _targetLineList.Add(tl1);
                var sca1 = tl1._transform.localScale;
                sca1.y = 1;
                tl1._transform.localScale = sca1;
                var len1 = tl1.GetLen();
                // len1 is the line's length at scale 1, so this scale cap keeps the line within
                // the free span; the cap never exceeds 1.7.
                var maxLen1 = boundaryLen / len1;
                maxLen1 = Mathf.Min(maxLen, maxLen1);

                var yl = Random.Range(minLen, maxLen1);
                sca1.y = yl;
                tl1._transform.localScale = sca1;
                tl1._transform.position = new Vector3(x, mid);
                tl1.ShowEffects(true);
            }
        }

        /**生成靶子线*/
        private void RandCreateTargetLine() {
            // The old layout and hit counter are cleared first; lines are then laid out top,
            // bottom, left and right, and each call gets a count of 2 or 1 with even odds.
            ClearTargetLineList();
            RandCreateTopAndBottom(Random.value > 0.5f ? 2 : 1, TargetDir.Top);
            RandCreateTopAndBottom(Random.value > 0.5f ? 2 : 1, TargetDir.Bottom);
            RandCreateLeftAndRight(Random.value > 0.5f ? 2 : 1,TargetDir.Left);
            RandCreateLeftAndRight(Random.value > 0.5f ? 2 : 1,TargetDir.Right);

            // About a 20% chance that one random bomb shows with the new layout.
            var isShowBomb = Random.value > 0.8;
            if (isShowBomb) {
                ShowRandKnifeBomb();
            } else {
                HideKnifeBombs();
            }

        }

        /**创建靶子线Y*/
        private TargetLine CreateTargetLineY() {
            if (_targetLineYPool == null) {
                _targetLineYPool = Pools.Create("p_tagetLineY", Resources.Load<GameObject>("Prefabs/TargetLineY"), 50, 200);
            }
            // Pooled objects keep their old state, so the free and removed flags are reset on
            // every obtain.
            var tl = _targetLineYPool.Obtain().GetComponent<TargetLine>();
            tl._isFree = false;
            tl._isRemove = false;
            return tl;
        }

        /**创建靶子线X*/
        private TargetLine CreateTargetLineX() {
            if (_targetLineXPool == null) {
                _targetLineXPool = Pools.Create("p_tagetLineX", Resources.Load<GameObject>("Prefabs/TargetLineX"), 50, 200);
            }
            var tl = _targetLineXPool.Obtain().GetComponent<TargetLine>();
            tl._isFree = false;
            tl._isRemove = false;
            return tl;
        }

        /**开始计算连击*/
        public void StartCalcCombo() {
            _startCalcCombo = true;
        }

        /**是计划连击*/
        public bool IsStartCalcCombo() {
            return _startCalcCombo;
        }

        /**检测计划连击状态*/
        private void CheckCalcComboStatus() {
            // The combo timer pauses when there is no display knife, during show time, and while
            // stuck knives are being scored.
            if (_nowRotateKnife != null && _isShowTime ==false && _calcShowTimeKnife==false) {
                if (_startCalcCombo) {
                    _calcComboTime += Time.deltaTime;
                    // Two seconds of game time without a hit, about 120 frames at 60 fps, closes
                    // the window.
                    if (_calcComboTime >= 2) {
                        _calcComboTime = 0f;
                        _startCalcCombo = false;
                        HideNowSelectKnifeStar();
                        Player.inst.ClearComboCnt();
                    }
                }
            }
        }

        private void Update() {
            if (IsRun()) {
                CheckCalcComboStatus();
                if (Input.GetMouseButtonDown(0)) {
                    // Stage.isTouchOnUI is FairyGUI's check for the pointer being over a UI
                    // element, so taps on buttons do not fire knives.
                    if (!Stage.isTouchOnUI) {
                        ShootKnife();
                    }
                }
            }
        }

        /**加载刀*/
        private GameObjectPool _knifePool;
        /// <summary>
        /// The display knife, shot knives and bomb volleys all come from here. Pooled knives keep
        /// old state, so flags, body type, tail, size and star are all reset, and the knife is
        /// parented to the manager at the center.
        /// </summary>
        public Knife LoadKnife(int typeid) {
            if (_knifePool == null) {
                _knifePool = Pools.Create("p_knife", Resources.Load<GameObject>("Prefabs/Knife"), 50, 200);
            }
            var knife = _knifePool.Obtain().GetComponent<Knife>();
            knife._transform.parent = _transform;
            knife._transform.position = _center._transform.position;
            knife._transform.rotation = Quaternion.identity;
            knife._isStartRotate = false;
            knife._isShooting = false;
            knife._isFree = false;
            knife._isWDShoot = false;
            knife._rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
            knife._knifeTall._gameObject.SetActive(true);
            knife._knifeTall.HideTail();
            knife.ResetSize();
            knife.HideStar();

            knife.SetSprite(GetSprite("knife_"+typeid));
            return knife;
        }

        public void AddPowBar() {
            _center.AddPowBar();
        }

        /**射击所有靶子线*/
        public void ShootAllTargetLine() {
            // One sound plays for the whole volley; a knife is fired at each line not yet removed,
            // starting from the display knife's position.
            PlayShootKnifeSound();
            var pp = _nowRotateKnife._transform.position;
            for (var i = 0; i < _targetLineList.Count; i++) {
                var tl = _targetLineList[i];
                if (!tl._isRemove) {
                    var knife = LoadKnife(Player.inst.GetSelectModelId());
                    knife._transform.position = pp;
                    // The up axis is set to the line's position vector, which points at the line
                    // from the world origin, where ShowCenterUI places the display knife.
                    knife._transform.up = tl._transform.position;

                    knife._isShooting = true;
                    // With _isWDShoot set, a miss does not end the game and a hit does not fill
                    // the power bar.
                    knife._isWDShoot = true;
                    _knifeList.Add(knife);
                }
            }
        }
    }
}

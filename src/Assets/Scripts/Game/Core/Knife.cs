/*
 * Drives one knife, used both as the spinning display knife and as pooled knives fired from it.
 * Update either moves a shooting knife along its up axis and frees it once it leaves the viewport,
 * or spins it; on the menu screen it spins even when the game is not running. On reaching the
 * wall, a zero-distance box cast checks for overlap with a target line. A hit scores and feeds the
 * combo and power bar; a miss ends the game unless ShootAllTargetLine fired the knife. Knives that
 * stop during show time are scored later through CalcShowTime.
 */
using engine.pools;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**刀*/
    public class Knife : MonoBehaviour {
        [HideInInspector]
        public Transform _transform;
        [HideInInspector]
        public GameObject _gameObject;
        /// <summary>
        /// The "View" child carries the sprite, so it can be scaled and offset without moving the
        /// root or its collider.
        /// </summary>
        private Transform _viewTransform;
        private SpriteRenderer _spriteRenderer;

        /**是否是误点击*/
        public bool _isWDShoot;

        /**开始旋转*/
        public bool _isStartRotate;
        /**是否正在射击*/
        public bool _isShooting;

        private BoxCollider2D _collider;
        private Vector3 _initColliderSize;


        /**旋转速度*/
        public float _roateSpeed = 180f;
        /**射击速度*/
        public float _shootSpeed = 5;

        /// <summary>
        /// Either 1 or -1, set by RandRotateDir, and multiplied into the rotation speed.
        /// </summary>
        private int _rotateDir = 1;

        public Rigidbody2D _rigidbody2D;

        /// <summary>
        /// Guards Free so the object goes back to the pool only once; LoadKnife clears it.
        /// </summary>
        public bool _isFree = false;
        /**刀的尾巴*/
        public KnifeTail _knifeTall;
        /**刀光环*/
        public GameObject _knifeStarGameObject;

        private void Awake() {
            _transform = transform;
            _gameObject = gameObject;
            // Awake requires children named "View" and "KnifeStar"; if either is missing, Find
            // returns null and the lookups that follow fail.
            _viewTransform = _transform.Find("View");
            _spriteRenderer = _viewTransform.GetComponent<SpriteRenderer>();
            _collider = _transform.GetComponent<BoxCollider2D>();
            _rigidbody2D = _transform.GetComponent<Rigidbody2D>();
            _knifeStarGameObject = _transform.Find("KnifeStar").gameObject;

            _initColliderSize = _collider.size;
        }

        /**设置显示时间的尺寸*/
        public void SetShowTimeSize() {
            // Only the view grows; the collider keeps its size.
            _viewTransform.localScale = Vector3.one * 1.5f;
        }

        /**重设尺寸*/
        public void ResetSize() {
            _viewTransform.localScale = Vector3.one;
        }


        public void ShowStar() {
            _knifeStarGameObject.SetActive(true);
        }

        public void HideStar() {
            _knifeStarGameObject.SetActive(false);
        }

        /**设置精灵*/
        public void SetSprite(Sprite sprite) {
            _spriteRenderer.sprite = sprite;

            //重设刀到0
            _viewTransform.localPosition = Vector3.zero;
            // The view is reset before the bounds are read, so old offsets do not skew the
            // measurement.
            _viewTransform.localRotation = Quaternion.identity;

            var size = _spriteRenderer.bounds.size;

            var half = size.y / 2;
            var pos = _viewTransform.localPosition;
            // Example with unit scale: a sprite 2 tall and a center radius of 0.8 put the view
            // center at 1 - 0.8 = 0.2, so the blade starts 0.8 below the pivot.
            pos.y += half;

            //位置往下移
            pos.y -= Center.inst._radius;
            _viewTransform.localPosition = pos;


            // The collider is 30% of the sprite width and a third of its height, offset up by the
            // center radius.
            size.x = size.x * 0.3f;
            _collider.offset = new Vector2(0, Center.inst._radius);
            size.y = size.y / 3f;
            _collider.size = size;
        }

        public void OnTriggerEnter2D(Collider2D collision) {
            if (GameManager.inst.IsRun()) {
                //击中墙壁
                if (collision.CompareTag("Wall")) {
                    _isShooting = false;

                    // In show time the knife stops where it landed without scoring;
                    // CalcShowTimeScore scores it later.
                    if (GameManager.inst._isShowTime || GameManager.inst._calcShowTimeKnife) {
                        return;
                    }
                    var boundCenter = _collider.bounds.center;
                    var size = _collider.size;
                    
                    var rotateZ = _transform.localEulerAngles.z;
                    // A distance of 0 makes BoxCast report only colliders already overlapping the
                    // box, and rotateZ aligns the box with the knife.
                    var rayHit = Physics2D.BoxCast(boundCenter, size, rotateZ, _transform.up, 0f, GameManager.inst._knifeTargetLayerMask);
                    if (rayHit) {                        
                        // A hit inside an open combo window adds to the combo and restarts the 2 s
                        // timer; the first hit only opens the window.
                        if (GameManager.inst.IsStartCalcCombo()) {
                            Player.inst.AddComboCnt();
                            GameManager.inst.ShowNowSelectKnifeStar();
                            GameManager.inst._calcComboTime = 0f;
                        }
                        TipManager.inst.ShowOther();
                        GameManager.inst.StartCalcCombo();
                        GameManager.inst.ShowExpose(rayHit.point);
                        if (!GameManager.inst._isShowTime && !_isWDShoot) {
                            GameManager.inst.AddPowBar();
                        }
                        // The target layer's objects are expected to carry a TargetLine component.
                        rayHit.transform.GetComponent<TargetLine>().HideEffects();
                        // ShowEffects frees the knife, so a knife that hits disappears.
                        ShowEffects();
                        Player.inst.AddScore(1);                        
                    } else {
                        //检测是否在Wall中
                        var wallCast = Physics2D.Raycast(_transform.position,_transform.up,5f,1<<LayerMask.NameToLayer("Wall"));
                        if (wallCast) {     
                            GameManager.inst.ShowExpose(wallCast.point);    
                            ShowEffects();
                        }
                        
                        // Knives fired by ShootAllTargetLine miss without ending the game.
                        if (!_isWDShoot) {
                              GameManager.inst.GameOver();
                        }
                    }
                } else if (collision.CompareTag("Bmob")) {//击中子弹
                    var boundCenter = _collider.bounds.center;
                    var size = _collider.size;
                    
                    var rotateZ = _transform.localEulerAngles.z;
                    // The overlap test against the Bmob layer only places the effect; the volley
                    // fires either way.
                    var rayHit = Physics2D.BoxCast(boundCenter, size, rotateZ, _transform.up, 0f,1<<LayerMask.NameToLayer("Bmob"));
                    if (rayHit) {                        
                        GameManager.inst.ShowExpose(rayHit.point);
                    }
                    GameManager.inst.ShootAllTargetLine();
                    // The bomb is deactivated so it cannot trigger again.
                    collision.gameObject.SetActive(false);
                    ShowEffects();
                }
            }
        }

        /**计算计时分数*/
        public void CalcShowTime() {
            // Always shows an effect at the collider's center, adds 10 if the knife overlaps a
            // target line and 1 otherwise, then frees the knife.
            var boundCenter = _collider.bounds.center;
            var size = _collider.size;
            var rotateZ = _transform.localEulerAngles.z;
            GameManager.inst.ShowExpose(boundCenter);
            var rayHit = Physics2D.BoxCast(boundCenter, size, rotateZ, _transform.up, 0f, GameManager.inst._knifeTargetLayerMask);
            if (rayHit) {                
                rayHit.transform.GetComponent<TargetLine>().HideEffects();
                Player.inst.AddScore(10);
            }else{
                Player.inst.AddScore(1);
            }
            ShowEffects();
        }

        /**展示特效*/
        private void ShowEffects() {
            _knifeTall.HideTail();
            Free();
        }

        public void Free() {
            if (!_isFree) {
                _isFree = true;
                Pools.Free(_gameObject, false);
            }
        }

        private void CheckOutScreen() {
            // Viewport coordinates from 0 to 1 on both axes cover the visible area; outside that
            // the knife is freed.
            var viewPortPos = GameManager.inst._mainCamera.WorldToViewportPoint(_transform.position);
            if (viewPortPos.x < 0 || viewPortPos.x > 1
                || viewPortPos.y > 1 || viewPortPos.y < 0) {
                Free();
            }
        }

        private void Update() {
            if (GameManager.inst.IsRun()) {
                if (_isShooting) {
                    // Moves in world space along up at _shootSpeed, 5 units per second by default.
                    _transform.Translate(_transform.up * _shootSpeed * Time.deltaTime, Space.World);
                    CheckOutScreen();
                } else if (_isStartRotate) {
                    _transform.Rotate(0, 0, _roateSpeed * _rotateDir * Time.deltaTime);
                }
            } else {
                // On the menu the display knife keeps spinning even though _isStartRotate is
                // false.
                if (GameManager.inst._screenState == ScreenState.Menu) {
                    //菜单时也旋转刀模型
                    _transform.Rotate(0, 0, _roateSpeed * _rotateDir * Time.deltaTime);
                }
            }
        }

        /**随机旋转的方向*/
        public void RandRotateDir() {
            // Random.value lies in [0, 1], so each direction is chosen about half the time.
            if (Random.value > 0.5f) {
                _rotateDir = 1;
            } else {
                _rotateDir = -1;
            }
        }
    }

}

/*
 * Drives the in-game view and two dialogs that are built on first use from the "UI" package: a
 * revive dialog with a five-second countdown and a game-over dialog. ShowFHDialog starts a tween
 * that drains the timer image. When the tween finishes or a close button is pressed, FHTimeEnd
 * hides the dialog and, 0.3 seconds later, asks GameManager to show game over. Watching a rewarded
 * video instead stops the countdown and revives the game. On the game-over dialog, the video
 * button pays a gold reward read from params, and the home button fades the dialog out and returns
 * to MenuUI.
 */
using Assets.Scripts.Game.Core;
using DG.Tweening;
using engine.Ad;
using engine.utils;
using engine.utils.bmob.utils;
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.UI
{
    public class MainUI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake so other scripts can reach this component; a second instance would replace
        /// it.
        /// </summary>
        public static MainUI inst;

        /// <summary>
        /// Assigned in the inspector. Start reads its ui and hides it, so ShowUI, HideUI and
        /// ShowTimeTip depend on Start having run.
        /// </summary>
        public UIPanel _uiPanel;
        GComponent _uiView;

        GTextField _scoreTxt;

        /// <summary>
        /// 游戏结束界面
        /// </summary>
        GComponent _gameOverDialog;
        GComponent _gameOver_videoBtn;
        GTextField _gameOver_jljeCntTxt;

        GTextField _gameOver_getJeTxt;
        GTextField _gameOver_comboTxt;
        GTextField _gameOver_scoreTxt;
        GTextField _gameOver_bestScoreTxt;
        GTextField _gameOver_levelTxt;

        /// <summary>
        /// Read again on each ShowGameOverDialog. The video reward callback reads it when the ad
        /// finishes, so it pays the value from the latest showing.
        /// </summary>
        int _gameOver_jljeCnt;

        /// <summary>
        /// 复活界面
        /// </summary>
        GComponent _fhDialog;
        GButton _fh_videoBtn;
        GImage _fh_timeImage;

        /// <summary>
        /// Countdown for the revive dialog. Both the video button and FHTimeEnd kill it, so it
        /// cannot call FHTimeEnd again after the dialog has closed.
        /// </summary>
        Tween _fh_time_tween;

        void Awake()
        {
            inst = this;
        }

        void Start()
        {
            _uiView = _uiPanel.ui;
            _uiView.visible = false;
        }

        /// <summary>
        /// 显示游戏结束面板
        /// </summary>
        public void ShowGameOverDialog()
        {
            // Built only once. Later calls reuse the components, so the click handlers are not
            // added a second time.
            if (_gameOverDialog == null)
            {
                _gameOverDialog = UIPackage.CreateObject("UI", "GameOverDialog").asCom;
                GRoot.inst.AddChild(_gameOverDialog);
                _gameOverDialog.MakeFullScreen();
                _gameOverDialog.Center();

                _gameOver_levelTxt = _gameOverDialog.GetChild("levelTxt").asTextField;
                _gameOver_scoreTxt = _gameOverDialog.GetChild("scoreTxt").asTextField;
                _gameOver_bestScoreTxt = _gameOverDialog.GetChild("bestScorePanel").asCom.GetChild("bestScoreTxt").asTextField;
                _gameOver_comboTxt = _gameOverDialog.GetChild("comboPanel").asCom.GetChild("comboTxt").asTextField;
                _gameOver_getJeTxt = _gameOverDialog.GetChild("getJeTxt").asTextField;
                _gameOver_videoBtn = _gameOverDialog.GetChild("videoBtn").asCom;
                _gameOver_jljeCntTxt = _gameOver_videoBtn.GetChild("jlJeCnt").asTextField;
                var goldIcon = _gameOver_videoBtn.GetChild("goldIcon");
                // After the video, the button is hidden and collapsed to zero height so it cannot
                // pay twice in one showing. The gold animation then flies from goldIcon to the
                // menu's gold panel and adds the gold with a sound when it ends.
                _gameOver_videoBtn.onClick.Add(() =>
                {
                    AdManager.ShowRewardedVideo(() =>
                    {
                        _gameOver_videoBtn.visible = false;
                        _gameOver_videoBtn.height = 0;
                        StartCoroutine(MenuUI.inst.ShowFreeGoldAnim(() =>
                        {
                            Player.inst.AddJe(_gameOver_jljeCnt);
                            Sounds.inst.PlayOneShotSound("UI", "gold");
                        }, MenuUI.inst._goldPanelPos,goldIcon));
                    });

                });
                //分享
                _gameOverDialog.GetChild("shareBtn").onClick.Add(() =>
                {
                    MenuUI.inst.ShareApp();
                });

                //重玩按钮
                _gameOverDialog.GetChild("replayBtn").onClick.Add(() =>
                {
                    GameManager.inst.RePlayGame();
                });

                _gameOverDialog.GetChild("rankBtn").onClick.Add(() =>
                {
                    MenuUI.inst.ShowRank();
                });
                _gameOverDialog.GetChild("homeBtn").onClick.Add(() =>
                 {
                     GoHome();
                 });
            }
            // The button shows only when a rewarded video is loaded. Height 0 removes its space
            // from the layout, and initHeight gives it back.
            if (AdManager.IsLoadedRewardedVideo()) //视频按钮上的领取金额
            {
                _gameOver_videoBtn.visible = true;
                _gameOver_videoBtn.height = _gameOver_videoBtn.initHeight;
            }
            else
            {
                _gameOver_videoBtn.visible = false;
                _gameOver_videoBtn.height = 0;
            }

            // When the "jlje" param is absent the text "100" is used, and 100 is also passed to
            // Str2Int as its default.
            _gameOver_jljeCnt = G.Str2Int(Param.inst.GetParams("jlje", "100"), 100);
            _gameOver_jljeCntTxt.text = _gameOver_jljeCnt + "";
            UpdateGameOverDialogData();
           
            // Each showing starts fully transparent and fades to opaque over 0.3 seconds.
            _gameOverDialog.alpha = 0;
            _gameOverDialog.visible = true;
            _gameOverDialog.TweenFade(1, 0.3f);
        }

        /// <summary>
        /// 更新游戏结束界面的数据
        /// </summary>
        void UpdateGameOverDialogData()
        {
            _gameOver_bestScoreTxt.text = Player.inst.GetBestScore() + "";
            _gameOver_scoreTxt.text = Player.inst.GetScore() + "";
            _gameOver_getJeTxt.text = Player.inst.GetStageGetJe() + "";
            _gameOver_comboTxt.text = Player.inst.GetNowMaxComboCnt() + "";
            // For example, level 3 shows "STAGE-3".
            _gameOver_levelTxt.text = "STAGE-" + Player.inst.GetLevel();
        }

        /// <summary>
        ///  隐藏结束面板
        /// </summary>
        public void HideGameOverDialog()
        {
            _gameOverDialog.visible = false;
        }

        /// <summary>
        /// 回到主页
        /// </summary>
        void GoHome()
        {
            // The menu appears at once while the dialog fades. The dialog is only made invisible
            // after the 0.3-second fade completes.
            _gameOverDialog.TweenFade(0, 0.3f).OnComplete(() =>
            {
                _gameOverDialog.visible = false;
            });

            MenuUI.inst.ShowUI();
            //回到主页显示插屏广告
            AdManager.ShowDialog("ad_rand_go_home", null);
        }

        /// <summary>
        /// 显示复活面板
        /// </summary>
        public void ShowFHDialog()
        {
            if (_fhDialog == null)
            {
                _fhDialog = UIPackage.CreateObject("UI", "FHGameDialog").asCom;
                GRoot.inst.AddChild(_fhDialog);
                _fhDialog.MakeFullScreen();
                _fhDialog.Center();
                _fh_videoBtn = _fhDialog.GetChild("videoBtn").asButton;
                _fh_videoBtn.onClick.Add(() =>
                {
                    // The countdown stops before the ad plays, so the timer cannot end the revive
                    // offer during the video.
                    _fh_time_tween.Kill();
                    AdManager.ShowRewardedVideo(() =>
                    {
                        _fhDialog.visible = false;
                        GameManager.inst.FHGame();
                    });

                });
                _fh_timeImage = _fhDialog.GetChild("timeImage").asImage;
                _fhDialog.GetChild("closeBtn").onClick.Add(() =>
                {
                    FHTimeEnd();
                });
                _fhDialog.GetChild("closeBtn2").onClick.Add(() =>
                {
                    FHTimeEnd();
                });
            }
            _fhDialog.alpha = 0;
            _fhDialog.visible = true;

            _fh_timeImage.fillAmount = 1;
            // fillAmount falls linearly from 1 to 0 over 5 seconds, so it is 0.5 at 2.5 seconds.
            // When it reaches 0, FHTimeEnd runs.
            _fh_time_tween = DOTween.To(() => _fh_timeImage.fillAmount, x => _fh_timeImage.fillAmount = x, 0, 5).SetEase(Ease.Linear).OnComplete(FHTimeEnd);
            _fhDialog.TweenFade(1, 0.5f);
        }

        /// <summary>
        /// 复活界面结束
        /// </summary>
        void FHTimeEnd()
        {
            // The kill matters when a close button ends the countdown early. When FHTimeEnd is
            // called from the tween's own OnComplete, the tween has already finished.
            _fh_time_tween.Kill();
            _fhDialog.visible = false;
            // Fires once after 0.3 seconds, leaving a short gap before the game-over dialog
            // appears.
            Timers.inst.Add(0.3f, 1, s =>
            {
                GameManager.inst.ShowGameOverDialog();
            });

        }

        /// <summary>
        /// 显示UI
        /// </summary>
        public void ShowUI()
        {
            // Only the main view is toggled here; the dialogs keep their own visibility.
            _uiView.visible = true;
        }

        /// <summary>
        /// 隐藏UI
        /// </summary>
        public void HideUI()
        {
            _uiView.visible = false;
        }

        /// <summary>
        /// 显示时间提示
        /// </summary>
        public void ShowTimeTip()
        {
            // Plays the main view's "t1" transition whether or not the view is visible.
            _uiView.GetTransition("t1").Play();
        }
    }

}

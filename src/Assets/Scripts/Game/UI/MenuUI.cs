/*
 * Runs the menu screen and a separate gold display. Awake publishes the instance. Start needs
 * _uiPanel already set: it builds the view, wires the start, rank and share buttons, and creates
 * the Gold view as its own child of GRoot so it can be shown apart from the menu. The start button
 * hides both and hands over to GameManager.StartGameReady. ShowUI brings both back and puts
 * GameManager back in the menu state. The gold text reads the saved total from Player.
 */
using Assets.Scripts.Game.Core;
using FairyGUI;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game.UI
{
    public class MenuUI : MonoBehaviour
    {
        public static MenuUI inst;

        public UIPanel _uiPanel;
        GComponent _uiView;

        /// <summary>
        /// 金额面板
        /// </summary>
        GComponent _goldPanel;
        GTextField _goldTxt;
        public Vector2 _goldPanelPos;

        void Awake()
        {
            inst = this;
        }

        void Start()
        {
            // _uiView is first set here, so ShowUI and HideUI work only once Start has run.
            _uiView = _uiPanel.ui;
            _uiView.GetChild("startBtn").onClick.Add(() =>
            {
                HideUI();
                GameManager.inst.StartGameReady();
            });
            _uiView.GetChild("rankBtn").onClick.Add(ShowRank);
            _uiView.GetChild("shareBtn").onClick.Add(ShareApp);

            _goldPanel = UIPackage.CreateObject("UI", "Gold").asCom;
            GRoot.inst.AddChild(_goldPanel);
            _goldTxt = _goldPanel.GetChild("goldTxt").asTextField;
            _goldPanelPos = _goldPanel.xy;
            UpdateGold();
        }

        /// <summary>
        /// 回到菜单
        /// </summary>
        public void ShowUI()
        {
            _uiView.visible = true;
            ShowGoldPanel();
            GameManager.inst._screenState = ScreenState.Menu;
            GameManager.inst.ShowCenterUI();
        }

        public void HideUI()
        {
            _uiView.visible = false;
            _goldPanel.visible = false;
        }

        public void ShowGoldPanel()
        {
            UpdateGold();
            _goldPanel.visible = true;
        }

        void UpdateGold()
        {
            _goldTxt.text = Player.inst.GetJe() + "";
        }

        /// <summary>
        /// 金币从from飞到pos
        /// </summary>
        public IEnumerator ShowFreeGoldAnim(Action onEnd, Vector2 pos, GObject from)
        {
            var coin = new GImage();
            coin.name = "coin";
            coin.xy = from.xy;
            GRoot.inst.AddChild(coin);
            coin.TweenMove(pos, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GRoot.inst.RemoveChild(coin);
            onEnd();
            UpdateGold();
        }

        /// <summary>
        /// 分享: 打开应用商店页
        /// </summary>
        public void ShareApp()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.knife.hit");
        }

        /// <summary>
        /// 排行榜
        /// </summary>
        public void ShowRank()
        {
            Social.ShowLeaderboardUI();
        }
    }
}

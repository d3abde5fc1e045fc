/*
 * Keeps one run's score, level and combo counts in memory, and the lasting values (gold, best
 * score, best combo, chosen knife model) in PlayerPrefs, all reached through the shared inst.
 * onLevelUpdate and onScoreUpdate tell listeners of each change, and Clear starts a new run by
 * resetting the counts and firing both.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Core {
    /**玩家数据*/
    public class Player {
        public static Player inst = new Player();

        /**关卡更新*/
        public Action<int> onLevelUpdate;
        /**分数更新*/
        public Action<int> onScoreUpdate;

        private int _score;
        private int _level = 1;
        /**连击数*/
        private int _comboCnt;
        /**本局最大连击数*/
        private int _nowMaxComboCnt;
        /**本局获得的金额*/
        private int _stageGetJe;

        /**新的一局*/
        public void Clear() {
            _score = 0;
            _level = 1;
            _comboCnt = 0;
            _nowMaxComboCnt = 0;
            _stageGetJe = 0;
            onLevelUpdate?.Invoke(_level);
            onScoreUpdate?.Invoke(_score);
        }

        public int GetScore() {
            return _score;
        }

        /**加分, 每一分得一金*/
        public void AddScore(int score) {
            // Each point also becomes gold, both for this run and in the saved total: AddScore(3)
            // with 10 saved gold leaves 13.
            _score += score;
            _stageGetJe += score;
            AddJe(score);
            onScoreUpdate?.Invoke(_score);
        }

        public int GetLevel() {
            return _level;
        }

        public void AddLevel() {
            _level++;
            onLevelUpdate?.Invoke(_level);
        }

        public void AddComboCnt() {
            _comboCnt++;
            // Tracks the peak: after 4 hits, ClearComboCnt and 2 more hits, the current combo is 2
            // but the run's best stays 4.
            _nowMaxComboCnt = Math.Max(_nowMaxComboCnt, _comboCnt);
        }

        public void ClearComboCnt() {
            _comboCnt = 0;
        }

        public int GetNowMaxComboCnt() {
            return _nowMaxComboCnt;
        }

        /**保存最高分和最大连击*/
        public void SetMaxScoreAndCombo(int score, int combo) {
            // Stored bests only rise: with a best of 50, a score of 40 leaves 50. Missing keys
            // read as 0.
            PlayerPrefs.SetInt("bestScore", Math.Max(score, GetBestScore()));
            PlayerPrefs.SetInt("bestCombo", Math.Max(combo, PlayerPrefs.GetInt("bestCombo")));
        }

        public int GetBestScore() {
            return PlayerPrefs.GetInt("bestScore");
        }

        /**金额*/
        public int GetJe() {
            return PlayerPrefs.GetInt("je");
        }

        public void AddJe(int je) {
            PlayerPrefs.SetInt("je", GetJe() + je);
        }

        public int GetStageGetJe() {
            return _stageGetJe;
        }

        /**选择的刀模型*/
        public int GetSelectModelId() {
            // Model 1 is used until another id is saved.
            return PlayerPrefs.GetInt("selectModelId", 1);
        }
    }
}

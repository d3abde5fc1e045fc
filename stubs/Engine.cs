// Stand-in for the maker's `engine` library: debug flag, object pools, sounds (a sound device: prints
// the clip), text helpers, ads (an ad service: prints; a video is always loaded and watched to the end)
// and the remote settings server (values from params.txt beside the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace engine {
    public static class LG {
        public static bool Debug;
    }
}

namespace engine.pools {
    public class GameObjectPool {
        internal GameObject _prefab;
        internal Stack<GameObject> _free = new Stack<GameObject>();

        /**取回空闲的或实例化预制体, 总是激活*/
        public GameObject Obtain() {
            var o = _free.Count > 0 ? _free.Pop() : Object.Instantiate(_prefab);
            Pools._owners[o] = this;
            o.SetActive(true);
            return o;
        }
    }

    public static class Pools {
        internal static Dictionary<GameObject, GameObjectPool> _owners = new Dictionary<GameObject, GameObjectPool>();

        public static GameObjectPool Create(string name, GameObject prefab, int initCount, int maxCount) {
            return new GameObjectPool { _prefab = prefab };
        }

        public static void Free(GameObject o, bool destroy) {
            o.SetActive(false);
            _owners[o]._free.Push(o);
        }
    }
}

namespace engine.utils {
    public class Sounds {
        public static Sounds inst = new Sounds();

        public void PlayOneShotSound(string group, string clip) {
            Console.WriteLine("sound " + clip);
        }
    }

    public static class G {
        public static int Str2Int(string text, int defaultValue) {
            return int.TryParse(text, out var v) ? v : defaultValue;
        }
    }
}

namespace engine.Ad {
    public static class AdManager {
        public static void ShowDialog(string name, Action onClose = null) {
            Console.WriteLine("ad " + name);
            onClose?.Invoke();
        }

        public static bool IsLoadedRewardedVideo() {
            return true;
        }

        public static void ShowRewardedVideo(Action onRewarded) {
            Console.WriteLine("rewarded video watched");
            onRewarded();
        }
    }
}

namespace engine.utils.bmob.utils {
    public class Param {
        public static Param inst = new Param();
        private Dictionary<string, string> _params = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "params.txt"))
            .Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);

        public string GetParams(string key, string defaultValue) {
            return _params.TryGetValue(key, out var v) ? v : defaultValue;
        }

        /**值是出现的几率*/
        public bool RandAdParams(string key) {
            return UnityEngine.Random.value < float.Parse(GetParams(key, "0"), CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for Unity's scene loading and UnityEngine.Events, beside the engine's (UnityEngine.cs), not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Dictionary<string, Action> scenes = new(); // stand-in only: the host's scene builders
        static Action pending;

        // At the frame's end all not kept by DontDestroyOnLoad goes, the scene is built, then loaded runs.
        public static void LoadScene(string sceneName, Action loaded = null) => pending = scenes[sceneName] + loaded;

        internal static void Finish()
        {
            if (pending == null)
                return;
            Engine.objects.Where(o => o.transform.parent == null && !o.keep && !o.prefab).ToList().ForEach(Object.Destroy);
            Action load = pending;
            pending = null;
            load();
        }
    }
}

// Stand-in for the Unity engine's player loop: the host's part steps frames through it. It runs the scripts
// of the scene's active objects as Unity runs a frame and draws nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        internal static event Action frame;
        public static bool quit;

        // One frame: Start for new scripts, Update, coroutines, tweens, animations, LateUpdate, OnGUI,
        // then the objects destroyed during it go.
        public static void Step(float seconds = 1f / 60)
        {
            Time.deltaTime = seconds * Time.timeScale;
            foreach (Component c in Live().Where(c => !c.started))
            {
                c.started = true;
                c.Call("Start");
            }
            foreach (Component c in Live().Where(c => c.started))
            {
                c.Call("Update");
            }
            foreach (Component c in Live())
            {
                foreach (Coroutine r in c.routines.ToList().Where(r => !r.done && !r.Waiting))
                {
                    r.Next();
                }
                c.routines.RemoveAll(r => r.done);
            }
            frame?.Invoke();
            foreach (Component c in Live())
            {
                c.OnFrame();
            }
            foreach (Component c in Live())
            {
                c.Call("LateUpdate");
            }
            foreach (Component c in Live())
            {
                c.Call("OnGUI");
            }
            // By index, so that what OnDestroy destroys goes in the same frame.
            for (int i = 0; i < doomed.Count; i++)
            {
                Object o = doomed[i];
                o.destroyed = true;
                if (o is GameObject g)
                {
                    foreach (Component c in g.Family().SelectMany(x => x.components).Where(c => c.awoken))
                    {
                        c.Call("OnDestroy");
                    }
                    g.Leave();
                    g.transform.parent = null;
                }
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                }
            }
            doomed.Clear();
        }

        // Steps frames in real time until Application.Quit, until `until` (asked each frame) says so, or
        // until the seconds have passed; says whether it stopped before the time ran out.
        public static bool Run(double seconds, Func<bool> until = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!quit && clock.Elapsed.TotalSeconds < seconds)
            {
                Step();
                if (until != null && until())
                {
                    return true;
                }
                Thread.Sleep(15);
            }
            return quit;
        }

        // Empties the scene and the registered resources, as a new run of the player starts.
        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            Resources.assets.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.timeScale = 1;
            quit = false;
        }

        internal static List<Component> Live()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => c.awoken && (!(c is Behaviour b) || b.enabled)).ToList();
        }

        // Awake for each component that has just become active in the scene.
        internal static void Wake(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.Where(c => !c.awoken).ToList())
            {
                c.awoken = true;
                c.OnWake();
            }
            foreach (Transform t in go.transform.children.ToList())
            {
                Wake(t.gameObject);
            }
        }
    }
}

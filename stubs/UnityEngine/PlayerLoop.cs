// Stand-in for Unity's frame loop: Time, Input, coroutines and Resources, and PlayerLoop, the small
// class that the Unity player's part (example/Player) and the tests drive. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Time moves only by PlayerLoop.FixedDelta for each Frame call, so deltaTime is the same
        /// every frame and time counts simulated seconds; the engine measures both by the real
        /// clock.
        /// </summary>
        public static float deltaTime = 0f;
        public static float time = 0f;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator m_routine;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private float m_waitUntil = -1f;
        private Coroutine m_waitFor;
        internal bool m_isDone = false;

        internal Coroutine(IEnumerator routine)
        {
            m_routine = routine;
            m_stack.Push(routine);
        }

        /// <summary>Runs the routine to its next yield, unless what it waits for is not done.</summary>
        internal void Step()
        {
            if (m_isDone || Time.time < m_waitUntil || (m_waitFor != null && !m_waitFor.m_isDone))
                return;
            m_waitFor = null;

            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool hasNext;
                try
                {
                    hasNext = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    break;
                }
                if (!hasNext)
                {
                    m_stack.Pop();
                    continue;
                }

                object y = top.Current;
                if (y is WaitForSeconds)
                    m_waitUntil = Time.time + ((WaitForSeconds)y).m_seconds;
                else if (y is Coroutine)
                    m_waitFor = (Coroutine)y;
                else if (y is IEnumerator)
                {
                    m_stack.Push((IEnumerator)y);
                    continue;
                }
                return;
            }
            m_isDone = true;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None,
        Escape,
    }

    /// <summary>Input of the current frame, set by PlayerLoop from its caller's taps and keys.</summary>
    public static class Input
    {
        internal static Touch[] s_touches = new Touch[0];
        internal static bool s_mouseDown, s_mouseHeld, s_mouseUp;
        internal static KeyCode s_keyDown = KeyCode.None;

        public static Vector3 mousePosition = new Vector3(-1f, -1f, 0f);

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is ever pressed here, so any other button reads false.
            return button == 0 && s_mouseDown;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_mouseHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_mouseUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == s_keyDown;
        }
    }

    /// <summary>Art is a blank placeholder: every path loads a blank asset of the type asked, the same one each time.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            // The engine's Load(path) asks for an asset of any Object type; this stub asks for a
            // GameObject, so a path loaded this way gives a blank GameObject.
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object asset;
            if (s_loaded.TryGetValue(key, out asset) && asset != null)
                return asset;

            // A path with no asset behind it still gives a new blank asset here; the engine's Load
            // gives null for such a path.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(name);
                prefab.m_isBlank = true;
                prefab.SetActive(true);
                prefab.SetRoot(false);
                asset = prefab;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            s_loaded[key] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // This always gives exactly one asset, for any path; the engine's LoadAll gives every
            // asset of the type under that folder, or an empty array.
            return new T[] { Load<T>(path) };
        }
    }

    /// <summary>
    /// Steps frames at a fixed delta: Start, Update and coroutines of every active MonoBehaviour, and the
    /// input its caller gives (taps on objects, the back key, pause and resume).
    /// </summary>
    public static class PlayerLoop
    {
        public static float FixedDelta = 1f / 30f;

        private static readonly Queue<Action> s_pending = new Queue<Action>();

        public static void Frame()
        {
            Input.s_touches = new Touch[0];
            Input.s_mouseDown = Input.s_mouseUp = false;
            Input.s_keyDown = KeyCode.None;
            Object.s_toDestroy = new List<Object>();
            if (s_pending.Count > 0)
                s_pending.Dequeue()();

            Time.deltaTime = FixedDelta;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> behaviours = _ActiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                // This loop checks no enabled flag, unlike the Update loop below; the engine calls
                // Start only once a behaviour is enabled.
                if (!mb.m_hasStarted && !mb.m_isDestroyed)
                {
                    mb.m_hasStarted = true;
                    mb.CallMessage("Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.m_isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                    mb.CallMessage("Update");
            foreach (MonoBehaviour mb in behaviours)
            {
                foreach (Coroutine co in mb.m_coroutines.ToArray())
                    co.Step();
                mb.m_coroutines.RemoveAll(c => c.m_isDone);
            }
            // OnPostRender goes to every enabled behaviour each frame here; the engine sends it
            // only to scripts on a camera, after that camera renders.
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.m_isDestroyed && mb.enabled)
                    mb.CallMessage("OnPostRender");

            List<Object> toDestroy = Object.s_toDestroy;
            Object.s_toDestroy = null;
            foreach (Object o in toDestroy)
                Object.Destroy(o);

            int level = Application.s_levelToLoad;
            Application.s_levelToLoad = -1;
            if (level >= 0)
            {
                Reset();
                Application.OnLoadLevel(level);
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        public static void Wait(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds / FixedDelta));
        }

        /// <summary>A touch (and mouse) down on the object's screen point, then up, over two frames.</summary>
        public static void Tap(GameObject target)
        {
            Vector2 pos = _ScreenPoint(target);
            s_pending.Enqueue(() => _Touch(pos, TouchPhase.Began));
            Frame();
            s_pending.Enqueue(() => _Touch(pos, TouchPhase.Ended));
            Frame();
        }

        /// <summary>A finger down on the object's screen point, rubbing over it for the frames given, then up.</summary>
        public static void Drag(GameObject target, int frames)
        {
            Vector2 pos = _ScreenPoint(target), at = pos;
            s_pending.Enqueue(() => _Touch(pos, TouchPhase.Began));
            Frame();
            for (int i = 0; i < frames; i++)
            {
                Vector2 from = at;
                at = pos + new Vector2(i % 2 == 0 ? 6f : -6f, 0f);
                Vector2 to = at;
                s_pending.Enqueue(() => _Touch(to, TouchPhase.Moved, to - from));
                Frame();
            }
            s_pending.Enqueue(() => _Touch(at, TouchPhase.Ended));
            Frame();
        }

        /// <summary>A finger down on the object's screen point, moving in equal steps to the other's over the frames given, then up there.</summary>
        public static void Drag(GameObject target, int frames, GameObject to)
        {
            Vector2 pos = _ScreenPoint(target), end = _ScreenPoint(to), step = (end - pos) * (1f / frames);
            s_pending.Enqueue(() => _Touch(pos, TouchPhase.Began));
            Frame();
            for (int i = 1; i <= frames; i++)
            {
                Vector2 at = pos + step * i;
                s_pending.Enqueue(() => _Touch(at, TouchPhase.Moved, step));
                Frame();
            }
            s_pending.Enqueue(() => _Touch(end, TouchPhase.Ended));
            Frame();
        }

        private static Vector2 _ScreenPoint(GameObject target)
        {
            Camera cam = Camera.main;
            Vector3 p = cam == null ? target.transform.position : cam.WorldToScreenPoint(target.transform.position);
            return new Vector2(p.x, p.y);
        }

        private static void _Touch(Vector2 pos, TouchPhase phase, Vector2 delta = default(Vector2))
        {
            Touch t = new Touch();
            t.position = pos;
            t.deltaPosition = delta;
            t.phase = phase;
            t.tapCount = 1;
            t.deltaTime = FixedDelta;
            Input.s_touches = new Touch[] { t };
            Input.mousePosition = new Vector3(pos.x, pos.y, 0f);
            Input.s_mouseDown = phase == TouchPhase.Began;
            Input.s_mouseHeld = phase == TouchPhase.Began || phase == TouchPhase.Moved;
            Input.s_mouseUp = phase == TouchPhase.Ended;
        }

        /// <summary>The device back key, for one frame.</summary>
        public static void Back()
        {
            s_pending.Enqueue(() => Input.s_keyDown = KeyCode.Escape);
            Frame();
        }

        public static void Pause()
        {
            _Broadcast("OnApplicationPause", true);
            _Broadcast("OnApplicationFocus", false);
        }

        public static void Resume()
        {
            _Broadcast("OnApplicationFocus", true);
            _Broadcast("OnApplicationPause", false);
        }

        public static void Quit()
        {
            _Broadcast("OnApplicationQuit");
        }

        private static void _Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in _ActiveBehaviours())
                mb.CallMessage(message, args);
        }

        private static List<MonoBehaviour> _ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in GameObject.Roots.ToArray())
                list.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            return list;
        }

        /// <summary>Every active object whose path ends with the given path.</summary>
        public static List<GameObject> FindAll(string pathEnd)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in GameObject.Roots.ToArray())
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                {
                    string path = PathOf(t);
                    if (path == pathEnd || path.EndsWith("/" + pathEnd))
                        found.Add(t.gameObject);
                }
            return found;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>Ends the world: destroys every object, for a new start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject root in GameObject.Roots.ToArray())
                Object.Destroy(root);
            s_pending.Clear();
        }
    }
}

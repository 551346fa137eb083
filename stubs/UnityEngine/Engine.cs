// Stand-in for the Unity engine: the frame loop that the host drives, time and input.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<Component> components = new List<Component>();
        static readonly List<GameObject> toDestroy = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool running;

        internal static void Register(Component comp)
        {
            components.Add(comp);
        }

        //------------------------------------------------------------------------------

        // Forgets the scene and the engine's state, for a new scene in the same process.
        public static void Reset()
        {
            components.Clear();
            toDestroy.Clear();
            running = false;
            Time.Reset();
            Input.Reset();
            AudioListener.volume = 1;
            Camera.main = null;
            Screen.Reset();
            Application.Reset();
        }

        //------------------------------------------------------------------------------

        // Starts the loop on the scene the host built: Awake for every active component.
        public static void Begin()
        {
            running = true;
            foreach (Component comp in components.ToArray())
            {
                if (comp.gameObject.activeInHierarchy)
                {
                    Awake(comp);
                }
            }
        }

        //------------------------------------------------------------------------------

        // Awake for the components of an active tree that have not had it yet.
        internal static void Wake(GameObject go)
        {
            if (running && go.activeInHierarchy)
            {
                foreach (Component comp in go.components.ToArray())
                {
                    Awake(comp);
                }
                foreach (Transform child in go.transform)
                {
                    Wake(child.gameObject);
                }
            }
        }

        static void Awake(Component comp)
        {
            if (!comp.awoken)
            {
                comp.awoken = true;
                Send(comp, "Awake");
            }
        }

        //------------------------------------------------------------------------------

        // One frame of deltaTime real seconds for the components present at its start: Start where
        // due, Update, coroutines, then the destroys.
        public static void Frame(float deltaTime)
        {
            // Runs only Awake, Start, Update, coroutines and OnDestroy. Unity also sends OnEnable,
            // OnDisable, LateUpdate and FixedUpdate, and it caps a long frame at its maximum delta
            // time. Here the frame length is used as given.
            Time.Advance(deltaTime);
            Component[] present = components.ToArray();
            foreach (Component comp in present)
            {
                if (IsLive(comp) && !comp.started)
                {
                    comp.started = true;
                    Send(comp, "Start");
                }
            }
            foreach (Component comp in present)
            {
                if (IsLive(comp) && comp.started)
                {
                    Send(comp, "Update");
                }
            }
            foreach (Component comp in present)
            {
                if (IsLive(comp) && comp is MonoBehaviour behaviour)
                {
                    behaviour.RunCoroutines();
                }
            }
            foreach (GameObject go in toDestroy.ToArray())
            {
                Kill(go);
                go.transform.Attach(null);
            }
            toDestroy.Clear();
            components.RemoveAll(comp => comp.destroyed);
            Input.EndFrame();
        }

        // Enabled components of active objects.
        static bool IsLive(Component comp)
        {
            return comp.awoken && !comp.destroyed && comp.gameObject.activeInHierarchy
                && !(comp is Behaviour behaviour && !behaviour.enabled);
        }

        //------------------------------------------------------------------------------

        internal static void Destroy(GameObject go)
        {
            toDestroy.Add(go);
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                Kill(child.gameObject);
            }
            foreach (Component comp in go.components)
            {
                if (comp.awoken && !comp.destroyed)
                {
                    Send(comp, "OnDestroy");
                }
                comp.destroyed = true;
            }
            go.destroyed = true;
        }

        //------------------------------------------------------------------------------

        // Calls a script's message method (Awake, Start, Update, OnDestroy) when it has one.
        static void Send(Component comp, string message)
        {
            (Type, string) key = (comp.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                messages[key] = method;
            }
            method?.Invoke(comp, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    //------------------------------------------------------------------------------

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Always equal to time here, since Reset clears both. In Unity it restarts with each
        /// loaded scene while time runs on.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// The sum of the frame lengths the host passed, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        // Game time is real time scaled by timeScale, so 0 freezes it.
        internal static void Advance(float realDelta)
        {
            realtimeSinceStartup += realDelta;
            deltaTime = realDelta * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
        }
    }

    //------------------------------------------------------------------------------

    public enum KeyCode
    {
        A, D, S, W, Space, Escape, Pause, F1, F2, F3,
        UpArrow, DownArrow, RightArrow, LeftArrow, Joystick1Button0, Joystick1Button2
    }

    //------------------------------------------------------------------------------

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // For the host: a pressed key is down on the next frame and held until released.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                down.Add(key);
            }
        }

        //------------------------------------------------------------------------------

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        // Only the vertical axis is set up: -1 held down, +1 held up, else 0.
        public static float GetAxis(string axisName)
        {
            // The axis jumps straight to -1, 0 or +1. Unity's GetAxis eases keyboard input toward
            // these values with the axis's gravity and sensitivity.
            if (axisName != "Vertical")
            {
                throw new ArgumentException("Input Axis " + axisName + " is not setup");
            }
            if (held.Contains(KeyCode.DownArrow) || held.Contains(KeyCode.S))
            {
                return -1;
            }
            return held.Contains(KeyCode.UpArrow) || held.Contains(KeyCode.W) ? 1 : 0;
        }

        //------------------------------------------------------------------------------

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
        }
    }
}

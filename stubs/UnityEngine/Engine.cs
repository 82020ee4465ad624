// Stand-in for the Unity engine: the player loop that Unity runs, for the host and the tests.
// Loads the scene that was built, runs the lifecycle (Awake, OnEnable, Start, Update, OnDisable, found by name as Unity finds them),
// the coroutines and one frame at a time, and resets everything. Also Time, Input, KeyCode, Debug and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int step;

        public static bool loaded;
        public static bool quit;
        public static List<string> log = new List<string>();
        public static List<string> errors = new List<string>();

        // Awake and OnEnable for every object that is active, in creation order.
        public static void Load()
        {
            loaded = true;

            foreach (GameObject gameObject in objects.ToArray())
            {
                if (gameObject.transform.parent == null && gameObject.activeSelf)
                    Propagate(gameObject, true, true);
            }
        }

        public static void Frame(float deltaTime)
        {
            step += 2;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();

            MonoBehaviour[] current = behaviours.ToArray();

            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }

            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.live && behaviour.started)
                    Call(behaviour, "Update");
            }

            RunCoroutines(false);
            step++;
            RunCoroutines(true);
            coroutines.RemoveAll(x => x.done);
        }

        // The key counts as down in the next frame.
        public static void PressKey(KeyCode key)
        {
            keysPressed.Add(key);
        }

        // Unloads the scene (OnDisable on what is live), forgets every object and starts time again.
        public static void Reset()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                Disable(behaviour);

            foreach (GameObject gameObject in objects.ToArray())
                Forget(gameObject);

            coroutines.Clear();
            keysPressed.Clear();
            keysDown.Clear();
            log.Clear();
            errors.Clear();
            loaded = false;
            quit = false;
            Time.time = 0;
            Time.deltaTime = 0;
        }

        internal static void Forget(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
                Forget(child.gameObject);

            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
                behaviours.Remove(component as MonoBehaviour);
            }

            gameObject.destroyed = true;
            objects.Remove(gameObject);
        }

        internal static void Propagate(GameObject gameObject, bool active, bool root)
        {
            if (!root && !gameObject.activeSelf)
                return;

            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (active)
                        Enable(behaviour);
                    else
                        Disable(behaviour);
                }
            }

            foreach (Transform child in gameObject.transform)
                Propagate(child.gameObject, active, false);
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }

            if (!behaviour.live && behaviour.isActiveAndEnabled && !behaviour.destroyed)
            {
                behaviour.live = true;
                Call(behaviour, "OnEnable");
            }
        }

        // OnDisable, and the behaviour's coroutines stop.
        internal static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.live)
                return;

            behaviour.live = false;
            Call(behaviour, "OnDisable");

            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner == behaviour)
                    coroutine.done = true;
            }
        }

        static void Call(MonoBehaviour behaviour, string methodName)
        {
            Type type = behaviour.GetType();
            (Type, string) key = (type, methodName);

            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }

            if (method == null)
                return;

            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException);
            }
        }

        static void Error(Exception e)
        {
            errors.Add(e.ToString());
            Console.Error.WriteLine(e);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.step < step && IsOver(coroutine, endOfFrame))
                    Resume(coroutine);
            }
        }

        static bool IsOver(Coroutine coroutine, bool endOfFrame)
        {
            object wait = coroutine.wait;

            if (wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= coroutine.resumeTime;
            if (wait is CustomYieldInstruction instruction)
                return !instruction.keepWaiting;
            if (wait is Coroutine nested)
                return nested.done;
            return true;
        }

        internal static void Resume(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                IEnumerator routine = coroutine.stack.Peek();
                bool more;

                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Error(e);
                    coroutine.done = true;
                    return;
                }

                if (!more)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }

                if (routine.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }

                coroutine.wait = routine.Current;
                coroutine.step = step;

                if (coroutine.wait is WaitForSeconds seconds)
                    coroutine.resumeTime = Time.time + seconds.seconds;
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeTime;
        internal int step;
        internal bool done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitWhile : CustomYieldInstruction
    {
        Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Plain writable fields in this stub, unlike Unity, where Time.deltaTime and Time.time are
        /// read-only properties.
        /// </summary>
        public static float deltaTime;
        public static float time;
    }

    public enum KeyCode
    {
        None,
        /// <summary>
        /// Only two keys exist in this stub, and Escape has the value 1, unlike Unity, where Escape
        /// is 27.
        /// </summary>
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // A null message throws here because ToString is called on it, unlike Unity, whose
            // Debug.Log prints "Null".
            Engine.log.Add(message.ToString());
            Console.WriteLine(message);
        }
    }
}

// Stand-in for Unity's player loop: not Unity. A host calls EngineLoop.Step(seconds) to run one
// frame: Starts, Updates, due Invokes, coroutines, then the frame's Destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class PendingInvoke
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Empties the world and resets time, as a fresh start of the player would.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            nextFrame.Clear();
            Time.Reset();
            EventSystems.EventSystem.current = null;
            LeanTween.Reset();
            EasyMobile.GameServices.Reset();
        }

        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            foreach (Action action in nextFrame.ToArray())
            {
                nextFrame.Remove(action);
                action();
            }
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.running && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.running && behaviour.started)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (PendingInvoke invoke in invokes.ToArray())
            {
                if (invoke.Due <= Time.time && invokes.Remove(invoke) && invoke.Target)
                {
                    Call(invoke.Target, invoke.Method);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // A coroutine started by an Update in this frame that yielded null is resumed in
                // this same pass, while Unity resumes it after the Updates of the next frame.
                if (coroutines.Contains(coroutine) && coroutine.Ready())
                {
                    coroutine.MoveNext();
                }
            }
            foreach (Object obj in pendingDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            pendingDestroy.Clear();
        }

        private static void DestroyNow(Object obj)
        {
            // A component in pendingDestroy is dropped with no effect, while Unity's Destroy
            // removes that component from its object.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParentLocal(null);
                gameObject.SetActive(false);
                MarkDestroyed(gameObject);
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
                if (component is Behaviour behaviour)
                {
                    behaviours.Remove(behaviour);
                }
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        /// <summary>
        /// Calls a parameterless method of any access by name, if the type has one.
        /// </summary>
        internal static void Call(object target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // The script's own exception escapes Step and ends the frame there, whereas Unity
                // logs it and goes on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = owner, Routine = routine };
            coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            coroutines.RemoveAll(c => c.Owner == owner);
        }

        /// <summary>
        /// All live objects of the world, for a host to look through.
        /// </summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return objects.ToArray();
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }

    /// <summary>
    /// A running coroutine: null waits a frame, WaitForSeconds scaled time, an AsyncOperation until
    /// it is done.
    /// </summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        private float resumeAt;
        private AsyncOperation waitingFor;

        internal bool Ready()
        {
            return Time.time >= resumeAt && (waitingFor == null || waitingFor.isDone);
        }

        internal void MoveNext()
        {
            if (!Routine.MoveNext())
            {
                EngineLoop.coroutines.Remove(this);
                return;
            }
            waitingFor = Routine.Current as AsyncOperation;
            // A yielded Coroutine is not waited for: like null, it resumes on the next frame,
            // while Unity waits until that coroutine ends.
            resumeAt = Routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            // There is no maximumDeltaTime cap as in Unity, so one long step gives a deltaTime
            // just as long.
            deltaTime = seconds * timeScale;
            unscaledTime += seconds;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
        }
    }

    /// <summary>
    /// Pointer state, set by the host.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButtonHeld;

        public static bool GetMouseButton(int button)
        {
            // Only the left button can read as held, while Unity also reports the right and middle
            // buttons.
            return button == 0 && mouseButtonHeld;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}

// Stand-in for the LeanTween library: not the library. Tweens run each frame from a hidden behaviour,
// in scaled time unless told to ignore it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInQuart,
    easeOutQuart,
    easeInOutSine
}

public class LTDescr
{
    internal GameObject target;
    internal Action<float> apply;
    internal float from;
    internal float to;
    internal float duration;
    internal float passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal bool ignoreTimeScale;
    internal bool pingPong;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType type)
    {
        ease = type;
        return this;
    }

    public LTDescr setEaseInOutSine()
    {
        return setEase(LeanTweenType.easeInOutSine);
    }

    public LTDescr setIgnoreTimeScale(bool ignore)
    {
        ignoreTimeScale = ignore;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    /// <summary>
    /// Moves the tween on; true once it has finished.
    /// </summary>
    internal bool Advance()
    {
        passed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = duration <= 0 ? 1 : Math.Min(passed / duration, 1);
        float eased = ease switch
        {
            LeanTweenType.easeInQuart => t * t * t * t,
            LeanTweenType.easeOutQuart => 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t),
            LeanTweenType.easeInOutSine => (float)(1 - Math.Cos(Math.PI * t)) / 2,
            _ => t
        };
        apply(from + (to - from) * eased);
        if (t < 1)
        {
            return false;
        }
        if (pingPong)
        {
            (from, to) = (to, from);
            passed = 0;
            return false;
        }
        return true;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static GameObject runner;

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            foreach (LTDescr tween in tweens.ToArray())
            {
                if (tweens.Contains(tween) && tween.Advance())
                {
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    internal static void Reset()
    {
        tweens.Clear();
        runner = null;
    }

    private static LTDescr Add(GameObject target, Action<float> apply, float from, float to, float time)
    {
        if (!runner)
        {
            runner = new GameObject("LeanTween");
            runner.AddComponent<Runner>();
        }
        var tween = new LTDescr { target = target, apply = apply, from = from, to = to, duration = time };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, callOnUpdate, from, to, time);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, y => t.position = new Vector3(t.position.x, y, t.position.z), t.position.y, to, time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), t.localPosition.y, to, time);
    }

    /// <summary>
    /// Drops the object's tweens without completing them.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(t => t.target == gameObject);
    }
}

// Stands in for the LeanTween tweening plug-in: the tweens, eases and chained descriptor the game
// calls, driven each frame by scaled Time.deltaTime from one hidden DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The eases the game names; a tween with no ease set runs linearly.
/// </summary>
public enum LeanTweenType
{
    easeOutSine,
    easeInCubic,
    easeOutQuad
}

/// <summary>
/// One running tween. Its setters return it, so they chain.
/// </summary>
public class LTDescr
{
    internal GameObject owner;
    internal float time;
    internal float elapsed;
    internal bool done;
    internal LeanTweenType? ease;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    /// <summary>
    /// True once the object it animates has been destroyed.
    /// </summary>
    internal bool isOrphan
    {
        get { return !ReferenceEquals(owner, null) && owner == null; }
    }
}

/// <summary>
/// Starts and cancels tweens.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    /// <summary>
    /// Number of live tweens; the start runs frames until it is 0.
    /// </summary>
    public static int tweensRunning
    {
        get { return _tweens.FindAll(t => !t.isOrphan).Count; }
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localScale;
        return Add(gameObject, time, k => transform.localScale = Lerp(from, to, k));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.position;
        return Add(gameObject, time, k => transform.position = Lerp(from, to, k));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time)
    {
        return Add(gameObject, time, k => callback(from + (to - from) * k));
    }

    /// <summary>
    /// Fades the alpha of the Image on the RectTransform's object.
    /// </summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        Image image = rectTransform.GetComponent<Image>();
        float from = image.color.a;
        return Add(rectTransform.gameObject, time, k =>
        {
            Color color = image.color;
            color.a = from + (to - from) * k;
            image.color = color;
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null).setOnComplete(callback);
    }

    /// <summary>
    /// Drops the GameObject's tweens without calling their completions.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr tween in _tweens.FindAll(t => ReferenceEquals(t.owner, gameObject)))
        {
            Drop(tween);
        }
    }

    private static LTDescr Add(GameObject owner, float time, Action<float> apply)
    {
        if (_runner == null)
        {
            GameObject host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            _runner = host.AddComponent<LeanTweenRunner>();
        }
        LTDescr tween = new LTDescr { owner = owner, time = time, apply = apply };
        _tweens.Add(tween);
        return tween;
    }

    private static void Drop(LTDescr tween)
    {
        tween.done = true;
        _tweens.Remove(tween);
    }

    private static Vector3 Lerp(Vector3 from, Vector3 to, float k)
    {
        return new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k);
    }

    private static float Ease(LeanTweenType? ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            default: return t;
        }
    }

    /// <summary>
    /// Advances every tween by one frame; completions run after the final value is set.
    /// </summary>
    internal static void Step(float deltaTime)
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (tween.done)
            {
                continue;
            }
            if (tween.isOrphan)
            {
                Drop(tween);
                continue;
            }
            tween.elapsed += deltaTime;
            float k = tween.time > 0f ? Math.Min(tween.elapsed / tween.time, 1f) : 1f;
            if (tween.apply != null)
            {
                tween.apply(Ease(tween.ease, k));
            }
            if (k >= 1f)
            {
                Drop(tween);
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
        }
    }

    /// <summary>
    /// The engine's Reset destroys the runner; its tweens go with it.
    /// </summary>
    internal static void Clear()
    {
        foreach (LTDescr tween in _tweens)
        {
            tween.done = true;
        }
        _tweens.Clear();
    }
}

/// <summary>
/// Hidden object that steps the tweens each frame.
/// </summary>
internal class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Step(Time.deltaTime);
    }

    void OnDestroy()
    {
        LeanTween.Clear();
    }
}

// Stand-in for the LeanTween tweening library (not available here): the tweens the game starts, run linearly over the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.Updated += Update;
        Engine.Resetting += cancelAll;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) =>
        Add(new LTDescr(gameObject, delayTime, null).setOnComplete(callback));

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(new LTDescr(gameObject, time, () =>
    {
        var from = gameObject.transform.position;
        return t => gameObject.transform.position = Vector3.LerpUnclamped(from, to, t);
    }));

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Add(new LTDescr(gameObject, time, () =>
    {
        var from = gameObject.transform.localPosition.y;
        return t =>
        {
            var position = gameObject.transform.localPosition;
            position.y = from + (to - from) * t;
            gameObject.transform.localPosition = position;
        };
    }));

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(new LTDescr(gameObject, time, () =>
    {
        var from = gameObject.transform.localScale;
        return t => gameObject.transform.localScale = Vector3.LerpUnclamped(from, to, t);
    }));

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) => Add(new LTDescr(gameObject, time, () =>
    {
        var from = gameObject.transform.rotation;
        var target = Quaternion.Euler(to);
        return t => gameObject.transform.rotation = Quaternion.Slerp(from, target, t);
    }));

    /// <summary>Turns the object by degrees around its own axis.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time) => Add(new LTDescr(gameObject, time, () =>
    {
        var done = 0f;
        return t =>
        {
            gameObject.transform.Rotate(axis, add * t - done);
            done = add * t;
        };
    }));

    /// <summary>Fades the object's CanvasGroup if it has one, else the alpha of its Image or Text.</summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time) => Add(new LTDescr(rectTransform.gameObject, time, () =>
    {
        var group = rectTransform.GetComponent<CanvasGroup>();
        if (group != null)
        {
            var fromAlpha = group.alpha;
            return t => group.alpha = fromAlpha + (to - fromAlpha) * t;
        }

        var graphic = rectTransform.GetComponent<Graphic>();
        if (graphic == null) return null;
        var from = graphic.color.a;
        return t =>
        {
            var color = graphic.color;
            color.a = from + (to - from) * t;
            graphic.color = color;
        };
    }));

    public static LTDescr color(RectTransform rectTransform, Color to, float time) => Add(new LTDescr(rectTransform.gameObject, time, () =>
    {
        var graphic = rectTransform.GetComponent<Graphic>();
        if (graphic == null) return null;
        var from = graphic.color;
        return t => graphic.color = Color.Lerp(from, to, t);
    }));

    /// <summary>Stops the object's tweens without calling their completion.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var tween in Tweens)
            if (ReferenceEquals(tween.Target, gameObject)) tween.Cancelled = true;
        Tweens.RemoveAll(tween => tween.Cancelled);
    }

    public static void cancel(RectTransform rectTransform) => cancel(rectTransform.gameObject);

    public static void cancelAll()
    {
        foreach (var tween in Tweens) tween.Cancelled = true;
        Tweens.Clear();
    }

    private static LTDescr Add(LTDescr tween)
    {
        Tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// One frame for every tween, in start order; tweens started during it wait for the next frame.
    /// A tween whose object was destroyed is dropped.
    /// </summary>
    private static void Update()
    {
        foreach (var tween in Tweens.ToArray())
        {
            if (tween.Cancelled) continue;
            if (tween.Target is object && tween.Target == null)
            {
                tween.Cancelled = true;
                continue;
            }

            // An exception is logged and stops only this tween, as one failing script does in Unity.
            try
            {
                if (!tween.Step(Time.deltaTime)) continue;
                tween.Cancelled = true;
                tween.Complete();
            }
            catch (Exception e)
            {
                tween.Cancelled = true;
                Debug.LogException(e);
            }
        }

        Tweens.RemoveAll(tween => tween.Cancelled);
    }
}

/// <summary>One running tween: start values are read on its first frame, as the library does.</summary>
public class LTDescr
{
    internal readonly GameObject Target;
    internal bool Cancelled;
    private readonly float _time;
    private readonly Func<Action<float>> _start;
    private Action<float> _apply;
    private bool _started;
    private float _passed;
    private Action _onComplete;
    private Action<object> _onCompleteObject;

    internal LTDescr(GameObject target, float time, Func<Action<float>> start)
    {
        Target = target;
        _time = time;
        _start = start;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        _onCompleteObject = onComplete;
        return this;
    }

    /// <summary>Advances by deltaTime; true when the tween has reached its end.</summary>
    internal bool Step(float deltaTime)
    {
        if (!_started)
        {
            _started = true;
            _apply = _start?.Invoke();
        }

        _passed += deltaTime;
        var t = _time <= 0 || _passed >= _time - 1e-5f ? 1f : _passed / _time;
        _apply?.Invoke(t);
        return t >= 1f;
    }

    internal void Complete()
    {
        _onComplete?.Invoke();
        _onCompleteObject?.Invoke(null);
    }
}

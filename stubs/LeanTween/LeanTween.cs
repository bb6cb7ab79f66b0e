// A stand-in for the LeanTween tweening library: linear moves and scales over game time, run
// frame by frame by a hidden runner object, then the completion action.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static LeanTweenRunner runner;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.Move, to, time));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.MoveLocal, to, time));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.MoveLocalX, new Vector3(to, 0f, 0f), time));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.Scale, to, time));
    }

    // The runner is made on first use and kept across scene loads; Engine.Reset removes it.
    static LTDescr Add(LTDescr tween)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        // LeanTween keeps a fixed pool of tween slots (400 by default) and logs an error when they
        // run out, but this list grows without limit.
        runner.tweens.Add(tween);
        return tween;
    }
}

public class LTDescr
{
    internal enum Kind
    {
        Move,
        MoveLocal,
        MoveLocalX,
        Scale
    }

    readonly GameObject target;
    readonly Kind kind;
    readonly Vector3 to;
    readonly float time;
    Vector3 from;
    float elapsed;
    bool started;
    Action onComplete;

    internal LTDescr(GameObject target, Kind kind, Vector3 to, float time)
    {
        this.target = target;
        this.kind = kind;
        this.to = to;
        this.time = time;
    }

    // Tweens play once in this stand-in.
    public LTDescr setLoopOnce()
    {
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    internal bool targetGone { get { return target == null; } }

    // Advances by one frame; true when the tween has reached its end.
    internal bool Step(float deltaTime)
    {
        if (!started)
        {
            started = true;
            from = Read();
        }
        elapsed += deltaTime;
        float t = time <= 0f || elapsed >= time ? 1f : elapsed / time;
        Write(from + (to - from) * t);
        return t >= 1f;
    }

    internal void Complete()
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }

    Vector3 Read()
    {
        Transform transform = target.transform;
        switch (kind)
        {
            case Kind.Move:
                return transform.position;
            case Kind.Scale:
                return transform.localScale;
            case Kind.MoveLocalX:
                return new Vector3(transform.localPosition.x, 0f, 0f);
            default:
                return transform.localPosition;
        }
    }

    void Write(Vector3 value)
    {
        Transform transform = target.transform;
        switch (kind)
        {
            case Kind.Move:
                transform.position = value;
                break;
            case Kind.Scale:
                transform.localScale = value;
                break;
            case Kind.MoveLocalX:
                Vector3 local = transform.localPosition;
                local.x = value.x;
                transform.localPosition = local;
                break;
            default:
                transform.localPosition = value;
                break;
        }
    }
}

// Steps every tween once per frame; a tween whose object was destroyed is dropped.
class LeanTweenRunner : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.targetGone)
            {
                tweens.Remove(tween);
            }
            else if (tween.Step(Time.deltaTime))
            {
                tweens.Remove(tween);
                tween.Complete();
            }
        }
    }
}

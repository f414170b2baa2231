// Stand-in for the iTween tween library: only the calls, keys and ease types that src/ uses.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens on simulated time. Each call queues a tween; the engine calls <see cref="Step"/> once
/// a frame. A tween first advances on the step after the frame it was made in (as a newly added
/// component first updates the next frame), waits its delay, then captures its start values.
/// Tweens on an object that is not active in the hierarchy are paused; tweens on a destroyed
/// object are dropped.
/// </summary>
public class iTween
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutExpo,
        easeInBack,
        easeOutBack,
        easeOutBounce,
        easeOutElastic
    }

    private enum Kind
    {
        Move,
        Rotate,
        Scale,
        Value,
        Audio,
        Punch
    }

    private enum Loop
    {
        None,
        Loop,
        PingPong
    }

    private sealed class Tween
    {
        public Kind kind;
        public GameObject go;
        public Hashtable args;
        public string name;
        public float delay;
        public float delayLeft;
        public bool begun;
        public bool removed;
        public int born;
        public float duration;
        public float elapsed;
        public EaseType ease;
        public Loop loop;
        public bool reverse;
        public bool local;
        public Vector3 start;
        public Vector3 end;
        public float startF;
        public float endF;
        public float current;
        public Vector3 punchOffset;
        public AudioSource source;
        public object onupdate;
        public GameObject onupdateTarget;
        public string oncomplete;
        public GameObject oncompleteTarget;
    }

    private const float DefaultTime = 1f;
    private const EaseType DefaultEase = EaseType.easeOutExpo;

    private static readonly List<Tween> tweens = new List<Tween>();
    private static int stepCount;

    /// <summary>
    /// True while a non-looping tween on a live, active object is pending: work that will end.
    /// </summary>
    public static bool HasFinite()
    {
        foreach (Tween t in tweens)
        {
            if (t.loop == Loop.None && t.go && t.go.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Drops every tween (a fresh world).</summary>
    public static void Clear()
    {
        foreach (Tween t in tweens)
        {
            t.removed = true;
        }
        tweens.Clear();
        stepCount = 0;
    }

    /// <summary>Key/value pairs into a Hashtable.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash: an odd number of arguments; keys and values must pair up.");
            // Returns an empty table, where iTween returns null.
            return table;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Add(Kind.Move, target, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Add(Kind.Rotate, target, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Add(Kind.Scale, target, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Add(Kind.Value, target, args);
    }

    public static void AudioTo(GameObject target, Hashtable args)
    {
        Add(Kind.Audio, target, args);
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        Add(Kind.Punch, target, args);
    }

    /// <summary>Stops every tween on this object (not on its children).</summary>
    public static void Stop(GameObject target)
    {
        foreach (Tween t in tweens.ToArray())
        {
            if ((object)t.go == (object)target)
            {
                Remove(t);
            }
        }
    }

    /// <summary>Stops every tween given this "name", on any object.</summary>
    public static void StopByName(string name)
    {
        foreach (Tween t in tweens.ToArray())
        {
            if (t.name != null && t.name == name)
            {
                Remove(t);
            }
        }
    }

    /// <summary>
    /// Advances every tween by dt seconds of simulated time. Called by the engine once a frame,
    /// after coroutines and Invoke timers. Callbacks may start or stop tweens.
    /// </summary>
    public static void Step(float dt)
    {
        Tween[] snapshot = tweens.ToArray();
        foreach (Tween t in snapshot)
        {
            if (t.removed || t.born >= stepCount)
            {
                continue;
            }
            if (!t.go)
            {
                Remove(t);
                continue;
            }
            if (!t.go.activeInHierarchy)
            {
                continue;
            }
            try
            {
                Advance(t, dt);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        stepCount++;
    }

    private static void Add(Kind kind, GameObject target, Hashtable args)
    {
        if (!target)
        {
            throw new NullReferenceException("iTween: the target GameObject is null or destroyed.");
        }
        if (args == null)
        {
            throw new NullReferenceException("iTween: the argument Hashtable is null.");
        }
        foreach (DictionaryEntry entry in args)
        {
            // iTween's argument cleanup reads the type of every value, so a null value throws.
            if (entry.Value == null)
            {
                throw new NullReferenceException("iTween: the value of \"" + entry.Key + "\" is null.");
            }
        }

        // Keys are looked up exactly as written, while iTween lowercases every key first, so a key
        // such as "easeType" that iTween accepts is ignored here.
        Tween t = new Tween();
        t.kind = kind;
        t.go = target;
        t.args = args;
        t.born = stepCount;
        t.name = args.ContainsKey("name") ? args["name"].ToString() : null;
        t.delay = args.ContainsKey("delay") ? ToFloat(args["delay"], "delay") : 0f;
        t.delayLeft = t.delay;
        t.ease = ReadEase(args);
        t.loop = ReadLoop(args);
        t.local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        t.onupdate = args.ContainsKey("onupdate") ? args["onupdate"] : null;
        t.onupdateTarget = args.ContainsKey("onupdatetarget") ? (GameObject)args["onupdatetarget"] : target;
        t.oncomplete = args.ContainsKey("oncomplete") ? args["oncomplete"].ToString() : null;
        t.oncompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;

        // Value tweens take only numbers here, while iTween's ValueTo also tweens Vector2,
        // Vector3, Color and Rect values, which make ToFloat throw in this stub.
        if (kind == Kind.Value)
        {
            // Numbers of any type are cleaned to float, so onupdate receives a float.
            t.startF = ToFloat(args["from"], "from");
            t.endF = ToFloat(args["to"], "to");
        }
        else if (kind == Kind.Audio)
        {
            // iTween falls back to an AudioSource on the target when this key is missing and can
            // tween pitch as well, but this stub needs the key and tweens only volume.
            if (!args.ContainsKey("audiosource"))
            {
                throw new ArgumentException("iTween.AudioTo: no \"audiosource\" given.");
            }
            t.source = (AudioSource)args["audiosource"];
        }
        tweens.Add(t);
    }

    private static void Advance(Tween t, float dt)
    {
        if (!t.begun)
        {
            t.delayLeft -= dt;
            if (t.delayLeft > 0f)
            {
                return;
            }
            dt = -t.delayLeft;
            t.delayLeft = 0f;
            Begin(t);
        }
        else if (t.delayLeft > 0f)
        {
            // The delay before a repeat of a looping tween.
            t.delayLeft -= dt;
            if (t.delayLeft > 0f)
            {
                return;
            }
            dt = -t.delayLeft;
            t.delayLeft = 0f;
        }

        if (t.kind == Kind.Audio && !t.source)
        {
            Remove(t);
            return;
        }

        t.elapsed += dt;
        if (t.elapsed < t.duration)
        {
            Apply(t, t.elapsed / t.duration);
            FireUpdate(t);
            return;
        }

        // The end of a leg: the exact end value, onupdate with it, then oncomplete or a repeat.
        Apply(t, 1f);
        FireUpdate(t);
        if (t.removed)
        {
            return;
        }
        if (t.loop == Loop.None)
        {
            Remove(t);
            FireComplete(t);
            return;
        }
        if (t.loop == Loop.PingPong)
        {
            t.reverse = !t.reverse;
        }
        t.elapsed = 0f;
        t.delayLeft = t.delay;
    }

    /// <summary>Captures the start values when the delay is over.</summary>
    private static void Begin(Tween t)
    {
        t.begun = true;
        Hashtable args = t.args;
        Transform tr = t.go.transform;
        float distance = 0f;

        switch (t.kind)
        {
            case Kind.Move:
            {
                t.start = t.local ? tr.localPosition : tr.position;
                Vector3 end = t.start;
                if (args.ContainsKey("position"))
                {
                    object p = args["position"];
                    Transform pt = p as Transform;
                    if (pt != null)
                    {
                        end = t.local ? pt.localPosition : pt.position;
                    }
                    else
                    {
                        end = (Vector3)p;
                    }
                }
                t.end = Axes(args, end);
                distance = Vector3.Distance(t.start, t.end);
                break;
            }
            case Kind.Rotate:
            {
                t.start = t.local ? tr.localEulerAngles : tr.eulerAngles;
                // Only the x, y and z keys set the target here; the "rotation" key that iTween's
                // RotateTo takes, as a Vector3 or a Transform, is ignored.
                Vector3 target = Axes(args, t.start);
                // Each angle turns the short way round.
                t.end = new Vector3(t.start.x + Wrap(target.x - t.start.x),
                                    t.start.y + Wrap(target.y - t.start.y),
                                    t.start.z + Wrap(target.z - t.start.z));
                distance = Vector3.Distance(t.start, t.end);
                break;
            }
            case Kind.Scale:
            {
                t.start = tr.localScale;
                // A Transform given as "scale" fails this cast, though iTween's ScaleTo takes its
                // scale.
                Vector3 end = args.ContainsKey("scale") ? (Vector3)args["scale"] : t.start;
                t.end = Axes(args, end);
                distance = Vector3.Distance(t.start, t.end);
                break;
            }
            case Kind.Value:
            {
                distance = Math.Abs(t.endF - t.startF);
                break;
            }
            case Kind.Audio:
            {
                if (t.source)
                {
                    t.startF = t.source.volume;
                }
                t.endF = args.ContainsKey("volume") ? ToFloat(args["volume"], "volume") : t.startF;
                distance = Math.Abs(t.endF - t.startF);
                break;
            }
            case Kind.Punch:
            {
                t.end = Axes(args, new Vector3(0f, 0f, 0f));
                t.punchOffset = new Vector3(0f, 0f, 0f);
                break;
            }
        }

        if (t.kind != Kind.Punch && args.ContainsKey("speed"))
        {
            float speed = ToFloat(args["speed"], "speed");
            if (speed > 0f)
            {
                t.duration = distance / speed;
            }
            else
            {
                t.duration = distance == 0f ? 0f : float.PositiveInfinity;
            }
        }
        else
        {
            t.duration = args.ContainsKey("time") ? ToFloat(args["time"], "time") : DefaultTime;
        }

        // A new move, rotate, scale or audio tween replaces a running one of its kind on the object.
        if (t.kind != Kind.Value && t.kind != Kind.Punch)
        {
            foreach (Tween other in tweens.ToArray())
            {
                if (other != t && other.begun && other.kind == t.kind
                    && (object)other.go == (object)t.go)
                {
                    Remove(other);
                }
            }
        }
    }

    /// <summary>Sets the value at leg progress p (0..1); p = 1 gives the exact end value.</summary>
    private static void Apply(Tween t, float p)
    {
        if (t.kind == Kind.Punch)
        {
            float k = p >= 1f ? 0f : Punch(p);
            Vector3 offset = new Vector3(t.end.x * k, t.end.y * k, t.end.z * k);
            Transform ptr = t.go.transform;
            Vector3 lp = ptr.localPosition;
            ptr.localPosition = new Vector3(lp.x + offset.x - t.punchOffset.x,
                                            lp.y + offset.y - t.punchOffset.y,
                                            lp.z + offset.z - t.punchOffset.z);
            t.punchOffset = offset;
            return;
        }

        float e = t.reverse ? (p >= 1f ? 0f : Ease(t.ease, 1f - p)) : (p >= 1f ? 1f : Ease(t.ease, p));

        switch (t.kind)
        {
            case Kind.Value:
                t.current = Lerp(t.startF, t.endF, e);
                break;
            case Kind.Audio:
                t.source.volume = Lerp(t.startF, t.endF, e);
                break;
            default:
            {
                Vector3 v = new Vector3(Lerp(t.start.x, t.end.x, e),
                                        Lerp(t.start.y, t.end.y, e),
                                        Lerp(t.start.z, t.end.z, e));
                Transform tr = t.go.transform;
                if (t.kind == Kind.Move)
                {
                    if (t.local)
                    {
                        tr.localPosition = v;
                    }
                    else
                    {
                        tr.position = v;
                    }
                }
                else if (t.kind == Kind.Rotate)
                {
                    if (t.local)
                    {
                        tr.localEulerAngles = v;
                    }
                    else
                    {
                        tr.eulerAngles = v;
                    }
                }
                else
                {
                    tr.localScale = v;
                }
                break;
            }
        }
    }

    private static void FireUpdate(Tween t)
    {
        if (t.onupdate == null)
        {
            return;
        }
        // A value tween hands its value (a boxed float); the others send no parameter.
        object value = t.kind == Kind.Value ? (object)t.current : null;
        string method = t.onupdate as string;
        if (method != null)
        {
            if (t.onupdateTarget)
            {
                t.onupdateTarget.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        Action<object> action = t.onupdate as Action<object>;
        if (action != null)
        {
            action(value);
            return;
        }
        Debug.LogError("iTween: onupdate must be a method name or an Action<object>, not " + t.onupdate.GetType());
    }

    private static void FireComplete(Tween t)
    {
        if (t.oncomplete != null && t.oncompleteTarget)
        {
            // Always passes null; the "oncompleteparams" value that iTween sends with the message
            // is ignored here.
            t.oncompleteTarget.SendMessage(t.oncomplete, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    private static void Remove(Tween t)
    {
        t.removed = true;
        tweens.Remove(t);
    }

    /// <summary>The x, y and z keys given override the axes of v.</summary>
    private static Vector3 Axes(Hashtable args, Vector3 v)
    {
        float x = args.ContainsKey("x") ? ToFloat(args["x"], "x") : v.x;
        float y = args.ContainsKey("y") ? ToFloat(args["y"], "y") : v.y;
        float z = args.ContainsKey("z") ? ToFloat(args["z"], "z") : v.z;
        return new Vector3(x, y, z);
    }

    /// <summary>An angle difference brought into -180..180.</summary>
    private static float Wrap(float d)
    {
        d %= 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return d;
    }

    private static float Lerp(float a, float b, float e)
    {
        if (e == 1f)
        {
            return b;
        }
        if (e == 0f)
        {
            return a;
        }
        return a + (b - a) * e;
    }

    /// <summary>A shake: two swings that die away, 0 at both ends.</summary>
    private static float Punch(float p)
    {
        float fade = 1f - p;
        return (float)Math.Sin(p * 4.0 * Math.PI) * fade * fade;
    }

    /// <summary>Eased progress for p in 0..1.</summary>
    private static float Ease(EaseType ease, float p)
    {
        const float back = 1.70158f;
        switch (ease)
        {
            case EaseType.linear:
                return p;
            case EaseType.easeOutQuad:
                return 1f - (1f - p) * (1f - p);
            case EaseType.easeOutExpo:
                return p >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * p);
            case EaseType.easeInBack:
                return p * p * ((back + 1f) * p - back);
            case EaseType.easeOutBack:
            {
                float u = p - 1f;
                return 1f + u * u * ((back + 1f) * u + back);
            }
            case EaseType.easeOutBounce:
            {
                const float n = 7.5625f;
                const float d = 2.75f;
                if (p < 1f / d)
                {
                    return n * p * p;
                }
                if (p < 2f / d)
                {
                    p -= 1.5f / d;
                    return n * p * p + 0.75f;
                }
                if (p < 2.5f / d)
                {
                    p -= 2.25f / d;
                    return n * p * p + 0.9375f;
                }
                p -= 2.625f / d;
                return n * p * p + 0.984375f;
            }
            case EaseType.easeOutElastic:
            {
                if (p <= 0f)
                {
                    return 0f;
                }
                if (p >= 1f)
                {
                    return 1f;
                }
                const double period = 0.3;
                return (float)(Math.Pow(2.0, -10.0 * p) * Math.Sin((p - period / 4.0) * (2.0 * Math.PI) / period) + 1.0);
            }
            default:
                return p;
        }
    }

    /// <summary>A number of any type as a float, as iTween cleans its arguments.</summary>
    private static float ToFloat(object value, string key)
    {
        if (value is float)
        {
            return (float)value;
        }
        // Accepts more numeric types than iTween, which converts only int and double values to
        // float, so a long or decimal that works here fails a cast there.
        if (value is int || value is double || value is long || value is short || value is byte
            || value is uint || value is ulong || value is ushort || value is sbyte || value is decimal)
        {
            return Convert.ToSingle(value);
        }
        throw new ArgumentException("iTween: \"" + key + "\" must be a number, not " + value.GetType() + ".");
    }

    /// <summary>
    /// The enum holds only some of iTween's ease types, so any other name falls back to the default
    /// here.
    /// </summary>
    private static EaseType ReadEase(Hashtable args)
    {
        if (!args.ContainsKey("easetype"))
        {
            return DefaultEase;
        }
        object value = args["easetype"];
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        EaseType parsed;
        string text = value.ToString();
        if (text.Length > 0 && char.IsLetter(text[0]) && Enum.TryParse(text, false, out parsed))
        {
            return parsed;
        }
        return DefaultEase;
    }

    private static Loop ReadLoop(Hashtable args)
    {
        if (!args.ContainsKey("looptype"))
        {
            return Loop.None;
        }
        switch (args["looptype"].ToString())
        {
            case "loop":
                return Loop.Loop;
            case "pingpong":
                return Loop.PingPong;
            default:
                return Loop.None;
        }
    }
}

// Stand-in for the iTween tweening library: the running tween (timing, easing, loops, callbacks, and what it writes).
using System;
using System.Collections;
using UnityEngine;

public partial class iTween
{
    internal string type;
    internal string method;

    private Hashtable args;
    private bool stopped;
    private bool begun;
    private int createdFrame;
    private float delayLeft;
    private float duration;
    private float elapsed;
    private bool reversed;
    private EaseType easeType;
    private LoopType loopType;
    private bool isLocal;
    private Space space;

    // What is tweened: from and to (positions, euler angles, scales, values, alpha in x, volume and pitch in x and y).
    private Vector3 from;
    private Vector3 to;
    private bool isFloat;
    // For the relative kinds (by, add, shake, punch): the part already applied.
    private float appliedFraction;
    private Vector3 appliedOffset;
    private Vector3 lastPosition;
    private float lastEased;

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null)
        {
            return;
        }
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        if (args != null)
        {
            foreach (DictionaryEntry entry in args)
            {
                if (entry.Key != null)
                {
                    table[entry.Key.ToString()] = entry.Value;
                }
            }
        }

        // A new tween of the same kind on the same object stops the older one; value tweens run side by side.
        if (type != "value")
        {
            foreach (iTween older in target.GetComponents<iTween>())
            {
                if (older.type == type && (type != "shake" && type != "punch" || older.method == method))
                {
                    older.Kill();
                }
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween.Init(table, type, method);
    }

    private void Init(Hashtable table, string type, string method)
    {
        args = table;
        this.type = type;
        this.method = method;
        createdFrame = Time.frameCount;
        delayLeft = GetFloat("delay", 0f);
        duration = GetFloat("time", 1f);
        easeType = GetEase();
        loopType = GetLoop();
        isLocal = GetBool("islocal");
        space = GetSpace();
        if (type == "camerafade" && method == "from")
        {
            // The overlay jumps to the amount at once, also while a delay runs.
            FadeAlpha = GetFloat("amount", 0f);
        }
        if (delayLeft <= 0f)
        {
            Begin();
        }
    }

    /// <summary>
    /// Time always comes from Time.deltaTime, because this stub does not read "ignoretimescale";
    /// iTween with ignoretimescale set to true advances on unscaled real time, so a zero
    /// Time.timeScale does not pause it.
    /// </summary>
    private void Update()
    {
        if (stopped)
        {
            return;
        }
        // The frame that made the tween adds no time to it.
        float dt = Time.frameCount == createdFrame ? 0f : Time.deltaTime;
        if (!begun)
        {
            delayLeft -= dt;
            if (delayLeft > 0f)
            {
                return;
            }
            dt = -delayLeft;
            Begin();
        }
        Step(dt);
    }

    // A copied tween keeps running on the copy with the original's arguments (not a field-by-field copy of them).
    internal override void EngineCloned(Component original)
    {
        args = ((iTween)original).args;
    }

    private void Kill()
    {
        stopped = true;
        Destroy(this);
    }

    // Reads the start values (after the delay) and works out the end values and the duration.
    private void Begin()
    {
        // This stub does not read "onstart", so no message is sent when a tween begins, whereas
        // iTween sends onstart to onstarttarget at this point.
        begun = true;
        Transform t = transform;
        switch (type)
        {
            case "move":
                // This stub does not read the "path" argument, so a move always runs straight from
                // one point to the other, whereas iTween's MoveTo follows the points of a given
                // path.
                if (method == "by")
                {
                    to = GetAmount(1f);
                }
                else if (method == "from")
                {
                    to = isLocal ? t.localPosition : t.position;
                    from = GetTarget("position", to, true);
                    SetPosition(from);
                }
                else
                {
                    from = isLocal ? t.localPosition : t.position;
                    to = GetTarget("position", from, true);
                }
                lastPosition = t.position;
                if (args.ContainsKey("speed"))
                {
                    float speed = GetFloat("speed", 0f);
                    float distance = method == "by" ? to.magnitude : Vector3.Distance(from, to);
                    duration = speed > 0f ? distance / speed : 0f;
                }
                break;
            case "rotate":
                if (method == "by")
                {
                    to = GetAmount(360f);
                }
                else if (method == "add")
                {
                    to = GetAmount(1f);
                }
                else
                {
                    from = isLocal ? t.localEulerAngles : t.eulerAngles;
                    Vector3 end = GetTarget("rotation", from, false);
                    to = new Vector3(from.x + DeltaAngle(from.x, end.x), from.y + DeltaAngle(from.y, end.y),
                        from.z + DeltaAngle(from.z, end.z));
                }
                break;
            case "scale":
                from = t.localScale;
                to = GetTarget("scale", from, true);
                break;
            case "shake":
            case "punch":
                to = GetAmount(1f);
                break;
            case "value":
                object a = Get("from");
                object b = Get("to");
                isFloat = !(a is Vector3);
                from = isFloat ? new Vector3(ToFloat(a), 0f, 0f) : (Vector3)a;
                to = isFloat ? new Vector3(ToFloat(b), 0f, 0f) : (Vector3)b;
                break;
            case "audio":
                AudioSource source = GetComponent<AudioSource>();
                if (source != null)
                {
                    from = new Vector3(source.volume, source.pitch, 0f);
                }
                to = new Vector3(GetFloat("volume", from.x), GetFloat("pitch", from.y), 0f);
                break;
            case "camerafade":
                float alpha = FadeAlpha;
                float amount = GetFloat("amount", 0f);
                if (method == "from")
                {
                    from = new Vector3(amount, 0f, 0f);
                    to = Vector3.zero;
                    FadeAlpha = amount;
                }
                else
                {
                    from = new Vector3(alpha, 0f, 0f);
                    to = new Vector3(amount, 0f, 0f);
                }
                break;
        }
        if (duration <= 0f)
        {
            Apply(1f, 1f);
        }
    }

    private void Step(float dt)
    {
        elapsed += dt;
        float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
        float progress = reversed ? 1f - t : t;
        Apply(progress, Ease(easeType, progress));
        SendUpdate();
        if (t < 1f || stopped)
        {
            return;
        }
        switch (loopType)
        {
            case LoopType.loop:
                elapsed = 0f;
                appliedFraction = 0f;
                break;
            case LoopType.pingPong:
                elapsed = 0f;
                reversed = !reversed;
                break;
            default:
                Complete();
                break;
        }
    }

    // time: the linear fraction of the tween; eased: the eased one.
    private void Apply(float time, float eased)
    {
        lastEased = eased;
        Transform t = transform;
        switch (type)
        {
            case "move":
                if (method == "by")
                {
                    Vector3 delta = to * (eased - appliedFraction);
                    appliedFraction = eased;
                    t.position += space == Space.World ? delta : t.rotation * delta;
                }
                else
                {
                    SetPosition(Lerp(from, to, eased));
                }
                OrientToPath();
                break;
            case "rotate":
                if (method == "by" || method == "add")
                {
                    Vector3 delta = to * (eased - appliedFraction);
                    appliedFraction = eased;
                    Quaternion turn = Quaternion.Euler(delta);
                    t.rotation = space == Space.World ? turn * t.rotation : t.rotation * turn;
                }
                else if (isLocal)
                {
                    t.localEulerAngles = Lerp(from, to, eased);
                }
                else
                {
                    t.eulerAngles = Lerp(from, to, eased);
                }
                break;
            case "scale":
                t.localScale = Lerp(from, to, eased);
                break;
            case "shake":
            case "punch":
                Vector3 offset;
                if (time >= 1f)
                {
                    offset = Vector3.zero;
                }
                else if (type == "punch")
                {
                    offset = to * Punch(time);
                }
                else
                {
                    float left = 1f - time;
                    offset = new Vector3(RandomSigned() * to.x * left, RandomSigned() * to.y * left, RandomSigned() * to.z * left);
                }
                if (method == "rotation")
                {
                    t.rotation = t.rotation * Quaternion.Inverse(Quaternion.Euler(appliedOffset)) * Quaternion.Euler(offset);
                }
                else if (method == "scale")
                {
                    t.localScale += offset - appliedOffset;
                }
                appliedOffset = offset;
                break;
            case "audio":
                AudioSource source = GetComponent<AudioSource>();
                if (source != null)
                {
                    Vector3 value = Lerp(from, to, eased);
                    source.volume = value.x;
                    source.pitch = value.y;
                }
                break;
            case "camerafade":
                FadeAlpha = from.x + (to.x - from.x) * eased;
                break;
        }
    }

    private void SendUpdate()
    {
        string name = Get("onupdate") as string;
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        GameObject receiver = GetGameObject("onupdatetarget");
        if (receiver == null)
        {
            return;
        }
        if (type == "value")
        {
            Vector3 value = Lerp(from, to, lastEased);
            if (isFloat)
            {
                receiver.SendMessage(name, value.x, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                receiver.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // This stub does not read "onupdateparams", so the message carries no argument,
            // whereas iTween passes that value with it.
            receiver.SendMessage(name, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Complete()
    {
        stopped = true;
        // This stub does not read "oncompleteparams", so only the method name is sent, whereas
        // iTween passes that value as the message's argument.
        string name = Get("oncomplete") as string;
        if (!string.IsNullOrEmpty(name))
        {
            GameObject receiver = GetGameObject("oncompletetarget");
            if (receiver != null)
            {
                receiver.SendMessage(name, SendMessageOptions.DontRequireReceiver);
            }
        }
        Destroy(this);
    }

    // Turns the object to face its motion; with axis "y" only its yaw changes.
    private void OrientToPath()
    {
        Transform t = transform;
        Vector3 now = t.position;
        Vector3 direction = now - lastPosition;
        lastPosition = now;
        if (!GetBool("orienttopath"))
        {
            return;
        }
        string axis = Get("axis") as string;
        if (axis != null && axis.Equals("y", StringComparison.OrdinalIgnoreCase))
        {
            direction.y = 0f;
        }
        if (direction.sqrMagnitude > 1e-10f)
        {
            t.rotation = Quaternion.LookRotation(direction);
        }
    }

    private void SetPosition(Vector3 position)
    {
        if (isLocal)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
    }

    private float FadeAlpha
    {
        get
        {
            GUITexture overlay = GetComponent<GUITexture>();
            return overlay != null ? overlay.color.a : 0f;
        }
        set
        {
            GUITexture overlay = GetComponent<GUITexture>();
            if (overlay != null)
            {
                Color color = overlay.color;
                color.a = value;
                overlay.color = color;
            }
        }
    }

    // ---- Reading the arguments ----

    private object Get(string key)
    {
        return args[key];
    }

    private float GetFloat(string key, float fallback)
    {
        object value = Get(key);
        return value == null ? fallback : ToFloat(value);
    }

    private static float ToFloat(object value)
    {
        return value == null ? 0f : Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private bool GetBool(string key)
    {
        object value = Get(key);
        return value is bool && (bool)value;
    }

    // A receiver: a GameObject or a component's object; the tweened object by default.
    private GameObject GetGameObject(string key)
    {
        object value = Get(key);
        if (value == null)
        {
            return gameObject;
        }
        if (value is Component)
        {
            Component component = (Component)value;
            return component != null ? component.gameObject : null;
        }
        GameObject target = value as GameObject;
        return target != null ? target : null;
    }

    // The end value: the key's Vector3 or Transform (as read now), then the single-axis keys "x", "y", "z".
    private Vector3 GetTarget(string key, Vector3 current, bool position)
    {
        Vector3 result = current;
        object value = Get(key);
        if (value is Vector3)
        {
            result = (Vector3)value;
        }
        else if (value is Transform)
        {
            Transform other = (Transform)value;
            if (key == "position")
            {
                result = isLocal ? other.localPosition : other.position;
            }
            else if (key == "rotation")
            {
                result = isLocal ? other.localEulerAngles : other.eulerAngles;
            }
            else
            {
                result = other.localScale;
            }
        }
        if (Get("x") != null)
        {
            result.x = GetFloat("x", 0f);
        }
        if (Get("y") != null)
        {
            result.y = GetFloat("y", 0f);
        }
        if (Get("z") != null)
        {
            result.z = GetFloat("z", 0f);
        }
        return result;
    }

    // "amount" or the single-axis keys, times a unit (360 for RotateBy's whole turns).
    private Vector3 GetAmount(float unit)
    {
        Vector3 amount = Vector3.zero;
        object value = Get("amount");
        if (value is Vector3)
        {
            amount = (Vector3)value;
        }
        if (Get("x") != null)
        {
            amount.x = GetFloat("x", 0f);
        }
        if (Get("y") != null)
        {
            amount.y = GetFloat("y", 0f);
        }
        if (Get("z") != null)
        {
            amount.z = GetFloat("z", 0f);
        }
        return amount * unit;
    }

    private EaseType GetEase()
    {
        object value = Get("easetype");
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        EaseType parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
        {
            return parsed;
        }
        return EaseType.easeOutExpo;
    }

    private LoopType GetLoop()
    {
        object value = Get("looptype");
        if (value is LoopType)
        {
            return (LoopType)value;
        }
        LoopType parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
        {
            return parsed;
        }
        return LoopType.none;
    }

    private Space GetSpace()
    {
        object value = Get("space");
        if (value is Space)
        {
            return (Space)value;
        }
        Space parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
        {
            return parsed;
        }
        return Space.Self;
    }

    // ---- Maths ----

    private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    // The signed shortest turn from a to b, in -180..180.
    private static float DeltaAngle(float a, float b)
    {
        float d = (b - a) % 360f;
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

    private static float RandomSigned()
    {
        return (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
    }

    // Rises quickly, swings back and forth ever less, and ends at 0.
    private static float Punch(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return 0f;
        }
        return (float)(Math.Sin(t * Math.PI * 6.0) * (1.0 - t) * (1.0 - t));
    }

    internal static float Ease(EaseType ease, float t)
    {
        double x = t;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return (float)(x * x);
            case EaseType.easeOutQuad: return (float)(1 - (1 - x) * (1 - x));
            case EaseType.easeInOutQuad: return (float)InOut(x, 2);
            case EaseType.easeInCubic: return (float)(x * x * x);
            case EaseType.easeOutCubic: return (float)(1 - Math.Pow(1 - x, 3));
            case EaseType.easeInOutCubic: return (float)InOut(x, 3);
            case EaseType.easeInQuart: return (float)Math.Pow(x, 4);
            case EaseType.easeOutQuart: return (float)(1 - Math.Pow(1 - x, 4));
            case EaseType.easeInOutQuart: return (float)InOut(x, 4);
            case EaseType.easeInQuint: return (float)Math.Pow(x, 5);
            case EaseType.easeOutQuint: return (float)(1 - Math.Pow(1 - x, 5));
            case EaseType.easeInOutQuint: return (float)InOut(x, 5);
            case EaseType.easeInSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
            case EaseType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2);
            case EaseType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
            case EaseType.easeInExpo: return x <= 0 ? 0f : (float)Math.Pow(2, 10 * (x - 1));
            case EaseType.easeOutExpo: return x >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * x));
            case EaseType.easeInOutExpo:
                if (x <= 0 || x >= 1)
                {
                    return (float)x;
                }
                return (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
            case EaseType.easeInCirc: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - x * x)));
            case EaseType.easeOutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (x - 1) * (x - 1)));
            case EaseType.easeInOutCirc:
                return (float)(x < 0.5
                    ? (1 - Math.Sqrt(Math.Max(0, 1 - 4 * x * x))) / 2
                    : (Math.Sqrt(Math.Max(0, 1 - Math.Pow(-2 * x + 2, 2))) + 1) / 2);
            case EaseType.spring:
                // Overshoots and settles: a decaying swing around the end value.
                return (float)(1 - Math.Cos(x * Math.PI * 4.5) * Math.Exp(-6 * x) * (1 - x));
            case EaseType.easeInBounce: return (float)(1 - BounceOut(1 - x));
            case EaseType.easeOutBounce: return (float)BounceOut(x);
            case EaseType.easeInOutBounce:
                return (float)(x < 0.5 ? (1 - BounceOut(1 - 2 * x)) / 2 : (1 + BounceOut(2 * x - 1)) / 2);
            case EaseType.easeInBack:
                return (float)(2.70158 * x * x * x - 1.70158 * x * x);
            case EaseType.easeOutBack:
                return (float)(1 + 2.70158 * Math.Pow(x - 1, 3) + 1.70158 * Math.Pow(x - 1, 2));
            case EaseType.easeInOutBack:
            {
                const double c = 1.70158 * 1.525;
                return (float)(x < 0.5
                    ? Math.Pow(2 * x, 2) * ((c + 1) * 2 * x - c) / 2
                    : (Math.Pow(2 * x - 2, 2) * ((c + 1) * (x * 2 - 2) + c) + 2) / 2);
            }
            case EaseType.easeInElastic:
                if (x <= 0 || x >= 1)
                {
                    return (float)x;
                }
                return (float)(-Math.Pow(2, 10 * x - 10) * Math.Sin((x * 10 - 10.75) * (2 * Math.PI / 3)));
            case EaseType.easeOutElastic:
                if (x <= 0 || x >= 1)
                {
                    return (float)x;
                }
                return (float)(Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.easeInOutElastic:
                if (x <= 0 || x >= 1)
                {
                    return (float)x;
                }
                return (float)(x < 0.5
                    ? -(Math.Pow(2, 20 * x - 10) * Math.Sin((20 * x - 11.125) * (2 * Math.PI / 4.5))) / 2
                    : Math.Pow(2, -20 * x + 10) * Math.Sin((20 * x - 11.125) * (2 * Math.PI / 4.5)) / 2 + 1);
            case EaseType.punch: return Punch(t);
            default: return t;
        }
    }

    private static double InOut(double x, int power)
    {
        return x < 0.5 ? Math.Pow(2, power - 1) * Math.Pow(x, power) : 1 - Math.Pow(-2 * x + 2, power) / 2;
    }

    private static double BounceOut(double x)
    {
        const double n = 7.5625;
        const double d = 2.75;
        if (x < 1 / d)
        {
            return n * x * x;
        }
        if (x < 2 / d)
        {
            x -= 1.5 / d;
            return n * x * x + 0.75;
        }
        if (x < 2.5 / d)
        {
            x -= 2.25 / d;
            return n * x * x + 0.9375;
        }
        x -= 2.625 / d;
        return n * x * x + 0.984375;
    }
}

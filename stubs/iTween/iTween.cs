// Stand-in for the iTween tweening library: each tween is an iTween component on its target that really moves,
// rotates, scales, shakes, punches or fades it, or sends a tweened value, and then calls back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        linear,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    internal const string CameraFadeName = "iTween Camera Fade";

    private static GameObject cameraFade;
    private static System.Random shakeRandom = new System.Random(1);

    // Key/value pairs; keys are matched case-insensitively and may be any object (an axis enum gives its name).
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] != null)
            {
                table[args[i].ToString()] = args[i + 1];
            }
        }
        return table;
    }

    // ---- Move ----

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to");
    }

    public static void MoveFrom(GameObject target, Vector3 position, float time)
    {
        Launch(target, Hash("position", position, "time", time), "move", "from");
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        MoveBy(target, Hash("amount", amount, "time", time));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "by");
    }

    // ---- Rotate ----

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        RotateTo(target, Hash("rotation", rotation, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "to");
    }

    // Amounts in whole turns.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "by");
    }

    // Amounts in degrees.
    public static void RotateAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "add");
    }

    // ---- Scale ----

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", "to");
    }

    // ---- Shake and punch (they end where they started) ----

    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), "shake", "rotation");
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Launch(target, args, "shake", "scale");
    }

    public static void PunchRotation(GameObject target, Hashtable args)
    {
        Launch(target, args, "punch", "rotation");
    }

    // ---- Values and audio ----

    // Sends the value (a float or a Vector3 from "from" to "to") to "onupdate" every frame.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value", "to");
    }

    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        Launch(target, Hash("volume", volume, "pitch", pitch, "time", time), "audio", "to");
    }

    // ---- Stop ----

    public static void Stop(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Kill();
        }
    }

    // The type is a kind ("move") or a kind and method ("MoveTo"), in any case.
    public static void Stop(GameObject target, string type)
    {
        if (target == null)
        {
            return;
        }
        string wanted = (type ?? string.Empty).ToLowerInvariant();
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween.type == wanted || tween.type + tween.method == wanted)
            {
                tween.Kill();
            }
        }
    }

    // ---- Camera fade: one GameObject carrying a GUITexture whose colour alpha is the fade amount ----

    public static GameObject CameraFadeAdd()
    {
        return CameraFadeAdd(null);
    }

    public static GameObject CameraFadeAdd(Texture2D texture)
    {
        if (cameraFade == null)
        {
            cameraFade = new GameObject(CameraFadeName);
            GUITexture overlay = cameraFade.AddComponent<GUITexture>();
            overlay.color = new Color(0.5f, 0.5f, 0.5f, 0f);
        }
        cameraFadeTexture = texture != null ? texture : (cameraFadeTexture != null ? cameraFadeTexture : CameraTexture(Color.black));
        return cameraFade;
    }

    public static Texture2D CameraTexture(Color color)
    {
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        return texture;
    }

    public static void CameraFadeTo(float amount, float time)
    {
        CameraFadeTo(Hash("amount", amount, "time", time));
    }

    // Tweens the overlay's alpha from its current value to "amount".
    public static void CameraFadeTo(Hashtable args)
    {
        if (cameraFade != null)
        {
            Launch(cameraFade, args, "camerafade", "to");
        }
    }

    // Sets the overlay's alpha to "amount" and tweens it back to 0.
    public static void CameraFadeFrom(Hashtable args)
    {
        if (cameraFade != null)
        {
            Launch(cameraFade, args, "camerafade", "from");
        }
    }

    public static void CameraFadeDestroy()
    {
        if (cameraFade != null)
        {
            Destroy(cameraFade);
        }
        cameraFade = null;
    }

    // The texture the overlay shows (black unless one is given); nothing draws it.
    private static Texture2D cameraFadeTexture;

    // ---- Paths (Catmull-Rom through the points, with a padded point before the first and after the last) ----

    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    // The percent is not clamped.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        Vector3[] points = PadPath(path);
        int sections = points.Length - 3;
        int current = Math.Min((int)Math.Floor(percent * sections), sections - 1);
        float u = percent * sections - current;
        Vector3 a = points[current];
        Vector3 b = points[current + 1];
        Vector3 c = points[current + 2];
        Vector3 d = points[current + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b);
    }

    public static float PathLength(Vector3[] path)
    {
        int samples = path.Length * 20;
        float length = 0f;
        Vector3 previous = PointOnPath(path, 0f);
        for (int i = 1; i <= samples; i++)
        {
            Vector3 point = PointOnPath(path, (float)i / samples);
            length += Vector3.Distance(previous, point);
            previous = point;
        }
        return length;
    }

    public static void DrawPath(Vector3[] path, Color color)
    {
    }

    private static Vector3[] PadPath(Vector3[] path)
    {
        int n = path.Length;
        var points = new Vector3[n + 2];
        Array.Copy(path, 0, points, 1, n);
        points[0] = path[0] + (path[0] - path[1]);
        points[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
        return points;
    }

    internal static void ResetStatics()
    {
        cameraFade = null;
        cameraFadeTexture = null;
        shakeRandom = new System.Random(1);
        iTweenPath.ResetStatics();
    }
}

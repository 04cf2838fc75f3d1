/*
 * Fades a painting between frames kept in one vector property of its material. Each time the
 * player enters the trigger, or only the first time when fadeOnceOnly is set, FadeColor raises the
 * chosen component toward 1 over duration and lowers the others toward 0. FadeMasterAlpha can run
 * alongside it to move a second float to masterAlphaValue. Both coroutines write to the material
 * instance taken in OnEnable.
 */
using System.Collections;
using UnityEngine;

public class Level03Event_PaintingFade : EventBase
{
    /// <summary>
    /// Selects which component of the vector is the target frame: 0 to 3 for X to W.
    /// </summary>
    enum Axis
    {
        X,
        Y,
        Z,
        W
    }

    [SerializeField]
    private MeshRenderer paintingMeshRenderer;
    [SerializeField]
    private string propertyName = "_CurrentFrame";
    [SerializeField]
    private string masterAlphaPropertyName = "_MasterAlpha";
    [SerializeField]
    private float duration = 1f;
    [SerializeField]
    private float masterAlphaValue = 1;
    [SerializeField]
    private Axis axis;
    [SerializeField]
    private bool fadeOnceOnly;
    [SerializeField]
    private bool fadeMasterAlpha;

    private Material material;
    /// <summary>
    /// Set on every entry. It matters only when fadeOnceOnly is set.
    /// </summary>
    private bool hasPlayerEnteredOnce;

    protected override void OnEnable()
    {
        base.OnEnable();
        material = paintingMeshRenderer.material;
    }

    private void Update()
    {
    }

    protected override void PlayerEnteredTrigger()
    {
        if (fadeOnceOnly)
        {
            if (!hasPlayerEnteredOnce)
            {
                // Stops any running fade, so two coroutines never write the same property.
                StopAllCoroutines();
                StartCoroutine(FadeColor());
                if (fadeMasterAlpha)
                    StartCoroutine(FadeMasterAlpha());
            }
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(FadeColor());
            if (fadeMasterAlpha)
                StartCoroutine(FadeMasterAlpha());
        }
        hasPlayerEnteredOnce = true;
    }

    private IEnumerator FadeColor()
    {
        var start = Time.time;

        for (;;)
        {
            // Maps the time since start to 0..1 over duration. For example, with a duration of 2,
            // half a second in gives 0.25.
            var t = Obvaria.MathUtils.ConvertRange(start, start + duration, 0, 1, Time.time);
            if (t >= 1.0f)
            {
                SetValue(1.0f);
                yield break;
            }

            SetValue(t);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator FadeMasterAlpha()
    {
        var start = Time.time;
        // The start value is read from the material, so a fade that is interrupted continues from
        // where it stopped.
        var from = material.GetFloat(masterAlphaPropertyName);
        var to = masterAlphaValue;

        for (;;)
        {
            var d = Mathf.InverseLerp(start, start + duration, Time.time);
            var v = Mathf.Lerp(from, to, d);
            if (d >= 1.0f)
            {
                material.SetFloat(masterAlphaPropertyName, masterAlphaValue);
                yield break;
            }

            material.SetFloat(masterAlphaPropertyName, v);

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Using Max on the chosen component and Min on the rest means values only move toward the
    /// target frame, so a restarted fade never undoes progress. With axis Y, (1,0,0,0) and value
    /// 0.3 become (0.7,0.3,0,0).
    /// </summary>
    private void SetValue(float value)
    {
        var currentFrame = material.GetVector(propertyName);
        for (var i = 0; i < 4; ++i)
        {
            if (i == (int) axis)
                currentFrame[i] = Mathf.Max(currentFrame[i], value);
            else
                currentFrame[i] = Mathf.Min(currentFrame[i], 1f - value);
        }
        material.SetVector(propertyName, currentFrame);
    }
}

/*
 * Keeps the materials of five control panel lights in an array so that other code can set a
 * light's colour by index. It also has a coroutine that fades a material towards a colour over
 * time.
 */
using System.Collections;
using UnityEngine;

public class Level06_ControlPanelController : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer light1;
    [SerializeField]
    private MeshRenderer light2;
    [SerializeField]
    private MeshRenderer light3;
    [SerializeField]
    private MeshRenderer light4;
    [SerializeField]
    private MeshRenderer light5;
    private Material[] lights;

    private PlayerAudioSource audioLight;

    private void OnEnable()
    {
        // Built on enable in the order light1 to light5, so index 0 is light1 and index 4 is
        // light5. SetColor only works after this has run.
        lights = new Material[] { light1.material, light2.material, light3.material, light4.material, light5.material };
    }

    private static IEnumerator FadeColor(Material material, Color color, float time)
    {
        // A time of zero or less sets the colour at once, with no fade.
        if (time <= 0f)
        {
            material.color = color;
            yield break;
        }

        float startTime = Time.time;
        Color startColor = material.color;

        while (startTime + time > Time.time)
        {
            float timeSpent = Time.time - startTime;
            // The blend runs linearly from the starting colour; for a 2 s fade, 0.5 s in gives a
            // ratio of 0.25.
            float ratio = timeSpent / time;

            Debug.Log(string.Format("time: {0:N2}, ratio: {1}", timeSpent, ratio));

            material.color = Color.Lerp(startColor, color, ratio);
            yield return new WaitForSeconds(0);
        }

        // Sets the exact target colour, because the last frame of the loop usually stops short of
        // a ratio of 1.
        material.color = color;
    }

    public void SetColor(int lightIndex, Color color)
    {
        // Any index outside 0 to 4 throws IndexOutOfRangeException.
        lights[lightIndex].color = color;
    }
}

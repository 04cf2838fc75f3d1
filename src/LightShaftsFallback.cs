/*
 * Turns off its own GameObject as soon as the component awakens.
 */
using UnityEngine;

public class LightShaftsFallback : MonoBehaviour
{
    private void Awake()
    {
        this.gameObject.SetActive(false);
    }
}

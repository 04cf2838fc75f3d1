using UnityEngine;

/// <summary>
/// Sits beside a PlayerAudioSource, which links it in a serialized field.
/// </summary>
public class AudioSourceGroupOptimizer : MonoBehaviour
{
}

/*
 * Asks AudioManager.CheckAndPlay to play curiousAudio in every frame where the attached Rigidbody
 * moves faster than minMagnitudeToActivate.
 */
using UnityEngine;

public class MovementTrigger : MonoBehaviour
{  
    [SerializeField]
    PlayerAudioSource curiousAudio;

    [SerializeField]
    float minMagnitudeToActivate = 1f;

    void Update ()
    {
        bool activated = false;
        if (!activated)
        {
            // The comparison is strictly greater, so with the default threshold of 1, a speed of
            // exactly 1 plays nothing.
            if (GetComponent<Rigidbody>().velocity.magnitude > minMagnitudeToActivate)
            {
                activated = true;
                AudioManager.CheckAndPlay(curiousAudio);
                return;
            }
        }

        if (activated)
        {
            if (Obvaria.MathUtils.ApproximatelyEqual(GetComponent<Rigidbody>().velocity.magnitude, 0f, 0.001f))
            {
                activated = false;
            }
        }
    }
}

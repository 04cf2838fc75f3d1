/*
 * Swings the object along an arc around a pivot at its enable-time position plus rotationOffset,
 * and keeps transform.up pointing at that pivot.
 */
using UnityEngine;

public class SinusRotation : MonoBehaviour
{
    Vector3 originalPosition;

    [SerializeField] 
    Vector3 rotationOffset = Vector3.up;

    [SerializeField] 
    Vector3 rotationWeight = Vector3.one;

    [SerializeField] 
    [Range(0.1f, 15f)] 
    float period = 1f;

    [SerializeField] 
    [Range(0.1f, 15f)] 
    float intensity = 1f;

    void OnEnable()
    {
        originalPosition = transform.position;
    }

    void Update()
    {
        // A period of 1 gives one full cycle per second. intensity is the peak angle in degrees on
        // each axis, scaled by rotationWeight.
        float sinus = intensity*Mathf.Sin(Time.time*Mathf.PI*2f/period);
        Vector3 newOffset = originalPosition + rotationOffset;
        // This is simply -rotationOffset, the arm from the pivot back to the starting point.
        Vector3 offsetVector = originalPosition-newOffset;

        offsetVector = Quaternion.Euler(rotationWeight*sinus)*offsetVector;

        Vector3 newPos = offsetVector + newOffset;

        transform.position = newPos;
        transform.up = newOffset - transform.position;
    }
}

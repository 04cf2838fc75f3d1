/*
 * Rocks the object about axis around its enable-time rotation, with a random phase so that copies
 * are out of step.
 */
using UnityEngine;

public class WiggleRotation : MonoBehaviour
{
    float offset;
    Quaternion originalRotation;

    [SerializeField] 
    Vector3 axis = Vector3.up;

    [SerializeField] 
    [Range(0.01f, 15f)] 
    float speed = 1f;

    [SerializeField] 
    [Range(0f, 360f)] 
    float degrees = 1f;


    void OnEnable()
    {
        offset = Random.Range(0, Mathf.PI);
        originalRotation = transform.rotation;
    }

    void Update()
    {
        if(degrees == 0 || speed == 0) return;

        // The angle is applied to the stored rotation rather than added, so it never drifts. A
        // degrees value of 10 swings the object ±10°.
        transform.rotation = originalRotation;
        transform.Rotate(axis, Mathf.Sin(Time.time*speed + offset)*degrees);
    }
}

/*
 * Gives a held object's collider a low-friction material once it first collides, and restores the
 * collider's original material when the component is destroyed, which GravityGunSingular does on
 * release.
 */
using UnityEngine;

public class GravityGunTargetScript : MonoBehaviour
{
    public bool isColliding;

    /// <summary>
    /// Only the collider on this same game object is affected; without one, the component just
    /// tracks isColliding.
    /// </summary>
    PhysicMaterial material;
    Collider col;
    PhysicMaterial originalMaterial;

    void OnEnable()
    {
        col = gameObject.GetComponent<Collider>();
        if (col != null)
        {
            originalMaterial = col.material;
            // Friction 0.1 with Minimum combine makes the contact use the lower friction of the
            // two surfaces, so the held object slides along what it touches.
            material = new PhysicMaterial("Ice");
            material.dynamicFriction = 0.1f;
            material.staticFriction = 0.1f;
            material.frictionCombine = PhysicMaterialCombine.Minimum;
            material.bounceCombine = PhysicMaterialCombine.Minimum;
        }
    }

    void OnCollisionEnter()
    {
        isColliding = true;
        if (col != null)
        {
            // The swap persists after the contact ends; only OnDestroy puts the original back.
            col.material = material;
        }
    }

    void OnCollisionExit()
    {
        isColliding = false;
    }

    void OnDestroy()
    {
        if (col != null)
        {
            col.material = originalMaterial;
        }
    }
}

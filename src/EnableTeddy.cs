/*
 * On Start, marks the assigned TeddyLight3 usable and turns the mesh renderer on, skipping any
 * reference left unassigned.
 */
using UnityEngine;

public class EnableTeddy : MonoBehaviour
{
    [SerializeField]
    private Renderer teddyMesh;
    [SerializeField]
    private TeddyLight3 teddyLight;

    private void Start()
    {
        if (teddyLight)
        {
            teddyLight.canBeUsed = true;
        }

        if (teddyMesh)
        {
            teddyMesh.enabled = true;
        }
    }
}

/*
 * On Start, marks the assigned TeddyLight3 unusable and deactivates the mesh object, skipping any
 * reference left unassigned.
 */
using UnityEngine;

public class DisableTeddy : MonoBehaviour
{
    [SerializeField]
    private GameObject teddyMesh;
    [SerializeField]
    private TeddyLight3 teddyLight;

    private void Start()
    {
        if (teddyLight)
        {
            teddyLight.canBeUsed = false;
        }

        if (teddyMesh)
        {
            teddyMesh.SetActive(false);
        }
    }
}

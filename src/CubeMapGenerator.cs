/*
 * Re-renders the attached camera's view into the assigned cubemap every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CubeMapGenerator : MonoBehaviour
{
    public Cubemap cubeMap;
    public new Camera camera;

    void Awake()
    {
        camera = gameObject.GetComponent<Camera>();
    }

    void Update()
    {
        camera.RenderToCubemap(cubeMap);
    }
}

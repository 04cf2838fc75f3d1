/*
 * Tests whether a renderer's world-space bounding box meets a camera's view frustum; the
 * plane-array overload lets callers compute the planes once and test many renderers.
 */
using UnityEngine;

public static class RendererExtensions
{
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        var frustumPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
        return renderer.IsVisibleFrom(frustumPlanes);
    }

    public static bool IsVisibleFrom(this Renderer renderer, Plane[] frustumPlanes)
    {
        // Tests bounds only, so a renderer hidden behind other geometry still counts as visible.
        return GeometryUtility.TestPlanesAABB(frustumPlanes, renderer.bounds);
    }
}

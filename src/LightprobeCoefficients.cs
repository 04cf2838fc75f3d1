/*
 * At start, adds a flat ambient colour into every light probe and sets the scene ambient light to
 * black. Ambient light then reaches objects only through the probes. With
 * useSceneAmbientLightColor, the colour added is the scene's own ambient, read before it is
 * cleared.
 */
using UnityEngine;

public class LightprobeCoefficients : MonoBehaviour 
{

    [SerializeField]
    private Color ambientColor;
	[SerializeField]
	private bool useSceneAmbientLightColor;
    void Start()
    {
		if (useSceneAmbientLightColor)
			ambientColor = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.black;
        // Works on an instantiated copy assigned back to the settings, so the original probe data
        // is left unchanged.
        UnityEngine.LightmapSettings.lightProbes = Instantiate(LightmapSettings.lightProbes);
        var lightProbes =  UnityEngine.LightmapSettings.lightProbes.bakedProbes;
        int probeCount = UnityEngine.LightmapSettings.lightProbes.count;
        
        for (int i = 0; i < probeCount; i++)
            lightProbes[i].AddAmbientLight(ambientColor);
        // The edited coefficients only take effect once the array is assigned back.
        UnityEngine.LightmapSettings.lightProbes.bakedProbes = lightProbes;
        
    }
}

/*
 * Post-processes an eye camera's image through a distortion material. The material is fetched on
 * enable and can be replaced through SetDistortionMaterial. The component disables itself while
 * the rig state is GameState.Normal.
 */
using UnityEngine;
 
public class MorpheusDistortionPass : MonoBehaviour
{
	private Material distortionMaterial;
    public Morpheus.eSide side;
	
	void OnEnable()
	{
		if (CameraRigReferences.Instance.State == GameState.Normal) {
			this.enabled = false;
		}
		Material rightMaterial;
		// This runs when the component is added, before MorpheusCamera calls
		// SetDistortionMaterial, so that later call decides the material used.
		Morpheus.GetDistortionMaterials (out distortionMaterial, out rightMaterial);
	}
 
	public void SetDistortionMaterial(Material distortion){
		distortionMaterial = distortion;
	}
		
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		Material mat = distortionMaterial;
		// Without a material the image is copied through unchanged.
		if (mat != null) {
			Graphics.Blit (source, destination, mat);
		}
		else {
			Graphics.Blit (source, destination);
		}
	}
}

/*
 * Copies the main camera's fog mode, start, end and density into each listed material every frame,
 * so shaders can read them as material properties. Awake caches the shader property IDs. OnEnable
 * and rig changes refresh the cached Fog reference.
 */
using UnityEngine;

public class FogTransferToShader : MonoBehaviour 
{
	private Fog fog;

	
	[SerializeField]
	public Material[] materials;
	
	//Shader fog things 
	private int ID_FogMode;
	private int ID_FogStart;
	private int ID_FogEnd;
	private int ID_FogDensity;

	void OnEnable ()
	{
		fog = AssetManager.MainCamera.GetComponent<Fog>();
	}
	
	void Awake ()
	{
		Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
		ID_FogMode 		= 	Shader.PropertyToID("_FogMode");
		ID_FogStart 	= 	Shader.PropertyToID("_FogStart");
		ID_FogEnd 		= 	Shader.PropertyToID("_FogEnd");
		ID_FogDensity 	= 	Shader.PropertyToID("_FogDensity");
		
	}

	private void RigChanged (CameraRigReferences.RigState state)
	{
		fog = AssetManager.MainCamera.GetComponent<Fog>();
	}	
	

	
	void Update () 
	{
		// The mode is read from the camera's Fog on every call, while the distances come from the
		// cached fog field. Linear maps to 0, exponential to 1 and exponential squared to 2; any
		// other mode writes nothing.
		switch (AssetManager.MainCamera.GetComponent<Fog>().fogMode)
		{
		case Fog.FogMode.Linear:
			SetValues(0);
			break;
		case Fog.FogMode.Exponential:
			SetValues(1);
			break;
		case Fog.FogMode.ExponentialSquared:
			SetValues(2);
			break;
		}


	}
	
	private void SetValues (int mode)
	{
		for (int i = 0; i < materials.Length; i++)
		{
			// Null slots are skipped, so an unassigned array entry does not stop the other
			// materials from being updated.
			if (materials[i] == null)
				continue;
			materials[i].SetInt(ID_FogMode, mode);
			materials[i].SetFloat(ID_FogStart, fog.fogStart);
			materials[i].SetFloat(ID_FogEnd, fog.fogEnd);
			materials[i].SetFloat(ID_FogDensity, fog.fogDensity);
			
		}
	}
}

/*
 * Lets the player pick up one object by clicking it through the player's raycaster. On a
 * successful click the gravity gun lets go, the pickup is destroyed and a set of renderers
 * dissolves over time. EventCompleted is set at that moment, which stops Update from accepting
 * further clicks. The dissolve keeps running on this component after the pickup is gone.
 */
using UnityEngine;
using System.Collections;

public class Level03Event10_KeyObject1 : EventBase 
{
	[SerializeField] private Rigidbody pickupObject;
	
	[SerializeField] private MeshRenderer[] objectsToDissolve;
	
	[SerializeField] private Shader dissolveShader;
	
	[SerializeField] private Texture2D sliceGuide;
	
	private PlayerRaycaster raycaster;
	private GravityGunSingular gravityGun;
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		raycaster = player.GetComponent<PlayerRaycaster>();
		// Looks up the first gravity gun in the scene, so only one is expected.
		gravityGun = Find.FirstInScene<GravityGunSingular>();
	}

	void Update ()
	{
		if(EventCompleted == false && raycaster.TryClickObject(pickupObject)) 
		{
			StartCoroutine(DissolveObjects());
			
			// Releases the gun's hold before the held pickup is destroyed.
			gravityGun.StopHoldingObject();
			
			Destroy(pickupObject.gameObject);
			
			EventCompleted = true;
		}
	}
	
	/// <summary>
	/// Waits 0.5 seconds and switches each renderer to the dissolve shader. It then raises _Amount
	/// from near 0 toward 1 over 3 seconds and finally destroys each dissolved object.
	/// </summary>
	IEnumerator DissolveObjects()
	{		
		yield return new WaitForSeconds(0.5f);
		
		foreach(MeshRenderer dissolveObject in objectsToDissolve) 
		{
			// Accessing material gives each renderer its own instance, so the shader swap affects
			// only these objects.
			dissolveObject.material.shader = dissolveShader;
			
			dissolveObject.material.SetTexture("_DissolveSrc", sliceGuide);
			dissolveObject.material.SetFloat("_Tile", 10.0f);
		}
		
		float timeSpent = 0;
		float timeToDissolve = 3.0f;
		
		while(timeSpent < timeToDissolve) 
		{
			timeSpent += Time.deltaTime;
			
			// With a 3-second span, 1.5 seconds in gives 0.5. On the last frame the value can pass
			// 1 slightly, for example 3.02 / 3 ≈ 1.007.
			float dissolveAmount = timeSpent/timeToDissolve;
			
			foreach(MeshRenderer dissolveObject in objectsToDissolve) 
			{
				dissolveObject.material.SetFloat("_Amount", dissolveAmount);
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log(">:D");
		
		foreach(MeshRenderer dissolveObject in objectsToDissolve) 
		{
			Destroy(dissolveObject.gameObject);
		}
	}
}

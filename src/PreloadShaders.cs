/*
 * After each scene load, waits one frame and then forces the scene's shaders to load by drawing a
 * quad with each one once into a small off-screen texture. It listens to SceneManager.sceneLoaded
 * only while enabled.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using SampleClassLibrary;

public class PreloadShaders : Singleton<PreloadShaders>
{
	[SerializeField]
	GameObject[] preloadPrefabs;
	void OnEnable(){
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	void OnDisable(){
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

    private void OnLevelFinishedLoading( UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Debug.Log("Preloading Shaders");
        StartCoroutine(StartPreloading());
    }

	IEnumerator StartPreloading(){
		// The first yield lets the newly loaded scene finish setting up before the scan.
		yield return null;

		Shader.WarmupAllShaders();

		GameObject[] gos = Resources.FindObjectsOfTypeAll<GameObject>();
		// FindObjectsOfTypeAll includes inactive objects, so every root object and its inactive
		// children are scanned, plus any assigned prefabs.
		GameObject[] toplevel = gos.Where(x => x.transform.parent == null).ToArray();

		if(preloadPrefabs != null) {
			toplevel = toplevel.Concat(preloadPrefabs).ToArray();
		}
		
		List<Shader> allShaders = new List<Shader>();
		int count = 0;
		for(int i=0;i<toplevel.Length;i++) {
			GameObject go = toplevel[i];
			if(go == null)
				continue;
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer r in renderers) {
				// Only renderers whose shared material has a main texture count; count tallies
				// such renderers, so a shader used several times is counted each time.
				if(r != null && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null) {
					allShaders.Add(r.sharedMaterial.shader);
					count++;
				}
			}
		}
		
		var distinctShaders = allShaders.Distinct();
		GameObject root = new GameObject("ShaderWarmup");
		// One quad per distinct shader, all under one root so they can be destroyed together.
		foreach(Shader shader in distinctShaders) {
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			go.transform.parent = root.transform;
			Material mat = new Material(shader);
			go.GetComponent<Renderer>().sharedMaterial = mat;
		}
		
		// A camera at (0,0,-10) aimed at the origin renders the quads once into a 32x32 texture
		// before the temporaries are destroyed.
		Camera warmupCamera = new GameObject("Shader Warmup Camera").AddComponent<Camera>();
		RenderTexture renderTexture = new RenderTexture(32,32, 0);
		warmupCamera.targetTexture = renderTexture;
		warmupCamera.transform.position = new Vector3(0,0,-10f);
		warmupCamera.transform.LookAt(Vector3.zero);
		warmupCamera.Render();
		Shader.WarmupAllShaders();
		Destroy(warmupCamera);
		Destroy(renderTexture);
		Destroy(root);
		System.GC.Collect(0);
		if(Debug.isDebugBuild)
			Debug.Log("PreloadShaders: Made " + count + " renderers preload their shaders");
	}
}

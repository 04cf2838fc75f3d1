/*
 * Shows a scripted flashback. Stage objects are hidden at startup behind a cloned per-stage
 * transparent material, and they are faded in and out on the first player entry or on enable,
 * depending on triggerType. A single stage fades in, deactivates firstStageObjects and fades out.
 * With several stages they run in order: the first removes firstStageObjects, and the last
 * activates finalStageObjects while it is visible. FadeSingle animates the shader values each
 * frame, and RevertEvent reruns Init so the flashback can play again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelDLC_Event_Generic_Flashback : EventBase 
{
	enum TriggerType { PlayerEnteredTriggerOnce, OnEnable }
	[SerializeField] private TriggerType triggerType = TriggerType.PlayerEnteredTriggerOnce;

	public Material flashbackMaterial;

	/// <summary>
	/// Set when RunEvent starts and cleared only by Init, so each trigger path starts the flashback
	/// at most once per initialization.
	/// </summary>
	private bool triggered = false;

	[SerializeField] private GameObject[] firstStageObjects;
	[SerializeField] private GameObject[] finalStageObjects;

	[Serializable] 
	public class FlashStage {
		public List<GameObject> objects = new List<GameObject>();
		public float objectFadeInTime = 1.0f;
		public float objectFadeOutTime = 1.0f;
		public List<PlayerAudioSource> audioSources = new List<PlayerAudioSource>();
	}

	[SerializeField] public List<FlashStage> flashes = new List<FlashStage>();

	private void Awake() {
		this.gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
		// Awake, not Start, so the stages are prepared before OnEnable can run the event.
		Init();
	}

	private void Init() {
		PrepareFlashStageMaterials();

		foreach(FlashStage stage in flashes) {
			foreach(GameObject o in stage.objects) {
				ToggleRendererIfExists(o, false);
				// Only the root renderer has its shadows turned off; child renderers keep their
				// setting.
				if(o.GetComponent<Renderer>()) o.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}

		if(finalStageObjects.Length > 0) 
			SetActive(finalStageObjects, false);

		// Clearing the flag lets a revert rerun the flashback; each Init also clones fresh stage
		// materials.
		triggered = false;
	}

	private void PrepareFlashStageMaterials() {
		//give each stage it's own instance of the material so we can adjust fade values etc. per stage
		foreach(FlashStage stage in flashes) {
			// Every object in the stage shares this one instance, so a fade on any of them changes
			// all of that stage's objects at once.
			Material stageMaterial = Instantiate(flashbackMaterial);
			stageMaterial.name = stageMaterial.name + (flashes.IndexOf(stage));
			stageMaterial.SetFloat("_Alpha", 0.0f);

			foreach(GameObject o in stage.objects) {

				ToggleColliderIfExists(o, false);

				//main renderer
				if(o.GetComponent<Renderer>()) {
					// Keeps the renderer's slot count but puts the stage material in every slot.
					Material[] mats = new Material[o.GetComponent<Renderer>().sharedMaterials.Length];
					for(int i = 0; i < mats.Length; i++) {
						 mats[i] = stageMaterial;
					}
					o.GetComponent<Renderer>().sharedMaterials = mats;
				}

				//render all mesh renderers in child objects
				foreach(MeshRenderer mr in o.GetComponentsInChildren<MeshRenderer>())  {
					Material[] meshMats = new Material[mr.sharedMaterials.Length];
					for(int i = 0; i < meshMats.Length; i++) {
						meshMats[i] = stageMaterial;
					}
					mr.sharedMaterials = meshMats;
				}
			}
		}
	}

	
	protected override void OnEnable() {
		base.OnEnable();
		if(triggerType == TriggerType.OnEnable && !triggered) StartCoroutine(RunEvent());
	}

	protected override void PlayerEnteredTriggerOnce() {
		base.PlayerEnteredTriggerOnce();
		if(triggerType == TriggerType.PlayerEnteredTriggerOnce && !triggered) StartCoroutine(RunEvent());
	}

	private IEnumerator RunEvent() {
		triggered = true;

		// A single stage is started without waiting for it. With more stages, each one finishes
		// before the next starts. An empty list does nothing beyond setting triggered.
		if(flashes.Count == 1) {
			StartCoroutine(RunFlashStage_NiceFadeWithTransparentMaterial(flashes[0], true));
			yield return null;
		} else {
			foreach(FlashStage flashStage in flashes) {
				yield return StartCoroutine(RunFlashStage_NiceFadeWithTransparentMaterial(flashStage));
			}
		}
	}

	private IEnumerator RunFlashStage_NiceFadeWithTransparentMaterial(FlashStage flash, bool isOnlyOneFlashStageHereOkay = false) {
		if(flash.audioSources.Count > 0) {
			for(int i = 0; i < flash.audioSources.Count; i++) {
				PlayerAudioSource audio = flash.audioSources[i];
				if(audio != null) audio.NewRandomizedClipAndPlay();
			}
		}

		// Same steps as the first-stage branch below; a lone stage takes this path and returns
		// before the final-stage swap.
		if(isOnlyOneFlashStageHereOkay) {
			foreach(GameObject o in flash.objects) {
				ToggleRendererIfExists(o, true);
				StartCoroutine(FadeSingle(o, flash.objectFadeInTime, 1, false, true));
			}

			yield return new WaitForSeconds(flash.objectFadeInTime);

			if(firstStageObjects.Length > 0) SetActive(firstStageObjects, false);

			yield return new WaitForSeconds(0.1f);

			foreach(GameObject o in flash.objects) {
				StartCoroutine(FadeSingle(o, flash.objectFadeOutTime, -1, true, true));
			}

			yield return new WaitForSeconds(flash.objectFadeOutTime);

			yield break;

		}

		// IndexOf finds the first matching entry, so a stage listed twice is treated as being at
		// its first position.
		int id = flashes.IndexOf(flash);
		bool isFirstFlash = (id == 0);
		bool isLastFlash = (id == flashes.Count - 1);

		//fade in rendering for objects in this stage

		//this is the first flash
		//flash fade in, flash fade out
		//dissolve firstStageObjects only
		if(isFirstFlash) {
			foreach(GameObject o in flash.objects) {
				ToggleRendererIfExists(o, true);
				StartCoroutine(FadeSingle(o, flash.objectFadeInTime, 1, false, true));
			}

			yield return new WaitForSeconds(flash.objectFadeInTime);

			if(firstStageObjects.Length > 0) SetActive(firstStageObjects, false);

			yield return new WaitForSeconds(0.1f);

			foreach(GameObject o in flash.objects) {
				StartCoroutine(FadeSingle(o, flash.objectFadeOutTime, -1, true, true));
			}
			
			yield return new WaitForSeconds(flash.objectFadeOutTime);

		} else {
			//normal flash: fade in, fade out and disable object before the next flash
			if(!isLastFlash) {
				foreach(GameObject o in flash.objects) {
					ToggleRendererIfExists(o, true);
					StartCoroutine(FadeSingle(o, flash.objectFadeInTime));
				}

				yield return new WaitForSeconds(flash.objectFadeInTime);

				foreach(GameObject o in flash.objects) {
					StartCoroutine(FadeSingle(o, flash.objectFadeOutTime, -1, true));
				}

				yield return new WaitForSeconds(flash.objectFadeOutTime);
			}
			

		}

		//this is the last flash: flash fade in, swap to the finalStageObjects, flash fade out
		if(isLastFlash && finalStageObjects.Length > 0) {
			foreach(GameObject o in flash.objects) {
				ToggleRendererIfExists(o, true);
				StartCoroutine(FadeSingle(o, flash.objectFadeInTime, 1, false, true));
			}

			yield return new WaitForSeconds(flash.objectFadeInTime);

			SetActive(finalStageObjects, true);

			foreach(GameObject o in flash.objects) {
				StartCoroutine(FadeSingle(o, flash.objectFadeOutTime, -1, true, true));
			}
			
			yield return new WaitForSeconds(flash.objectFadeOutTime);
		}
	}

	/// <summary>
	/// The collider is turned on at the start of either direction and turned off again only when
	/// disableOnFinish is set.
	/// </summary>
	private IEnumerator FadeSingle(GameObject o, float duration, int direction = 1, bool disableOnFinish = false, bool fadeEmissionAlso = false) {
		ToggleColliderIfExists(o, true);

		//shader transition
		float timeSpent = 0.001f;
		Renderer r = o.GetComponent<Renderer>();
		while(timeSpent < duration) {
			timeSpent += Time.deltaTime;
			// With direction 1, ratio runs from near 1 down to 0, so alpha = SmoothStep(1, 0,
			// ratio) rises from 0 to 1; direction -1 flips this into a fade from 1 to 0. Halfway,
			// ratio 0.5 gives alpha 0.5. On the last frame ratio can pass the 0 to 1 range, but
			// SmoothStep clamps it, so the end value is exact.
			float ratio = 1.0f - (timeSpent / duration);
			if(direction == -1) ratio = 1.0f - ratio;

			if(r != null) {
				for(int i = 0; i < r.sharedMaterials.Length; i++) {
					Material mat = r.sharedMaterials[i];
					mat.SetFloat("_Alpha", Mathf.SmoothStep(1.0f, 0.0f, ratio));
					if(fadeEmissionAlso) {
						// Emission multiplier goes from 1 at ratio 1 to 2 at ratio 0, and fresnel
						// power goes from 1 to 0. A fade-in therefore ends at emission 2 and
						// fresnel 0, and a fade-out ends at 1 and 1.
						mat.SetFloat("_EmissionMultiplier", Mathf.SmoothStep(2.0f, 1.0f, Mathf.SmoothStep(0.0f, 1.0f, Mathf.SmoothStep(0.0f, 1.0f, ratio))));
						mat.SetFloat("_FresnelPower", Mathf.SmoothStep(0.0f, 1.0f, ratio));
					}
				}

			}

			yield return new WaitForEndOfFrame();
		}

		if(disableOnFinish) {
			ToggleRendererIfExists(o, false);
			ToggleColliderIfExists(o, false);
		}

		yield return null;
	}

	private void ToggleColliderIfExists(GameObject obj, bool state) {
		if(obj.GetComponent<Collider>()) {
			obj.GetComponent<Collider>().enabled = state;
		}
	}

	private void ToggleRendererIfExists(GameObject obj, bool state) {
		if(obj.GetComponent<Renderer>()) {
			obj.GetComponent<Renderer>().enabled = state;
		}
	}

	//only enable if GameObject exists in Inspector
	private void SetActive(IEnumerable<GameObject> gameObjects, bool enabled) {
		foreach(GameObject o in gameObjects) 
			if(o) o.SetActive(enabled);
	}

	protected override void RevertEvent() {
		// Rebuilds the hidden starting state, including new material clones, and clears triggered.
		// firstStageObjects already deactivated are not reactivated here.
		Init();
	}
}

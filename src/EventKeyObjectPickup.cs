/*
 * Runs a key-object pickup event: once the player clicks the key object, the item goes into the
 * inventory and the imagination effect fades away over fadeDuration seconds. Lights, objects,
 * audio and ambience are then switched to their post-pickup state. OnEnable sets the starting
 * state, Update waits for the click, OnPickedUpKeyObject starts the fade coroutine and applies the
 * state changes through CompleteEvent, and RevertEvent puts everything back. Several steps write
 * to shared materials, so the code sets them back to their neutral values when the fade ends and
 * on revert, because those materials are shared with every other renderer that uses them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventKeyObjectPickup : EventBase
{
	[SerializeField]
	private float fadeDuration = 2f;

	[SerializeField]
	private List<Light> lightsFadeDown = new List<Light>();
	[SerializeField]
	private List<Light> lightsFadeUp = new List<Light>();

	[SerializeField]
	private GameObject keyObject;
	[SerializeField]
	private Light keyObjectLight;
	[SerializeField]
	private TriggerImaginationVolume imaginationVolume;
	[SerializeField]
	private Renderer imaginationField;
	[SerializeField]
	private GameObject momWithImaginationShader;
	[SerializeField]
	private MeshRenderer[] disableWithImaginationShader;
	[SerializeField]
	private GameObject[] disableInstant;
	[SerializeField]
	private GameObject[] enableInstant;
	[SerializeField]
	private GameObject[] interactableObjects;

	[SerializeField]
	private PlayerAudioSource[] audioSourcesToPlay;
	[SerializeField]
	private PlayerAudioSource[] audioSourcesToStop;
	[SerializeField]
	private AmbiencePlayer[] AmbiencePlayersToPlay;
	[SerializeField]
	private AmbiencePlayer[] AmbiencePlayersToStop;

	/// <summary>
	/// Set in OnEnable from the player that the base class provides, and used by Update for every
	/// click test.
	/// </summary>
	private PlayerRaycaster raycaster;

	/// <summary>
	/// Shared material of the Mom_Mesh child. It stays null when there is no mom object, so every
	/// use checks it first.
	/// </summary>
	private Material momImaginationMaterial;

	[SerializeField]
	private InventoryItem inventoryItem = InventoryItem.Level1Fragment;

	/// <summary>
	/// Calls the base OnEnable first, because it must set player before the raycaster lookup at the
	/// end. The lights that fade up start at zero intensity, and the mom dissolve is reset to 0 so
	/// she is fully visible.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable ();
        foreach (Light light in lightsFadeUp)
        {
            if (light != null)
            {
                light.GetComponent<Animation>().Play("LightIntensityZero");
            }
        }

        if (momWithImaginationShader)
        {
            // Needs a child named Mom_Mesh that has a Renderer, or this line throws.
            momImaginationMaterial = momWithImaginationShader.transform.Find("Mom_Mesh").GetComponent<Renderer>().sharedMaterial;
            momImaginationMaterial.SetFloat("_DissolveAmount", 0);
        }
		
		raycaster = player.GetComponent<PlayerRaycaster> ();
	}

	private void Update ()
	{
        // The EventCompleted check lets the pickup fire only once, until RevertEvent clears the
        // flag. keyObject must have a Rigidbody.
        if (!EventCompleted && raycaster.TryClickObject(keyObject.GetComponent<Rigidbody>()))
        {
            OnPickedUpKeyObject();
            EventCompleted = true;
        }
	}

	/// <summary>
	/// The inventory item and the analytics event belong only to a real pickup. AutoComplete skips
	/// this method and only applies the end state.
	/// </summary>
	private void OnPickedUpKeyObject ()
	{
		Inventory.AddItem (inventoryItem);
		if (analytics.fireEventOnEnter)
			AnalyticsEvent ();
		StartCoroutine (FadeImaginationAway ());
		AssetManager.CameraBehaviour.FadeCameraTo (Color.white, 0f, 0, 0.2f, iTween.EaseType.easeInOutQuad);
		AssetManager.CameraBehaviour.FadeCameraTo (Color.white, 3f, 0.025f, 0, iTween.EaseType.easeInOutQuad);
        foreach (Light upLight in lightsFadeUp)
        {
            if (upLight != null)
            {
                upLight.GetComponent<Animation>().Play("LightIntensityFadeUp");
            }
        }
		foreach (PlayerAudioSource source in audioSourcesToPlay) {
			if (source != null) {
				AudioManager.CheckAndPlay(source);
			}
		}
		CompleteEvent ();
	}

	/// <summary>
	/// Applies the post-pickup world state at once: it hides the key, turns the listed objects into
	/// physics pickups, swaps objects on and off, and switches audio and ambience. Null entries in
	/// any array are skipped.
	/// </summary>
	private void CompleteEvent ()
	{
		keyObject.SetActive (false);
		foreach (GameObject obj in interactableObjects) {
			if (obj != null) {
				// Each interactable object needs a MultiTag and a Rigidbody. Turning off
				// isKinematic and waking the body lets it fall or settle right away, without
				// waiting for a collision.
				obj.GetComponent<MultiTag> ().tags = Tag.GravityGunPickup;
				obj.GetComponent<Rigidbody> ().isKinematic = false;
				obj.GetComponent<Rigidbody> ().WakeUp ();
			}
		}
		foreach (GameObject obj in disableInstant) {
			if (obj != null) {
				obj.SetActive (false);
			}
		}
		foreach (GameObject obj in enableInstant) {
			if (obj != null) {
				obj.SetActive (true);
			}
		}
		foreach (PlayerAudioSource source in audioSourcesToStop) {
			if (source != null) {
				source.StopAll (false);	
			}
		}
		foreach (AmbiencePlayer player in AmbiencePlayersToPlay) {
			if (player != null) {
				player.Activate ();
			}
		}
		foreach (AmbiencePlayer player in AmbiencePlayersToStop) {
			if (player != null) {
				player.Deactivate ();	
			}
		}
	}

	/// <summary>
	/// Gives the end state of FadeImaginationAway with no animation, for AutoComplete. It turns off
	/// the volume's collider rather than calling ExitedVolume.
	/// </summary>
	private void RemoveImaginationInstantly ()
	{
		imaginationVolume.GetComponent<Collider> ().enabled = false;
		foreach (Renderer render in disableWithImaginationShader) {
			if (render != null) {
				render.transform.gameObject.SetActive (false);
			}
		}
		imaginationField.GetComponent<Renderer> ().enabled = false;
		if (momWithImaginationShader) {
			momWithImaginationShader.SetActive (false);
		}
	}

	/// <summary>
	/// Each frame, ratio = 1 - timeSpent / fadeDuration. With fadeDuration 2, at timeSpent 1 the
	/// effect multiplier is 0.5 and the dissolve is 0.5. The last frame can overshoot, for example
	/// 2.02 gives a ratio of -0.01.
	/// </summary>
	IEnumerator FadeImaginationAway ()
	{
		float timeSpent = 0.01f;
		while (timeSpent < fadeDuration) {
			timeSpent += Time.deltaTime;
			float ratio = 1 - (timeSpent / fadeDuration);
			// Only the first renderer's material drives the fade, so the array needs at least one
			// element.
			disableWithImaginationShader [0].sharedMaterial.SetFloat ("_EffectMul", ratio);
			imaginationField.transform.GetComponent<Renderer> ().sharedMaterial.SetFloat ("_EffectMul", ratio);
			if (momImaginationMaterial) {
				momImaginationMaterial.SetFloat ("_DissolveAmount", 1 - ratio);
			}
			// Light intensities are multiplied, not set, so the ratios compound. Two frames at 0.9
			// and then 0.8 leave 0.72 of the starting intensity.
			keyObjectLight.intensity *= ratio;
			foreach (Light light in lightsFadeDown) {
				light.intensity *= ratio;
			}
			yield return new WaitForEndOfFrame ();
		}
		imaginationVolume.ExitedVolume ();
		imaginationVolume.enabled = false;
		foreach (Renderer render in disableWithImaginationShader) {
			if (render != null) {
				render.transform.gameObject.SetActive (false);
			}
		}
		imaginationField.GetComponent<Renderer> ().enabled = false;
		if (momWithImaginationShader) {
			momWithImaginationShader.SetActive (false);
		}
		// Sets the shared materials back to their neutral values so that other users of those
		// materials don't keep the faded look.
		imaginationField.transform.GetComponent<Renderer> ().sharedMaterial.SetFloat ("_EffectMul", 1);
		disableWithImaginationShader [0].sharedMaterial.SetFloat ("_EffectMul", 1);
		if (momImaginationMaterial) {
			momImaginationMaterial.SetFloat ("_DissolveAmount", 0);
		}
	}

	/// <summary>
	/// Puts back the state from before the pickup and clears EventCompleted, so Update can detect a
	/// new click. The fade-up lights go back to zero intensity.
	/// </summary>
	protected override void RevertEvent ()
	{
		keyObject.SetActive (true);
		imaginationVolume.GetComponent<Collider> ().enabled = true;
		imaginationField.GetComponent<Renderer> ().enabled = true;
		imaginationField.transform.GetComponent<Renderer> ().sharedMaterial.SetFloat ("_EffectMul", 1);
		disableWithImaginationShader [0].sharedMaterial.SetFloat ("_EffectMul", 1);
		if (momImaginationMaterial) {
			momImaginationMaterial.SetFloat ("_DissolveAmount", 0);
		}
		if (momWithImaginationShader) {
			momWithImaginationShader.SetActive (true);
		}
		foreach (MeshRenderer render in disableWithImaginationShader) {
			if (render != null) {
				render.transform.gameObject.SetActive (true);
			}
		}
		foreach (GameObject obj in disableInstant) {
			if (obj != null) {
				obj.SetActive (true);
			}
		}
		foreach (GameObject obj in enableInstant) {
			if (obj != null) {
				obj.SetActive (false);
			}
		}
        foreach (Light upLight in lightsFadeUp)
        {
            if (upLight != null)
            {
                upLight.GetComponent<Animation>().Play("LightIntensityZero");
            }
        }
		EventCompleted = false;
	}

	/// <summary>
	/// Order: CompleteEvent first, then the instant removal of the imagination effect.
	/// </summary>
	public void AutoComplete ()
	{
		CompleteEvent ();
		RemoveImaginationInstantly ();
	}
}

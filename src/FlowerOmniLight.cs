/*
 * Lights a flower's point light and emissive glow when the player comes within its detection
 * range, and dims both after the player leaves. Awake records the light's authored range and the
 * material's emission multiplier as the maxima that the fades interpolate toward. A triggered
 * flower boosts the flowers inside its light range. After a short delay, each boosted flower uses
 * the larger detection range, so lighting can spread from flower to flower.
 */
using UnityEngine;

public class FlowerOmniLight : MonoBehaviour {
	private Light lightSource;
	private Material glowMaterial;
	private float lightRange;
	public float DetectionRange = 2f;
	public float DetectionRangeBoosted = 4f;
	private float fullGlow;
	private bool fadeUp;

	private float boostDelay;
	private bool boosted;
	public bool StayOn;
	public bool AlwaysOn;
	public bool Boosted {
		get { return boosted; }
		// Turning the boost on starts a 0.4 s countdown, run down in Update, before this flower
		// can trigger. Turning it off clears the countdown.
		set { boostDelay = value ? .4f: 0; boosted = value; }
	}

	public PlayerAudioSource audioOn;

	void Awake () {
		lightSource = GetComponentInChildren<Light> ();
		glowMaterial = GetComponent<MeshRenderer> ().material;
		lightRange = lightSource.range;

		fullGlow = glowMaterial.GetFloat ("_EmissionMul");
	}
	
	// Update is called once per frame
	void Update () {
		if (AlwaysOn) {
			return;
		}

		Vector3 playerPosition = AssetManager.Player.transform.position;

		var detectionRange = Boosted? DetectionRangeBoosted : DetectionRange;
		
		#region Detect player and enable flower lights
		if (boostDelay > 0) {
			boostDelay -= Time.deltaTime;
		}

		// This fires only on entering range, because fadeUp stays true while the player remains,
		// so the sound and the boosting run once per approach.
		if (boostDelay <= 0 && Vector3.Distance (playerPosition, transform.position) < detectionRange && !fadeUp) {
			fadeUp = true;
			lightSource.enabled = true;

			if(audioOn) audioOn.NewRandomizedClipAndPlay(false);

			// The self-check fails here, so this flower also boosts itself if it is not already
			// boosted. Flowers that are already boosted are skipped, so their delay is not
			// restarted.
			foreach (var light in FindObjectsOfType<FlowerOmniLight>()) {
				if(!light.Boosted && Vector3.Distance(transform.position, light.transform.position) < lightRange) {
					light.Boosted = true;
				}
			}

		} else if (!StayOn && Vector3.Distance (playerPosition, transform.position) > detectionRange && fadeUp) {
			fadeUp = false;
			Boosted = false;
		}
		#endregion

		if (fadeUp) {
			// The range grows at 2 units/s. For example, with lightRange 4 it reaches full in 2 s,
			// and at range 1 the glow is 0.25 of fullGlow.
			if (lightSource.range >= lightRange) {
				lightSource.range = lightRange;
			} else {
				lightSource.range += 2.0f * Time.deltaTime;

				// Fade light through shader as well
				float newGlow = Mathf.InverseLerp (0, lightRange, lightSource.range);
				SetMaterialGlow(Mathf.Lerp(0, fullGlow, newGlow));
			}
		} else {
			// The range shrinks at 0.5 units/s. An untriggered flower starts at full range, so a
			// range of 4 takes 8 s to reach zero before the light is disabled.
			if (lightSource.range <= 0.0f) {
				lightSource.range = 0;
				lightSource.enabled = false;
			} else {
				lightSource.range -= .5f * Time.deltaTime;
				// Fade light through shader as well
				float newGlow = Mathf.InverseLerp (0, lightRange, lightSource.range);
				SetMaterialGlow(Mathf.Lerp(0, fullGlow, newGlow));
			}
		}
	}

	void SetMaterialGlow (float value) {
		glowMaterial.SetFloat ("_EmissionMul", value);
	}
}

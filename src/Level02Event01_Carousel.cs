/*
 * Once the carousel owl is picked up, or CompleteEventImmediately runs, the script swaps the
 * carousel audio and starts spinning the carousel rigidbody. FixedUpdate grows the speed
 * geometrically toward the maximum on every physics step, whether or not the player is near. It
 * only applies the rotation while the player is inside the culling radius.
 */
using UnityEngine;

public class Level02Event01_Carousel : MonoBehaviour
{
	private bool eventCompleted = false;
	private Transform player;

	[SerializeField] private Rigidbody carouselRB;
	[SerializeField] private PlayerAudioSource carouselGroan;
	[SerializeField] private PlayerAudioSource carouselBumpy;
	[SerializeField] private AmbiencePlayer carouselSmooth;
	[SerializeField] private AmbiencePlayer audioAmbOff;
	[SerializeField] private GameObject audioTriggersOff;
	[SerializeField] private ClickableInventoryItem carouselOwl;

	[SerializeField] private float carouselSpeed = 0.01f;
	[SerializeField] private float carouselMaxSpeed = 1.0f;
	[SerializeField] private float carouselAccelerationMultiplier = 1.015f;

	[SerializeField] private float minPlayerDistanceForCulling = 11f;

	void Start()
	{
		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);

		player = AssetManager.Player.transform;
		carouselOwl.OnItemPickup += (item) =>
		{
			ActivateCarousel();
		};

		LocalizationManager.SetHint("Hint");
		LocalizationManager.SetLevel("Level02");
	}

	void FixedUpdate()
	{
		if (!eventCompleted)
		{
			return;
		}
		if (carouselSpeed < carouselMaxSpeed)
		{
			// With the defaults, 0.01 × 1.015 per step reaches 1.0 after about 310 physics steps,
			// since ln(100)/ln(1.015) ≈ 309.
			carouselSpeed = carouselSpeed * carouselAccelerationMultiplier;
		}
		// The last multiply can overshoot, for example 0.995 × 1.015 ≈ 1.01, so the clamp pins the
		// speed to the maximum.
		carouselSpeed = Mathf.Clamp(carouselSpeed, 0, carouselMaxSpeed);

        // carouselSpeed is used as degrees turned per physics step about world up.
        Quaternion deltaRotation = Quaternion.AngleAxis(carouselSpeed, Vector3.up);

        if (!IsPlayerCloseToCarousel())
		{
			return;
		}
		carouselRB.MoveRotation(carouselRB.rotation * deltaRotation);
    }

	private bool IsPlayerCloseToCarousel()
	{
		// Comparing squared distances avoids a square root; the default radius of 11 is compared
		// as 121.
		float distanceSquare = player.position.DistanceSquared(carouselRB.position);
		float minDistanceSquare = minPlayerDistanceForCulling * minPlayerDistanceForCulling;

		return distanceSquare < minDistanceSquare;
	}

	private void PlayCarouselSounds()
	{ 
	    AudioManager.CheckAndPlay(carouselGroan);
		audioAmbOff.Deactivate();
		audioTriggersOff.SetActive(false);
		carouselSmooth.Activate();
		carouselBumpy.FadeDownAll(5f, 0f, true);
	}

	private void ActivateCarousel()
	{
		eventCompleted = true;
		PlayCarouselSounds();
	}

	public void CompleteEventImmediately()
	{
		// The owl is picked up first, then the carousel is activated directly.
		carouselOwl.PickUp();
		ActivateCarousel();
	}
}

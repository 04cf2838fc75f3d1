/*
 * Tracks player health kept on the main camera's CameraFX, applying fall damage, regeneration and
 * an aggro flag. OnEnable caches that CameraFX and the player's CharacterMotor and subscribes to
 * the motor's left-ground and landed events. Leaving the ground records a start position, and
 * landing measures the drop against it. Update runs the lethal-fall check, the aggro flag and
 * regeneration only while the CameraFX reference is set. Every health loss goes through
 * AfflictDmg.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Obvaria/Camera/Character CameraFX")]
public class CharacterCameraFX : MonoBehaviour {

	#region Privates

	/// <summary>
	/// Lets the next landing above the damage height pass without damage, then clears itself. The
	/// startup flag is checked first, so this flag is only consumed once that flag is already off.
	/// </summary>
	public bool ignoreFallDmgOnce;
	/**
	 * A reference to the CameraFX object of the camera.
	 */
	private CameraFX fx;

	/**
	 * Use CharacterMotor to monitor character status.
	 */
	private CharacterMotor characterMotor;

	/**
	 * To know when to regen health
	 */
	private float timeToRegen;

	/**
	 * Fall Dmg variables
	 */
	private float fallVelocity;
	/// <summary>
	/// Together with fallVelocity, holds the previous frame's state; FallDamage reads both before
	/// refreshing them at its end.
	/// </summary>
	bool isGrounded = true;
	float inAirTime;

	private Vector3 jumpStartPos = new Vector3();
	private Vector3 jumpHitPos = new Vector3();

	#endregion

	#region Settings

	/**
	 * Set if fall dmg is used or not.
	 * Velocity required to take dmg: -4.5
	 * Time in air required to take dmg = 1s
	 */
	public bool useFallDmg = true;
	public float minVelocityBeforeTakingDmg = -4.5f;
	public float minInAirTimeBeforeTakingDmg = 1f;
	public float fallDistanceBeforeDmg = 2f;
	public float fallDistanceBeforeDeath = 4f;
	
	/**
	 * Regen of health.
	 * Amount of sec between regens
	 */
	public bool useRegen = true;
	public float timeBetweenRegen = 1.0f;
	public int amountToRegen = 1;
	public bool shouldDamageAffectRegen = true;
	public float waitBeforeRegenAfterDmg = 5f;

	/**
	 * Set the attack damage
	 */
	public bool useAttackDmg = true;
	public int attackDmgAmount = 10;

	[HideInInspector]
	public List<GameObject> aggroedEnemies = new List<GameObject>();

	#endregion

	#region Events

	void characterMotor_CharacterLanded( float timeSpentInAir, Vector3 playerVelocity)
	{
		if (SpawnManager.IsDead || SpawnManager.GodMode || characterMotor == null || !useFallDmg)
			return;

		jumpHitPos = characterMotor.transform.position;
		// A drop gives a positive height. Example: start at y 10 and land at 6.5 for 3.5; minus
		// the default 2 leaves 1.5, floored to 150 damage. Damage of 15 or less is dropped, so
		// with defaults a fall must reach about 2.16 m to hurt.
		var fallheight = jumpStartPos.y - jumpHitPos.y;

		if (fallheight <= fallDistanceBeforeDmg)
			return;

        // Cleared here by the first qualifying landing, or by Update 2 s after level load.
        if (ignoreDmgOnStartup) { ignoreDmgOnStartup = false; return; }

		if (ignoreFallDmgOnce)
		{
			ignoreFallDmgOnce = false;
			return;
		}

		var dist = fallheight-fallDistanceBeforeDmg;
		var dmg = Mathf.FloorToInt(dist*100);
		Debug.Log("Hit ground at "+characterMotor.transform.position+" after falling "+fallheight+" meters. Ouch!");
		if(dmg>15)
		{
			Debug.Log("Fall Dmg: "+dmg);
			AfflictDmg(dmg);
		}

		// Reached after any landing above the damage height that no flag skipped, whether or not
		// damage was dealt.
		if (!CrawlingController.IsCrawling)
		{
			//On player landed from falling
			KidController kc = GetComponent<KidController>();
			kc.Crawling.TryStartCrawling();
		}
	}

	void characterMotor_CharacterLeftGround()
	{
		// When this check fails, jumpStartPos keeps its older value, which later landings and
		// FallDamage still measure from.
		if (!SpawnManager.IsDead && characterMotor && useFallDmg)
		{
			jumpStartPos = characterMotor.transform.position;
		}
	}

	void Awake()
	{
		Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
	}

	void RigChanged(CameraRigReferences.RigState state)
	{
		fx = AssetManager.MainCamera.gameObject.GetComponent<CameraFX>();
	}

	void OnEnable()
	{

		fx = AssetManager.MainCamera.gameObject.GetComponent<CameraFX>();
		characterMotor = AssetManager.Player.GetComponent<CharacterMotor>();
		characterMotor.CharacterLeftGround += characterMotor_CharacterLeftGround;
		characterMotor.CharacterLanded += characterMotor_CharacterLanded;
	}

	void OnDisable()
	{
		characterMotor.CharacterLeftGround -= characterMotor_CharacterLeftGround;
		characterMotor.CharacterLanded -= characterMotor_CharacterLanded;
	}

    bool ignoreDmgOnStartup = true;
	void Update()
	{
        if (ignoreDmgOnStartup && Time.timeSinceLevelLoad > 2.0f)
        {
            ignoreDmgOnStartup = false;
        }

		if(fx)
		{
			FallDamage();
			Aggro();
			HealthRegeneration();
		}
	}

	#endregion

	#region API
	
	public int GetHealth(){
		return fx.health;
	}
	
	/**
	 * Set the amount of health remaining.
	 */
	public void SetHealth(int value)
	{
		fx.health = value;
	}
	
	/**
	 * Reset the heatlh to max.
	 */
	public void ResetHealth()
	{
		fx.health = fx.maxHealth;
	}

	/**
	 * Remove health from the character
	 */
	public void AfflictDmg(int amount=0)
	{
		// With this off, every health loss is blocked, fall damage included, since both the
		// landing and lethal-fall paths call here. Zero means attackDmgAmount, and a negative
		// amount raises health, as the debug heal key uses.
		if(!useAttackDmg)
			return;

		if (amount == 0)
			amount = attackDmgAmount;

		fx.isHit = !fx.isHit;

		fx.health -= amount;

		if (fx.health <= 0) 
		{
			fx.health = 0;
			SpawnManager.getInstance.KillPlayer();
		}

        if(shouldDamageAffectRegen)
        {
            // Any call, healing included, pushes the next regeneration tick this many seconds out.
            timeToRegen = Time.time + waitBeforeRegenAfterDmg;
        }
	}
	
	#endregion



	#region Debugging
	
	/**
	 * Debugging
	 */
	private void Click()
	{
		if(Input.GetKeyDown(KeyCode.X))
		{
			AfflictDmg(fx.maxHealth);
		}
		else if(Input.GetKeyDown(KeyCode.Z))
		{
			fx.health = fx.maxHealth;
		}
		else if (Input.GetKeyDown(KeyCode.C)) 
		{
			int dmg = Mathf.CeilToInt(fx.maxHealth*0.1f);
			AfflictDmg(dmg);
		}
        else if (Input.GetKeyDown(KeyCode.F))
		{
			int heal = Mathf.CeilToInt(fx.maxHealth*0.1f);
			AfflictDmg(-heal);
		}
	}
	
	#endregion
	
	#region "Overridables"

    private void HealthRegeneration()
	{
		if(!useRegen)
			return;

		// timeToRegen is the earliest time of the next tick; a tick adds amountToRegen capped at
		// the maximum, so 98 of 100 with an amount of 5 becomes 100.
		if(Time.time >= timeToRegen && fx.health < fx.maxHealth)
		{
            timeToRegen = Time.time + timeBetweenRegen;

            if(fx.health + amountToRegen <= fx.maxHealth)
            {
                fx.health += amountToRegen;
            }
            else
            {
                fx.health = fx.maxHealth;
            }
		}
	}

	private void FallDamage()
	{
		//Prerequisites.
		if(characterMotor == null || !useFallDmg)
			return;
		
		if(SpawnManager.IsDead || SpawnManager.GodMode)
		{
			inAirTime = 0;
			fallVelocity = 0;
			return;
		}

		if(!isGrounded)
		{
			inAirTime += Time.deltaTime;

			float inAirDist = jumpStartPos.y - characterMotor.transform.position.y;

			// With defaults this needs over 1.4 s in the air, fallVelocity below -4.5 and a drop
			// of more than 4 m from jumpStartPos; it then deals the full maximum health as damage.
			if(inAirTime > minInAirTimeBeforeTakingDmg+0.4f && fallVelocity < minVelocityBeforeTakingDmg && inAirDist > fallDistanceBeforeDeath)
			{				
				AfflictDmg(fx.maxHealth);
				Debug.Log("Deadly velocity");
			}
		}
		else 
		{
			if(inAirTime > 0)
				inAirTime = 0;
		}

		fallVelocity = characterMotor.PlayerVelocity.y;
		isGrounded = characterMotor.IsGrounded;
	}

	private void Aggro()
	{
		fx.haveAggro = (aggroedEnemies.Count >0);
	}

	#endregion
}

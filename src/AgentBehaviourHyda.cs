/*
 * Hurts and then kills the player by squared distance each frame while the target is the player's
 * rigidbody. Between fatalDistance and harmfulDistance it deals damage at most once per
 * timeBetweenDamageTaken. Within fatalDistance, or when a hit would empty health, Kill sets the
 * animator's "Kill" bool and MovePlayer pulls the player onto killBone until that bool clears.
 * MsgPlayerHasBeenKilled deals the killing damage and starts ResetPlayerAfterDeath, which clears
 * "Kill" after 1.5 seconds and restores physics, camera and movement. Aggro callbacks set
 * haveAggro and toggle the agent's ignoreStuck.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Obvaria/AI/Behaviours/Hyda")]
public class AgentBehaviourHyda : AgentCoreBehaviour {
	
    public bool despawnOnEndPositionReached;
    public bool harmless = false;
    private bool haveAggro = false;
    private bool isAttacking = false;
    /// <summary>
    /// Holds the agent's ignoreStuck value from before aggro so StopAggroTarget can put it back.
    /// </summary>
    private bool wasAgentIgnoreStuck = false;
    AgentMecanimHyda mecanim;

    /// <summary>
    /// Both distances are compared with the squared distance, so the defaults 6 and 2 take effect
    /// at about 2.45 and 1.41 world units.
    /// </summary>
    public float harmfulDistance = 6;
    public float fatalDistance = 2;

    public float timeBeforeDeath = 3f;
    public float timeBetweenDamageTaken = 1f;
    private float nextDamageTime = -1f;

    [SerializeField]
    PlayerAudioSources audioSources;

    [System.Serializable]
    private class PlayerAudioSources
    {
        public PlayerAudioSource audioHydaAggro;
        public PlayerAudioSource audioHydaAttack;
        public PlayerAudioSource audioHydaKill;
        public PlayerAudioSource audioHydaIdle;
        public PlayerAudioSource audioHydaRise;
        public PlayerAudioSource rightFoot;
        public PlayerAudioSource leftFoot;
    }

    public GameObject killBone;

    public void Awake()
    {
        base.Awake();

        mecanim = gameObject.GetComponent<AgentMecanimHyda>();
    }

    public void Update()
    {
        base.Update();

        // Nothing runs while the player is dead, when harmless is set, or when the target is
        // anything but the player's rigidbody.
        if (SpawnManager.IsDead || harmless || target == null || target != AssetManager.Player.GetComponent<Rigidbody>())
            return;

        float sqrDist = gameObject.transform.position.DistanceSquared(AssetManager.Player.transform.position);

        // Leaving harmful range mid-attack breaks out of the current animator state and clears the
        // damage timer.
        if(isAttacking && sqrDist > harmfulDistance)
        {
            if(mecanim != null)
            {
                isAttacking = false;
                mecanim.BreakOutOfCurrentState();
             
            }

            nextDamageTime = -1;
        }

        // The isAttacking flag only decides whether leaving range or losing aggro must break out
        // of the current state.
        if (!isAttacking && haveAggro && mecanim != null && sqrDist <= harmfulDistance)
        {
            Debug.Log("Attacking");

            isAttacking = true;
        }


        //If no player action component, no point continuing with damage calculations
        if(playerAction == null)
        {
            Debug.Log("Nothing here... :(");
            return;
        }

        if (sqrDist <= harmfulDistance && sqrDist > fatalDistance)
        {
            if(nextDamageTime < Time.time)
            {
                nextDamageTime = Time.time + timeBetweenDamageTaken;

                //Calculating damage
                var damage = Mathf.FloorToInt(100f / timeBeforeDeath);
                // With timeBeforeDeath 3 each hit is FloorToInt(33.33) = 33; from 100 health that
                // gives 67, then 34, then 1, and the fourth hit would reach -32, so Kill runs
                // instead.
                if (playerAction.GetHealth() - damage > 0)
                {
                    playerAction.AfflictDmg(damage);
                    Debug.Log("Afflicting damage - health:" + playerAction.GetHealth());
                }
                else
                {
                    Kill();
                }
            }
                
        } else if(sqrDist <= fatalDistance)
        {
            // Inside fatalDistance this runs every frame; Kill ignores the repeats.
            Kill();
        }

        if (SpawnManager.IsDead)
            ResetBehaviour();
    }

    protected override void StartAggroTarget()
    {
        haveAggro = true;
        wasAgentIgnoreStuck = agent.ignoreStuck;

        AudioManager.CheckAndPlay(audioSources.audioHydaAggro);
        AudioManager.CheckAndPlay(audioSources.audioHydaAttack);

        agent.ignoreStuck = true;
    }

    protected override void StopAggroTarget()
    {
        haveAggro = false;
        agent.ignoreStuck = wasAgentIgnoreStuck;

        if(mecanim != null)
        {
            if(isAttacking)
            {
                mecanim.BreakOutOfCurrentState();
            }
        }
    }

    private void Kill()
    {
        // Without an animator component there is no kill sequence, so full damage is dealt at once.
        if (mecanim == null)
        {
            playerAction.AfflictDmg(100);
            return;
        }

        // The animator's "Kill" bool marks a running kill sequence; calls while it is set do
        // nothing, and in this class only ResetPlayerAfterDeath clears it.
        if (!mecanim.animator.GetBool("Kill"))
        {
            Debug.Log("Taking you");
            mecanim.animator.SetBool("Kill", true);

            nextDamageTime = -1;
            
            if(killBone != null)
            {
                // With a kill bone the damage waits for the drag sequence; without one, full
                // damage is dealt now.
                StartCoroutine(MovePlayer());
            }
            else
            {
                playerAction.AfflictDmg(100);
            }

        }
             
    }

    //Move kidsuit to 'kill bone'
    private IEnumerator MovePlayer()
    {
        // Makes the player kinematic, lights HydaLight, freezes the camera and ends any crawl
        // before pulling the player onto the bone each frame.
        AudioManager.CheckAndPlay(audioSources.audioHydaKill);

        AssetManager.Player.GetComponent<Rigidbody>().isKinematic = true;
        
        try
        {
            GameObject.Find("HydaLight").GetComponent<Light>().enabled = true;
        }
        catch (System.Exception)
        {
            Debug.Log("Can not find HydaLight");
        }


        CustomAnimation.DisableCameraMovement();

        if (CrawlingController.IsCrawling)
            AssetManager.Player.GetComponentInChildren<KidController>().Crawling.TryStopCrawling();
            
        float startTime = Time.time;

        // Loops until ResetPlayerAfterDeath clears "Kill"; the player then takes another 100
        // damage.
        while(mecanim.animator.GetBool("Kill"))
        {
            // The lerp factor grows by 3 per second and Unity clamps it at 1, so after 0.1 s the
            // player moves 30% of the way, and from about 0.33 s it sits on the bone.
            float timescaler = (Time.time - startTime) * 3f;

            AssetManager.Player.transform.position = Vector3.Lerp(AssetManager.Player.transform.position, killBone.transform.position, timescaler);
            AssetManager.Player.transform.rotation = Quaternion.Slerp(AssetManager.Player.transform.rotation, killBone.transform.rotation, timescaler);
            
            yield return null;
        }

        //Kill player
        playerAction.AfflictDmg(100);
        
        Debug.Log("Dead");

        //Wait for deactivation
        yield return new WaitForSeconds(1f);

    }

    protected override void OnEndpositionReached()
    {
        if (!despawnOnEndPositionReached)
            return;

        Debug.Log("Arrived");

        ResetBehaviour();
        gameObject.SetActive(false);
    }

    protected override void TargetPositionReached()
    {
        Debug.Log("Position reached.");
    }

    public void OnFootDown(string foot)
    {
        if(foot.Equals("Right"))
        {
            AudioManager.CheckAndPlay(audioSources.rightFoot);
        } else if(foot.Equals("Left"))
        {
            AudioManager.CheckAndPlay(audioSources.leftFoot);
        }
    }

    public void OnPlayerKill()
    {
        AudioManager.CheckAndPlay(audioSources.audioHydaKill);
    }

    public void AggroPlayer()
    {
        AudioManager.CheckAndPlay(audioSources.audioHydaAggro);
    }

    public void MsgAttackPlayer()
    {
    }

    public void HydaRise()
    {
        AudioManager.CheckAndPlay(audioSources.audioHydaRise);
    }

    /// <summary>
    /// Turns HydaLight off, deals full damage and starts the delayed reset that ends the kill
    /// sequence.
    /// </summary>
    public void MsgPlayerHasBeenKilled()
    {
        try
        {
            GameObject.Find("HydaLight").GetComponent<Light>().enabled = false;
        }
        catch (System.Exception)
        {
            Debug.Log("Can not find HydaLight");
        }

        playerAction.AfflictDmg(100);

        //Make a little pause
        StartCoroutine(ResetPlayerAfterDeath());
    }

    private IEnumerator ResetPlayerAfterDeath()
    {
        yield return new WaitForSeconds(1.5f);

        // Clearing "Kill" also ends MovePlayer's loop on its next frame.
        mecanim.animator.SetBool("Kill", false);

        AssetManager.Player.GetComponent<Rigidbody>().isKinematic = false;
        AssetManager.Player.transform.localEulerAngles = Vector3.zero;
        CustomAnimation.EnableCameraMovement();
        CustomAnimation.EnablePlayerMovement();
    }
}

/*
 * Changes the agent's speed by squared distance to the player and hurts the player up close. Far
 * away it speeds up to speedAtIncreaseDistance, inside harmfulDistance it slows to
 * speedWithinHarmfulDistance and deals timed damage, and in between it returns to normalSpeed.
 * Inside fatalDistance it deals 100 damage. normalSpeed holds the remembered cruising speed, and
 * SetMovementSpeed keeps it in sync.
 */
using UnityEngine;

[AddComponentMenu("Obvaria/AI/Behaviours/Shadow")]
public class AgentBehaviourShadow : AgentCoreBehaviour
{
    public bool harmless = false;

    /// <summary>
    /// These are compared with the squared distance, so the default 50 applies beyond about 7.07
    /// units, and harmfulDistance 6 applies within about 2.45.
    /// </summary>
    public float increaseSpeedAtDistance = 50f;
    public float speedAtIncreaseDistance = 5f;
    public float speedWithinHarmfulDistance = 0.1f;

    public float harmfulDistance = 6;
    public float fatalDistance = 2;

    public float timeBeforeDeath = 8f;
    public float timeBetweenDamageTaken = 1f;
    private float nextDamageTime = -1f;
    
    private void Start()
    {
        base.Start();

        normalSpeed = agent.GetMovementSpeed();
    }

    private void Update()
    {
        base.Update();

        if (SpawnManager.IsDead || harmless || target == null || target != AssetManager.Player.GetComponent<Rigidbody>())
            return;

        float sqrDist = gameObject.transform.position.DistanceSquared(AssetManager.Player.transform.position);

        if (sqrDist >= increaseSpeedAtDistance && agent.GetMovementSpeed() != speedAtIncreaseDistance)
        {
            //Keep track of old speed
            normalSpeed = agent.GetMovementSpeed();

            agent.SetMovementSpeed(speedAtIncreaseDistance);
        } else if (sqrDist > harmfulDistance && normalSpeed != agent.GetMovementSpeed())
        {
            //Reset speed
            agent.SetMovementSpeed(normalSpeed);
            nextDamageTime = -1;

        } else if (sqrDist <= harmfulDistance && agent.GetMovementSpeed() != speedWithinHarmfulDistance)
        {
            //Keep track of old speed
            if (agent.GetMovementSpeed() != speedAtIncreaseDistance)
                normalSpeed = agent.GetMovementSpeed();

            // The fast chase speed is not saved, so arriving straight from far away keeps the
            // earlier normalSpeed.
            agent.SetMovementSpeed(speedWithinHarmfulDistance);
        }

        if (playerAction == null)
            return;

        if (sqrDist <= harmfulDistance && sqrDist > fatalDistance)
        {
            if(nextDamageTime < Time.time)
            {
                nextDamageTime = Time.time + timeBetweenDamageTaken;

                // With timeBeforeDeath 8 each hit is FloorToInt(12.5) = 12, dealt once per
                // timeBetweenDamageTaken.
                playerAction.AfflictDmg(Mathf.FloorToInt(100f / timeBeforeDeath));
                Debug.Log("Afflicting damage - health:" + playerAction.GetHealth());

            }
                
        } else if(sqrDist <= fatalDistance)
        {
            playerAction.AfflictDmg(100);
            nextDamageTime = -1f;
        }

        if (SpawnManager.IsDead)
            ResetBehaviour();
    }


    /// <summary>
    /// Stores the speed as normalSpeed too, so the next return to the middle band restores it.
    /// </summary>
    public override void SetMovementSpeed(float speed)
    {
        normalSpeed = speed;
        agent.SetMovementSpeed(speed);
    }

    /// <summary>
    /// Returns the squared distance.
    /// </summary>
    private float DistanceToPlayer()
    {
        float sqrDist = gameObject.transform.position.DistanceSquared(AssetManager.Player.transform.position);

        return sqrDist;
    }

}

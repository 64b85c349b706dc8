/*
 * Drives a native character that wanders inside a rectangular zone, fights back when it is
 * damaged, and heads home when its opponent is gone or the fight has drifted too far. Update runs
 * a per-frame state machine over Roaming, Attacking and Returning. takeDamage is the only shown
 * code that enters Attacking, and only the Attacking branch leads to Returning. Chasing and
 * returning step the NavMeshAgent with Move, while roaming sets agent destinations. Melee hits run
 * in the RechargeAttack coroutine, gated by canStartAttack, and HP regenerates only while roaming.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class NativeManager : MonoBehaviour, IEntity
{
    private AudioManager audioManager;
    [SerializeField]
    private Animator animator;
    public float maxHP = 100f;

    /// <summary>
    /// Added every HPregenInterval seconds, which gives 2.5 HP per second, so healing from 50 to
    /// 100 takes 10 ticks, or 20 seconds.
    /// </summary>
    private float HPregen = 5f;

    private float HPregenInterval = 2f;

    private float roamInterval = 5f;

    /// <summary>
    /// Only ZonebotLeft, ZonebotRight and ZoneTopLeft set the bounds used for roaming and for the
    /// return check; ZoneTopRight is used only in the ZoneCenter average.
    /// </summary>
    public Vector3 ZoneTopRight;
    public Vector3 ZoneTopLeft;
    public Vector3 ZonebotLeft;
    public Vector3 ZonebotRight;
    public Vector3 ZoneCenter;
    /// <summary>
    /// Set by takeDamage where a fight begins; the native gives up once it is more than
    /// combatRadius from here.
    /// </summary>
    public Vector3 CombatStart;

    public int nativeDamage = 20;

    private float attackCooldown = 5f;

    /// <summary>
    /// RechargeAttack clears this at the start of a swing and restores it after attackCooldown
    /// seconds in total, so only one swing runs at a time.
    /// </summary>
    private bool canStartAttack = true;
    private float attackRange = 2.2f;
    private Constants.NativeState currentState;
    private NavMeshAgent navMeshAgent;

    private float rotationSpeed = 7f;

    private float speed = 8f;
    public float HP;
    private float nextHPregenTime;
    private Slider HPslider;
    private float nextRoamTime;
    public Terrain island;

    private GameObject currentEnemy;

    private float combatRadius = 100f;

    /// <summary>
    /// Checked after the one-second wind-up, while attackRange is checked before the swing starts;
    /// both are 2.2.
    /// </summary>
    private float melleeRange = 2.2f;

    /// <summary>
    /// Set when the attacker is a ranged EnemyManager; the native then turns to face it without
    /// charging.
    /// </summary>
    private bool standOff = false;

    private void Start()
    {
        // Find audio manager
        audioManager = FindObjectOfType<AudioManager>();
        if (!audioManager)
        {
            Debug.LogError("audioManager not found");
        }

        Vector3 startPosition = transform.position;
        HP = maxHP;

        navMeshAgent = GetComponent<NavMeshAgent>();
        if (!navMeshAgent)
        {
            Debug.LogError("navMeshAgent not found");
        }
        navMeshAgent.enabled = true;
        navMeshAgent.Warp(startPosition);

        HPslider = GetComponentInChildren<Slider>();
        if (!HPslider)
        {
            Debug.LogError("HPslider not found");
        }
        // The slider shows missing health as 1 - HP/maxHP, so 0 means full health.
        HPslider.value = 0;


        currentState = Constants.NativeState.Roaming;
        // Preserveing original position due to the navmeshagent randomly changing it fot some reason
        transform.position = startPosition;
        // Average of the four corners. For example, x bounds 0 and 10 with z bounds 0 and 20 give
        // a centre of x 5, z 10. Returning steers toward this point.
        ZoneCenter = (ZoneTopRight + ZoneTopLeft + ZonebotLeft + ZonebotRight) / 4;
    }

    private void Update()
    {
        switch (currentState)
        {
            default:
                break;
            case Constants.NativeState.Roaming:
                // Stopping walking animation
                if (navMeshAgent.remainingDistance == 0f)
                {
                    animator.SetBool("IsWalking", false);
                }

                if (Time.time >= nextRoamTime)
                {
                    SetRandomDestination();
                    // Schedules the next wander 7 to 11 seconds ahead: roamInterval of 5 plus a
                    // random 2 to 6.
                    nextRoamTime = Time.time + roamInterval + Random.Range(2f, 6f);
                }

                // Health regen
                if (HP != maxHP)
                {
                    if (Time.time >= nextHPregenTime)
                    {
                        HP += HPregen;
                        if (HP >= maxHP)
                        {
                            // Clamps the overshoot, so 98 + 5 becomes 100.
                            HP = maxHP;
                        }
                        // Value cannot be negative
                        HPslider.value = 1 - (HP / maxHP);
                        nextHPregenTime = Time.time + HPregenInterval;
                    }
                }
                break;
            case Constants.NativeState.Attacking:
                // Enemy is still around and not too far from where the fight started
                if (currentEnemy != null && currentEnemy.activeSelf && Vector3.Distance(transform.position, CombatStart) <= combatRadius)
                {
                    // Charge at player
                    if (!standOff)
                    {
                        // Uses the enemy's current position each frame, so the charge follows a
                        // moving target.
                        moveNativeInDirection(currentEnemy.transform.position - transform.position);
                    }
                    // Stand off
                    else
                    {
                        rotateNativeInDirection(currentEnemy.transform.position - transform.position);
                        animator.SetBool("IsRunning", false);
                        animator.SetBool("IsWalking", false);
                    }

                    // Attack code
                    if (canStartAttack && Vector3.Distance(transform.position, currentEnemy.transform.position) <= attackRange)
                    {
                        // melee attack
                        animator.SetBool("IsRunning", false);
                        // The coroutine runs synchronously up to its first yield, so
                        // canStartAttack is already false on the next frame and no second swing
                        // starts.
                        StartCoroutine(RechargeAttack());
                    }
                }
                // Player is too far
                else
                {
                    if (standOff)
                    {
                        standOff = false;
                    }
                    // Clears the path so leftover destinations do not pull against the Move steps
                    // used while returning.
                    navMeshAgent.ResetPath();
                    currentState = Constants.NativeState.Returning;
                    navMeshAgent.speed = 4f;
                }
                break;
            case Constants.NativeState.Returning:
                // Strictly in the 'zone'
                if (transform.position.x >= ZonebotLeft.x && transform.position.x <= ZonebotRight.x && transform.position.z >= ZonebotLeft.z && transform.position.z <= ZoneTopLeft.z)
                {
                    // Reaching the zone hands control back to Roaming, and a new destination is
                    // picked once nextRoamTime has passed.
                    animator.SetBool("IsRunning", false);
                    animator.SetBool("IsWalking", true);

                    currentState = Constants.NativeState.Roaming;
                }
                else
                {
                    moveNativeInDirection(ZoneCenter - transform.position);
                }
                break;
        }
    }

    private System.Collections.IEnumerator RechargeAttack()
    {
        // The component is fetched before the wait, and currentEnemy is re-tested afterwards
        // because the object may have been destroyed during the wind-up.
        IEntity enemy = currentEnemy.GetComponent<IEntity>();
        canStartAttack = false;
        animator.SetBool("IsAttacking", true);
        yield return new WaitForSeconds(1.0f);
        if (enemy != null && currentEnemy && Vector3.Distance(transform.position, currentEnemy.transform.position) <= melleeRange)
        {
            // Random.Range with ints excludes the upper bound, so any entry in the list can be
            // picked.
            audioManager.PlaySound(Constants.punchSounds[Random.Range(0, Constants.punchSounds.Count)]);
            enemy.takeDamage(nativeDamage, gameObject);
        }
        animator.SetBool("IsAttacking", false);

        // Waits the rest of the cooldown, 5 - 1 = 4 seconds, so swings start at most every 5
        // seconds.
        yield return new WaitForSeconds(attackCooldown - 1.0f);
        canStartAttack = true;
    }

    // Function to set a random destination within the terrain bounds
    private void SetRandomDestination()
    {
        animator.SetBool("IsWalking", true);
        float x = Random.Range(ZonebotLeft.x, ZonebotRight.x);
        float z = Random.Range(ZonebotLeft.z, ZoneTopLeft.z);
        // The y value comes from the terrain height at (x, z), so the destination sits on the
        // ground.
        navMeshAgent.SetDestination(new Vector3(x, island.SampleHeight(new Vector3(x, 0, z)), z));
    }

    private void moveNativeToPoint(Vector3 point)
    {
        // The destination is only reset when it changes, which avoids re-pathing to the same point
        // each call.
        if (navMeshAgent.destination != point)
        {
            Vector3 direction = point - transform.position;

            navMeshAgent.SetDestination(point);
            // Calculating the angle required to turn towards the enemy//
            float angleToTarget = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, angleToTarget, 0f), rotationSpeed * Time.deltaTime);
        }
    }

    private void moveNativeInDirection(Vector3 direction)
    {
        animator.SetBool("IsWalking", false);
        animator.SetBool("IsRunning", true);
        // placing components on the slopes//
        Vector3 direction1 = new Vector3(direction.x, -1, direction.z);

        direction1 = Vector3.Normalize(direction1);

        // Moves speed × deltaTime units per frame, which is 8 units per second, and bypasses path
        // planning.
        navMeshAgent.Move(direction1 * speed * Time.deltaTime);

        // Calculating the angle required to turn towards the target direction//
        float angleToTarget = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;

        // At 60 fps the factor is about 7 × 0.016 ≈ 0.11, so each frame covers roughly a tenth of
        // the remaining turn and the native eases round instead of snapping.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, angleToTarget, 0f), rotationSpeed * Time.deltaTime);
    }

    private void rotateNativeInDirection(Vector3 direction)
    {
        // Calculating the angle required to turn towards the target direction//
        float angleToTarget = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, angleToTarget, 0f), rotationSpeed * Time.deltaTime);
    }

    public void takeDamage(int damage, GameObject attacker)
    {
        audioManager.PlaySound(Constants.painSounds[Random.Range(0, Constants.painSounds.Count)]);
        // Only the first hit outside combat picks the target and records CombatStart; later hits
        // during Attacking do not retarget.
        if (currentState != Constants.NativeState.Attacking)
        {
            if (attacker.tag == "Enemy")
            {
                EnemyManager em = attacker.GetComponent<EnemyManager>();
                if (em && em.enemyType == Constants.EnemyType.Ranged)
                {
                    standOff = true;
                }
            }
            navMeshAgent.ResetPath();
            CombatStart = transform.position;
            currentEnemy = attacker;
            currentState = Constants.NativeState.Attacking;
            navMeshAgent.speed = speed;
            // The health bar is shown when combat starts.
            HPslider.gameObject.SetActive(true);
        }

        // The native survives only when damage is strictly below HP. For example, 20 damage at 20
        // HP destroys the object.
        if (damage < HP)
        {
            HP -= damage;
            HPslider.value = 1 - (HP / maxHP);

        }
        else
        {
            audioManager.PlaySound(Constants.deathSounds[Random.Range(0, Constants.deathSounds.Count)]);
            Destroy(gameObject);
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

// This script is a good resource to understand how the enemies work, as well as how the navigation works.
// First of all we need to add a navmeshagent component and a collider component to the enemy, as well as edit those components to have a min width and min height that fit the size of our enemy model.
// Then we need to create a NavMesh Surface. This object will take into account all the mesh in our level.
// Now, when we select the mesh that we want to use as reference for the navigation, we have to clock the Navigation Static checkbox in this way this mesh
// will be passed to the Nav Mesh Surface and used as reference for ultimately generating the NavMesh
// Now in the Nav Mesh Surface we need to choose with mesh are included as reference and from which ground level we want the enemy to start doing that.
// Our ground is an Island floating on the ocean. If we don't change the defult value of Include Reference "Only in Selected Mesh" to "Whole Scene", the NavMesh Navigation
// will use as reference only the Island and will be impossibile for the enemy to calculate a path that reach the player from the detection distance outside of the Island
// because it will find that the island is a dead-end.
// If we change that parameter to Whole Scene but don't take any other action, the enemy will assume that the whole level it is a single level, and will walk on the ocent to reach the player.
// To change that we ahve to set the Bake From Position Y parameter from the default 0 to 1. In this way we say to the NavMesh Surface to consider only what is above 0 + 1 = 1.
// This will result in the NavMesh Surface to only consider as reference the objects that are above that level. So only the Island.
// If we would put in the scene an object floating on the ocean for example in y+2.5 position, the NavMesh Surface will tell the enemy to use that object as "floor" when the enemy is near it.(depending also on the other parameters).
// After that we need to start baking the NavMesh. Responding on how it is configured, it can take a while.
// You can see if the NavMesh is baked from the Scene. A blue mesh will spawn above the mesh that is set as reference and indicate where the target can go.

// This script manages the Initialization, every Logic functionality (Searching, Destroying, Attacking) and every method for every single enemy instantiated at the Start of the game

[RequireComponent(typeof(NavMeshAgent))]
public class EnemyManager : MonoBehaviour, IEntity
{
    /// <summary>
    /// Shared by every enemy; looked up once in Start.
    /// </summary>
    AudioManager audioManager;

    // All those public variables can be modified from the inspector (if you are in designer mode)
    public Vector3 positionToSpawn;

    [SerializeField] GameObject swordModel;
    [SerializeField] GameObject bowModel;
    /// <summary>
    /// Live weapon instances spawned into the palms at each attack and destroyed partway through
    /// the cooldown. They are null whenever no weapon is held.
    /// </summary>
    GameObject sword;
    GameObject bow;

    [SerializeField] Transform rightPalm;
    [SerializeField] Transform leftPalm;


    [SerializeField] Animator animator;

    [SerializeField] GameObject Arrow;

    /// <summary>
    /// Only Melee and Ranged have attack logic in Update. With any other value, an Attacking enemy
    /// only checks its distance each frame.
    /// </summary>
    public Constants.EnemyType enemyType;

    GameObject Player;

    Constants.EnemyState currentState;

    /// <summary>
    /// searchDirection is a direction and is used as is. destroyDirection is a world position, and
    /// Update subtracts the enemy's position from it before moving.
    /// </summary>
    public Vector3 searchDirection;
    public Vector3 destroyDirection;

    /// <summary>
    /// Slerp factor for the ranged aim. It grows by deltaTime each misaligned frame, is clamped to
    /// 0.01–1, and is reset to 0 once aligned.
    /// </summary>
    float rotationAim = 0f;

    NavMeshAgent navMeshAgent;

    BoxCollider boxCollider;
    
    /// <summary>
    /// Set when a Building trigger is touched while Destroying; while it is true, Update stops
    /// steering toward destroyDirection. It is cleared whenever CheckSurroundings picks a building.
    /// </summary>
    bool reachedPoint;

    Building buildingToDestroy;

    public int enemyDamage;

    /// <summary>
    /// Agent acceleration and velocity as read in Start. CheckSurroundings writes them back when a
    /// Destroying enemy switches to the player, undoing the zeroing in OnTriggerEnter.
    /// </summary>
    float agentAcc;
    Vector3 agentVel;

    Player p;

    // Enemy HP BAR
    Slider HPslider;

    /// <summary>
    /// Seconds between CheckSurroundings passes, so new players, natives and buildings are noticed
    /// up to this long late.
    /// </summary>
    private float checkTimer = 1;

    private float speed = 6f;

    private float rotationSpeed = 7f;

    private float detectionDistance = 20f;

    private float attackCooldown = 5f;

    private bool canStartAttack = true;

    /// <summary>
    /// A melee enemy must be within 2.2 units both to start a swing and to land it. A ranged enemy
    /// tries to hold about 9 units from its target.
    /// </summary>
    private float melleeRange = 2.2f;

    private float rangeRange = 9f;

    // How close the enemy needs to align with the player before releasing the arrow (the closest the angle between the enemy and player forward vector will be to 0, the better the enemy will aim at player !!!! AND SHOOTING ARROW!!!)
    private float dotThreshold = 0.997f;

    public float HP;
    /// <summary>
    /// HP is overwritten with maxHP in Start. maxHP must be above zero, since the HP bar divides by
    /// it.
    /// </summary>
    public float maxHP;

    InventoryManager inventoryManager;

    GameObject target;
    /// <summary>
    /// Kept in step with target. Distances are measured to target; melee damage goes through
    /// targetIEntity.
    /// </summary>
    IEntity targetIEntity;

    ProceduralGenerator proceduralGenerator;

    /// <summary>
    /// Set only when the Searching scan picks a native; cleared whenever Attacking falls back to
    /// Searching.
    /// </summary>
    bool attackingNative;

    private void Start()
    {
        audioManager = FindObjectOfType<AudioManager>();
        if (!audioManager) Debug.LogError("audioManager not found");

        // Any HP set in the inspector is replaced by maxHP here.
        HP = maxHP;

        navMeshAgent = GetComponent<NavMeshAgent>();

        Player = FindObjectOfType<Player>().gameObject;
        if (!Player) Debug.LogError("Player not found");
        
        boxCollider = GetComponent<BoxCollider>();
        if (!boxCollider) Debug.LogError("boxCollider not found");

        p = Player.GetComponent<Player>();
        if (!p) Debug.LogError("didnt find player");

        HPslider = GetComponentInChildren<Slider>();
        if (!HPslider) Debug.LogError("HPslider not found");

        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager) Debug.LogError("inventoryManager not found");

        proceduralGenerator = FindObjectOfType<ProceduralGenerator>();
        if (!proceduralGenerator) Debug.LogError("proceduralGenerator not found");

        // Warp moves the agent and its transform to the spawn point without planning a path.
        navMeshAgent.Warp(positionToSpawn);

        // Set the enemy HP Bar 
        HPslider.value = 1;
        // Hidden until the first hit; takeDamage shows it and nothing hides it again.
        HPslider.gameObject.SetActive(false);

        // We start a repititve routine that every x seconds check the state of the enemy... (maybe not the most intelligent solution to check... but works for now)
        StartCoroutine(CheckSurroundings());

        // Starting from Searching will make the enemy search for a target 
        currentState = Constants.EnemyState.Searching;

        // The same speed drives NavMeshAgent.Move in moveEnemyInDirection and backAway. Those
        // normalize (dx, -1, dz), so the horizontal step shrinks near the target: offset (3,0,4)
        // gives about 0.98 × speed, (0.3,0,0.4) about 0.45 × speed.
        navMeshAgent.speed = speed;

        // Read once here so CheckSurroundings can restore them after OnTriggerEnter zeroes the
        // agent.
        agentAcc = navMeshAgent.acceleration;
        agentVel = navMeshAgent.velocity;
    }

    // THIS METHOD IS USED TO CONSUME THE HP OF THE ENEMY DURING COMBAT WITH THE PLAYER (or any other enemy)
    public void takeDamage(int damage, GameObject attacker)
    {
        // Integer Random.Range excludes the upper bound, so the index stays in the list; an empty
        // list would make the index throw. The pain sound also plays on the killing blow, just
        // before the death sound.
        audioManager.PlaySound(Constants.painSounds[Random.Range(0, Constants.painSounds.Count)]);

        // We make sure the enemy HP bar is visible and set the damage that the enemy took
        HPslider.gameObject.SetActive(true);
        // Strict comparison: damage equal to the remaining HP kills. For example, HP 10 and damage
        // 10 goes to the death branch.
        if (damage < HP)
        {
            HP -= damage;
            // The slider shows the fraction of health lost: HP 75 of maxHP 100 gives 0.25.
            HPslider.value = 1 - (HP / maxHP);
        }
        else
        {
            // if he is dead...
            // We destroy it...
            // SPAWN A CHEST the enemy was killed by the player...
            audioManager.PlaySound(Constants.deathSounds[Random.Range(0, Constants.deathSounds.Count)]);
            // Only a Player-tagged attacker triggers the drop; kills by anything else give none.
            if (attacker.tag == "Player")
            {
                inventoryManager.manageEnemyDrop();
            }
            // Destroy takes effect at the end of the frame and stops this enemy's coroutines with
            // it.
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Depending on the current state of the enemy...
        switch (currentState)
        {
            // ...if the enemy is searching...
            case (Constants.EnemyState.Searching):
                {
                    // ...if it has a correct direction assigned...
                    if (searchDirection != Vector3.zero)
                    {
                        // ...we move the enemy in that direction...
                        moveEnemyInDirection(searchDirection);
                    }
                    break;
                }
            // ...if the enemy is destroying...   
            case (Constants.EnemyState.Detroying):
                {
                    // ...if it has a correct direction assigned and hasn't reached the point yet...
                    if (!reachedPoint && destroyDirection != Vector3.zero)
                    {
                        // ...we move the enemy in that direction...
                        moveEnemyInDirection(destroyDirection - transform.position);
                    }
                    break;
                }
            // ...if the enemy is attackig...   
            case (Constants.EnemyState.Attacking):
                {
                    // ...if there is a target to attack...
                    if (target && target.activeSelf)
                    {
                        // ..if the enemy is withing the detection distance...
                        // This check might be not necessary when the "CheckSirdoundings" works properly...
                        if (Vector3.Distance(transform.position, target.transform.position) <= detectionDistance)
                        {
                            // ...if the enemy has a rangeType melle (Sword)...
                            if (enemyType == Constants.EnemyType.Melee)
                            {
                                // ...if it is difference to the CheckSirdoundings procedure that we are targetig a Native...
                                if (attackingNative && Vector3.Distance(transform.position, target.transform.position) > melleeRange)
                                {
                                    moveEnemyInDirection(target.transform.position - transform.position);
                                } 
                                // ...if we are targeting a Player...
                                else if (!attackingNative && Vector3.Distance(transform.position, target.transform.position) > melleeRange)
                                {
                                    // ...if the Player is out of melle range...
                                    // ...we are not exactly on top of the Player, and the player is withing melle range...
                                    
                                    // ...we move the enemy in the direction to the player...
                                    moveEnemyInDirection(target.transform.position - transform.position);
                                }
                                else
                                {
                                    // ...otherwise we stop the enemy, and rotate him in direction of the player...

                                    rotateEnemyInDirection(target.transform.position - transform.position);
                                }

                                

                                // ...if the enemy can start attacking, the target is active, and it is within meller range...
                                if (canStartAttack && target.activeSelf && Vector3.Distance(transform.position, target.transform.position) <= melleeRange)
                                {
                                    // ...we prevent starting of new attacks...
                                    canStartAttack = false;
                                    // rotateEnemyInDirection does not touch the animator, so the
                                    // running flag from earlier movement is cleared here when the
                                    // swing starts.
                                    animator.SetBool("IsRunningForward", false);
                                    // ...and we start the attack subroutine...
                                    StartCoroutine(RechargeAttackMelle());
                                }
                            }
                            // ...otherwise, if the enemy has a rangeType ranged (Bow and Arrow)...
                            else if (enemyType == Constants.EnemyType.Ranged)
                            {
                                // ...if he can start attacking, the target is active, and we are out of range...
                                if (target.activeSelf && Vector3.Distance(transform.position, target.transform.position) > rangeRange)
                                {
                                    // moveEnemyInDirection only sets the forward flag, so the
                                    // backward flag left by backAway is cleared here.
                                    animator.SetBool("IsRunningBackward", false);
                                    // ...move in the direction of the player...
                                    moveEnemyInDirection(target.transform.position - transform.position);
                                }
                                // ...otherwise, if the target is still active, and we are too close to the target...
                                else if (target.activeSelf && Vector3.Distance(transform.position, target.transform.position) < rangeRange - 0.5f)
                                {
                                    // ...bach away from the player...
                                    backAway(transform.position - target.transform.position);
                                } 
                                else if (Vector3.Distance(transform.position, target.transform.position) >= rangeRange - 0.5f && Vector3.Distance(transform.position, target.transform.position) <= rangeRange + 0.5f)
                                {
                                    // With rangeRange 9, the enemy advances above 9, backs away
                                    // below 8.5, and stands still from 8.5 to 9. Distances above 9
                                    // never reach this branch because the first one takes them.
                                    animator.SetBool("IsRunningBackward", false);
                                    animator.SetBool("IsRunningForward", false);
                                }

                                // ...otherwise aim for the player...

                                // ...calculate a direction towards player position...
                                Vector3 d = target.transform.position - transform.position;
                                // Normalized so its dot with the unit forward is the cosine of the
                                // angle between them. The 0.997 threshold allows roughly 4.4
                                // degrees of misalignment.
                                d.Normalize();

                                // ...if the direction of the enemy and the player are almost perfectly aligned...
                                if (Vector3.Dot(transform.forward, d) > dotThreshold)
                                {
                                    // ...reset this number, we will need it later...
                                    rotationAim = 0.0f;

                                    // ...if the enemy can start attacking, the target is active, and it is within range...
                                    if (canStartAttack && target.activeSelf && Vector3.Distance(transform.position, target.transform.position) <= rangeRange)
                                    {
                                        // ...we immediately set "IsAttackingRanged", because there is a "countdown" time before the spawn of the arrow that last 0.3 seconds
                                        // The enemy will already play the shooting animation after that time.
                                        animator.SetBool("IsAttackingRanged", true);

                                        // ...we load the bow directly in the enemy...
                                        bow = Instantiate(bowModel, leftPalm);

                                        // ...and start the routine for performing the attack...
                                        StartCoroutine(RechargeAttackRanged());
                                    }
                                // ...otherwise, the enemy isn't aiming at the player...    
                                } else
                                {
                                    // ...we make it turn towards the player...
                                    rotationAim += Time.deltaTime;

                                    //This make sure the enemy can turn around
                                    rotationAim = Mathf.Clamp(rotationAim, 0.01f, 1f);
                                
                                    // Built from the full 3D offset, so the enemy also pitches up
                                    // or down toward a target at another height. The arrow
                                    // inherits that pitch through transform.forward.
                                    Quaternion aimRotation = Quaternion.LookRotation(d);

                                    // rotationAim accumulates, so the turn speeds up the longer
                                    // the enemy stays off target. After about a second the factor
                                    // reaches 1 and the enemy snaps straight to aim.
                                    transform.rotation = Quaternion.Slerp(transform.rotation, aimRotation, rotationAim);

                                    // Ends this frame's Update; no shot can start until the dot
                                    // test passes.
                                    return;
                                }
                                

                            }
                        }
                        else
                        {
                            // ...otherwise, the enemy went outside of detection range
                            // set "attackingNative" to false in case we are interrupting an attack of an enemy to a native, so it doesn't cause problems to "target" the player
                            if (attackingNative)
                            {
                                attackingNative = false;
                            }

                            // ...change the state so the enemy will harass the player...
                            // and reset the path of the Enemy Agent

                            currentState = Constants.EnemyState.Searching;
                            // Drops any path still held by the agent so it does not resume an old
                            // destination while searching.
                            navMeshAgent.ResetPath();
                        }
                    }
                    else 
                    {
                        // Otherwise, there is no actual target assigned to the enemy's scriptable variable...

                        // ...set "attackingNative" to false in case we are interrupting an attack of an enemy to a native, so it doesn't cause problems to "target" the player
                        if (attackingNative)
                        {
                            attackingNative = false;
                        }

                        // and reset the path of the Enemy Agent
                        currentState = Constants.EnemyState.Searching;
                        navMeshAgent.ResetPath();

                        // Make sure the target of the enemy is empty, that reset the targetIEntity that is a variable used for damaging the target of the attack of the enemy
                        target = null;
                        // Cleared only in this branch; leaving through the distance check keeps
                        // the old references until CheckSurroundings assigns new ones.
                        targetIEntity = null;
                    }

                    break;
                }
        }
    }

    // FUNCTION FOR TURNING AROUND
    public void TurnAround()
    {
        // MerchantShipManager.Start overwrites this static's height. Only the direction matters
        // here, since moveEnemyInDirection normalizes it.
        Vector3 islandCenter = Constants.IslandCenterCoord;
        Vector3 islandEnemyDirection = islandCenter - transform.position;
        // Float Random.Range includes both ends, so an enemy east of the centre heads west, give
        // or take up to 30 degrees.
        float randomAngle = Random.Range(-30f,30f);
        
        Quaternion rotation = Quaternion.AngleAxis(randomAngle, Vector3.up);

        // Not normalized: its length is the distance to the centre, which moveEnemyInDirection
        // normalizes away.
        searchDirection = rotation * islandEnemyDirection;
    }

    /// <summary>
    /// Timeline with attackCooldown 5: the sword appears at 0 s, the hit is checked at 1 s, the
    /// sword is removed at about 2.33 s, and canStartAttack returns at 5 s.
    /// </summary>
    IEnumerator RechargeAttackMelle()
    {
        // We set "canStartAttack" to false, preventing new attacks to start while he is "charging and performing the attack"
        canStartAttack = false;
        // We set the "DoAttackMelle" bool to "true" in the animator, playing the attack animation...
        animator.SetBool("IsAttackingMelle", true);

        // ...we load the sword directly in the enemy...
        sword = Instantiate(swordModel, rightPalm);

        // Wait a second...charging the attack...
        yield return new WaitForSeconds(1);


        // Also verify that there is still a target 
        // ...if the target is still within melle range (has to be within melle range also for the entirety of the attack charging)
        if (target && Vector3.Distance(transform.position, target.transform.position) <= melleeRange)
        {
            // ...he is attacking, so do damage (the enemy is wasting his time attacking the player when the player is already not in the melle range of the enemy...)
            audioManager.PlaySound(Constants.swordHitsounds[Random.Range(0, Constants.swordHitsounds.Count)]);

            // ...we decrease the HP of the target (or attack the building if reached by the enemy, **every building**.takeDamage, **every enemy**.takeDamage, **every Player**.takeDamage)...
            targetIEntity.takeDamage(enemyDamage, gameObject);
        }

        // We set the "DoAttack" bool to "false" in the animator, ending the attack animation...
        animator.SetBool("IsAttackingMelle", false);

        // ...finish attack cooldown timer.
        float remainingtime = attackCooldown - 1;
        

        // (5 - 1) / 3 ≈ 1.33 s of the 4 s left. The remaining ≈ 2.67 s is waited out after the
        // sword is removed.
        yield return new WaitForSeconds(remainingtime / 3);

        // ...we unquip the sword after a shorter time
        remainingtime -= remainingtime / 3;
        if (sword)
        {
            Destroy(sword);
            sword = null;
        }

        yield return new WaitForSeconds(remainingtime);

        // The only place the melee gate reopens; until then Update cannot start another swing.
        canStartAttack = true;
    }

    /// <summary>
    /// Update has already set the animation flag and spawned the bow. Timeline: the arrow spawns at
    /// 0.3 s, the bow is removed at 0.603 s, and the gate reopens at 0.603 + 4.697 = 5.3 s.
    /// </summary>
    IEnumerator RechargeAttackRanged()
    {
        // We set "canStartAttack" to false, preventing new attacks to start while he is "charging and performing the attack"
        canStartAttack = false;
        // Plays at draw time, 0.3 s before the arrow exists.
        audioManager.PlaySound("bowFire");

        yield return new WaitForSeconds(0.3f);

        // Instantiate an "Arrow" game object in the scene. This is the game object of the arrow that will be fired by the enemy to the player or the native.
        GameObject arrow = Instantiate(Arrow);

        // Spawned 3 units ahead of the enemy's pivot along its facing. The rotation stays the
        // prefab's, since Instantiate is given none.
        arrow.transform.position = transform.position + transform.forward * 3;

        ArrowManager aM = arrow.GetComponentInChildren<ArrowManager>();
        // Without an ArrowManager under the prefab, the arrow appears with no damage, owner or
        // velocity.
        if (aM)
        {
            aM.damage = enemyDamage;
            // 30 units per second along the enemy's forward at the moment of release.
            aM.rigidb.velocity = transform.forward * 30f;
            aM.archer = gameObject;
        }


        //wait for the attack animation to be completed
        yield return new WaitForSeconds(0.303f);

        animator.SetBool("IsAttackingRanged", false);

        //unequip bow
        if (bow)
        {
            Destroy(bow);
            bow = null;
        }

        // 5 - 0.303 = 4.697 s with the default cooldown, so a full ranged cycle runs 0.3 s longer
        // than attackCooldown.
        yield return new WaitForSeconds(attackCooldown - 0.303f);

        canStartAttack = true;
    }

    /// <summary>
    /// Deals one blow per attackCooldown: a 1 s wind-up plus 4 s. Runs until the state leaves
    /// Detroying, whether this method or CheckSurroundings changes it.
    /// </summary>
    IEnumerator damageBuilding()
    {
        // Each pass either yields or changes the state, so the loop never spins within a single
        // frame.
        while (currentState == Constants.EnemyState.Detroying)
        {
            // ..verify if the building targeted still exist...
            if (buildingToDestroy != null)
            {
                // ...if the building still exist, and the enemy can kill it in 1 blow, kill it immediately...
                if (buildingToDestroy.HP <= enemyDamage)
                {
                    // Switching the state does not cancel this pass. The blow below still lands,
                    // then the loop exits.
                    currentState = Constants.EnemyState.Searching;
                    navMeshAgent.ResetPath();
                }
                
                // ...otherwise damage it...

                // We set the "DoAttack" bool to "true" in the animator, playing the attack animation...
                animator.SetBool("IsAttackingMelle", true);

                // Wait a second...charging the attack...
                yield return new WaitForSeconds(1);

                
                    // ...he is attacking, so do damage...
                audioManager.PlaySound(Constants.swordHitsounds[Random.Range(0, Constants.swordHitsounds.Count)]);

                // ...we decrease the HP of the building...
                buildingToDestroy.takeDamage(enemyDamage);
                

                // We set the "DoAttack" bool to "false" in the animator, ending the attack animation...
                animator.SetBool("IsAttackingMelle", false);

                // ...finish attack cooldown timer.
                yield return new WaitForSeconds(attackCooldown - 1);
            }
            else
            {
                // ...otherwise the building has been destroyed, change to searching; so that the enemy will look for a new objective to destroy...
                currentState = Constants.EnemyState.Searching;
                // The state change ends the loop at once without yielding.
                navMeshAgent.ResetPath();
            }
        }
    }

    // THIS METHOD (ROUTINE) CHECK PERSONAL STATUS AND SURROUNDINGS OF THE ENEMY EVERY X SECONDS, CHANGING THE INTERNAL STATE AND BYPASSING THE UPDATE METHOD TO IMPROVED PERFORMANCE
    IEnumerator CheckSurroundings()
    {
        // ...it while the enemy exist (infinite loop of the routine until the enemy is destroyed)...
        while (true)
        {
            // ...if the enemy is searching...
            if (currentState == Constants.EnemyState.Searching)
            {
                // FIND ALL THE BUILDINGS ON THE ISLAND USING Unity "Object" class...
                // More efficient than merging all "Detroy" functions from all the buildings the player initialized in another class 
                Building[] objects = FindObjectsOfType<Building>();

                // Checking if there is a player in detection distance...
                if (Vector3.Distance(transform.position, Player.gameObject.transform.position) <= detectionDistance)
                {
                    // The player takes priority over natives and buildings. It is checked first,
                    // and the building loop skips once the state is Attacking.
                    target = Player;
                    targetIEntity = Player.GetComponent<IEntity>();

                    // if this is true, the enemy will attack the player
                    currentState = Constants.EnemyState.Attacking;
                }
                else
                {
                    // To find a native to attack, we use a cycle between all the elements of Natives (**NativeManager** has the Function Destroy())
                    // filtering all the Missing objects...
                    for (int i = 0; i < proceduralGenerator.Natives.Count; i++)
                    {
                        // ...if the native exists (still Alive)...
                        if (proceduralGenerator.Natives[i])
                        {
                            // ... if we are in detection ditance of the native...
                            if (Vector3.Distance(transform.position, proceduralGenerator.Natives[i].transform.position) <= detectionDistance)
                            {
                                // Set a special control flag to if the enemy is attacking a native
                                attackingNative = true;

                                // Make that native the new "target"

                                target = proceduralGenerator.Natives[i];
                                // The first native in list order that is in range wins.
                                targetIEntity = target.GetComponent<IEntity>();
                                currentState = Constants.EnemyState.Attacking;

                                break;
                            }
                        }
                        // ...otherwise remove the native from the Native list in the proceduralGenerator, because it isn't missing, but Destroyed...
                        else
                        {
                            // A destroyed native stays in the list but tests false. Removing it
                            // and stepping i back keeps the next entry from being skipped; this
                            // edits the generator's shared list.
                            proceduralGenerator.Natives.Remove(proceduralGenerator.Natives[i]);
                            i--;
                        }
                    }
                }

                // The enemy have a scriptable var that keep track of all the building within the island, so it currently cont check if a new building exist within the island
                for (int i = 0; i < objects.Length; i++)
                {
                    // If the building is within the detection distance...
                    if (currentState != Constants.EnemyState.Attacking && Vector3.Distance(objects[i].gameObject.transform.position, transform.position) <= detectionDistance)
                    {
                        // ...the enemy will directo to that building and the state will become "Destroying"
                        destroyDirection = objects[i].gameObject.transform.position;
                        // The loop does not stop at the first match. Each later building in range
                        // overwrites it, so the last one in FindObjectsOfType order is chosen.
                        buildingToDestroy = objects[i];
                        currentState = Constants.EnemyState.Detroying;
                        // A new target clears the arrival flag so Update steers toward it again.
                        reachedPoint = false;
                    }
                }
            }
            // ...if the enemy is destroying a building...
            else if (currentState == Constants.EnemyState.Detroying)
            {
                // ...if the player enter detection range, stop the destroying and start attacking...
                if (Vector3.Distance(transform.position, Player.gameObject.transform.position) <= detectionDistance)
                {
                    // Restores the values OnTriggerEnter zeroed on arrival, so the enemy can move
                    // toward the player again.
                    navMeshAgent.acceleration = agentAcc;
                    navMeshAgent.velocity = agentVel;
                    navMeshAgent.speed = speed;
                    target = Player;
                    targetIEntity = Player.GetComponent<IEntity>();
                    currentState = Constants.EnemyState.Attacking;

                }
                // ...otherwise, if the building is gone before the enemy reached it, search again...
                else if (!buildingToDestroy)
                {
                    // The building was destroyed before arrival or during the attack.
                    currentState = Constants.EnemyState.Searching;
                    navMeshAgent.ResetPath();
                }
                // ...otherwise, we continue destroing the building...
                else
                {
                    for (int i = 0; i < proceduralGenerator.Natives.Count; i++)
                    {
                        // ...if the native exists (still Alive)...
                        if (proceduralGenerator.Natives[i])
                        {
                            // ... if we are in detection ditance of the native, make it the target...
                            if (Vector3.Distance(transform.position, proceduralGenerator.Natives[i].transform.position) <= detectionDistance)
                            {
                                target = proceduralGenerator.Natives[i];
                                targetIEntity = target.GetComponent<IEntity>();
                                currentState = Constants.EnemyState.Attacking;

                                break;
                            }
                        }
                        // ...otherwise remove the native from the Native list in the proceduralGenerator, because it isn't missing, but Destroyed...
                        else
                        {
                            // Same pruning as the Searching scan: remove the destroyed entry and
                            // recheck index i.
                            proceduralGenerator.Natives.Remove(proceduralGenerator.Natives[i]);
                            i--;
                        }
                    }
                }
            }
            // ...then wait checkTimer amount of "seconds"...
            yield return new WaitForSeconds(checkTimer);
        }

    }

    // This method back away the enemy, with movement only forward but animation backwards
    void backAway(Vector3 direction)
    {
        // Called with the offset from target to enemy, so the step moves away from the target. No
        // rotation is applied, so the enemy keeps facing it while the backward animation plays.
        animator.SetBool("IsRunningForward", false);
        animator.SetBool("IsRunningBackward", true);
        // Calculations of the new direction, deciding how to move it based of the correct direction (not horizontal controlled by joystick, more like directional movement)
        Vector3 newDirection = new Vector3(direction.x, -1, direction.z);
        // Normalizing the vector (for better management of the possible layout configuration)
        newDirection = Vector3.Normalize(newDirection);
        // Apply the client IRL player movement, not controlling the player with force but only telling where to move (and consenquently moving faster if higher SPEED var)
        navMeshAgent.Move(newDirection * speed * Time.deltaTime);
    }

    // NEW METHOD BASED ON NavMeshAgent

    // THIS METHOD MOVES THE PLAYER IN THE DESIRED DIRECTION (direction is then normalized inside the method)

    void moveEnemyInDirection(Vector3 direction)
    {
        // Set the animation to "Running" if the enemy is moving...
        animator.SetBool("IsRunningForward", true);

        // Calculations of the new direction, deciding how to move it based of the correct direction (not horizontal controlled by joystick, more like directional movement)
        Vector3 newDirection = new Vector3(direction.x, -1, direction.z);

        // Normalizing the vector (for better management of the possible layout configuration)
        newDirection = Vector3.Normalize(newDirection);

        // Apply the client IRL player movement, not controlling the player with force but only telling where to move (and consenquently moving faster if higher SPEED var)
        navMeshAgent.Move(newDirection * speed * Time.deltaTime);

        // Calculating the player gameobject rotation based on the direction of the player and rotating it with a Slerp in "MoveTowards" mode
        // Quaternion uses Radiants not Angles
        // Orient the player in the movement direction

        float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;

        // Slerp manager the movement between the two rotations
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, angle, 0), rotationSpeed * Time.deltaTime);
    }

    // THIS METHOD ROTATES THE ENEMY IN THE DESIRED DIRECTION (direction is then normalized inside the method)

    void rotateEnemyInDirection(Vector3 direction)
    {
        // Quaternion uses Radiants not Angles
        // Orient the player in the movement direction

        float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;

        // Slerp manager the movement between the two rotations
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, angle, 0), rotationSpeed * Time.deltaTime);

    }

    // THIS METHOD MOVES THE PLAYER towards the desired POINT it will automatically calculate the directiom from the player's current position to the goal and call plaerMoveInDirection(direction)

    void moveEnemyToPoint(Vector3 point)
    {
        // Set the animation to "Running" if the enemy is moving to a goal...
        animator.SetBool("IsRunningForward", true);

        // Asks for a path only when the point changes, so calling this every frame does not
        // recompute the path each time.
        if (navMeshAgent.destination != point)
        {
            Vector3 direction = point - transform.position;
            // We give the final destination to the NavMeshAgent. It will recalculate the path in the course of the movement, and adapt to eventual obstable that
            // the enemy could encunter
            navMeshAgent.SetDestination(point);

            // Orient the player in the movement direction (Calculated on the complete point to point, not on the smalles advancements during the actual update)
            float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            // Turns by a single Slerp step, and only on frames where the destination changes.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, angle, 0), rotationSpeed * Time.deltaTime);
        }
    }

    // THIS AN AUTOMATIC UNITY FUNCTION THAT IS FUNCTIONING BECAUSE WE ARE IN A SCRIPT OF AN OBJECT WITH A TRIGGERE COLLIDER ATTACHED TO IT, AND CALLED WHEN AN ENEMY IS INSIDE THIS COLLIDED

    private void OnTriggerEnter(Collider other)
    {
        // If the enemy reached a building on top of which intends to stay, tell him to stop

        if (currentState == Constants.EnemyState.Detroying && !reachedPoint)
        {
            // Any Building-tagged trigger counts, even one other than the building
            // CheckSurroundings picked; buildingToDestroy is reassigned to whatever was touched.
            // If that object has no Building component, damageBuilding finds null and returns to
            // Searching.
            if (other.gameObject.tag == "Building")
            {
                // Also keeps later trigger contacts from starting damageBuilding again, since the
                // check above needs reachedPoint false.
                reachedPoint = true;

                navMeshAgent.ResetPath();
                // Zeroing speed, acceleration and velocity pins the agent in place. Only the
                // Destroying-to-Attacking switch in CheckSurroundings puts them back.
                navMeshAgent.speed = 0f;
                navMeshAgent.acceleration = 0f;
                navMeshAgent.velocity = Vector3.zero;

                // How the enemy knows what building to switch targeting after destroying one.
                buildingToDestroy = other.gameObject.GetComponent<Building>();

                // Stop the running animation now that the enemy reached the goal...
                animator.SetBool("IsRunningForward", false);

                // Start damaging the building
                StartCoroutine(damageBuilding());
            }
        }
 
    }
}

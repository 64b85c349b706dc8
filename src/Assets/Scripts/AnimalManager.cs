/*
 * Runs an animal that wanders the NavMesh, runs from whatever hurts it and, once dead, shows a
 * hide spot. Update drives two states. While roaming it picks a random nearby point every few
 * seconds, and while fleeing it waits out fleeDuration, then roams again at normal speed.
 * takeDamage either switches to fleeing or kills the animal, and at HP 0 both Update and further
 * damage do nothing.
 */
using UnityEngine;
using UnityEngine.AI;

public class AnimalManager : MonoBehaviour, IEntity
{
    private AudioManager audioManager;
    [SerializeField]
    private Animator animator;
    // the hide spot, shown once the animal is dead so the player can skin it
    [SerializeField]
    private GameObject hideSpawnPoint;

    public float maxHP = 50f;
    public float HP;

    private float roamInterval = 4f;
    private float roamRadius = 12f;
    private float fleeDuration = 4f;
    private float speed = 3f;
    private float fleeSpeed = 9f;

    private Constants.AnimalState currentState;
    private NavMeshAgent navMeshAgent;
    private float nextRoamTime;
    private float fleeEndTime;

    private void Start()
    {
        audioManager = FindObjectOfType<AudioManager>();
        if (!audioManager)
        {
            Debug.LogError("audioManager not found");
        }

        navMeshAgent = GetComponent<NavMeshAgent>();
        if (!navMeshAgent)
        {
            Debug.LogError("navMeshAgent not found");
        }

        HP = maxHP;
        navMeshAgent.speed = speed;
        currentState = Constants.AnimalState.Roaming;
    }

    private void Update()
    {
        if (HP <= 0)
        {
            return;
        }
        switch (currentState)
        {
            case Constants.AnimalState.Roaming:
                if (Time.time >= nextRoamTime)
                {
                    animator.SetBool("IsWalking", true);
                    // The target is picked in a 24 by 24 square centred on the animal, and its
                    // height is left unchanged.
                    Vector3 point = transform.position + new Vector3(Random.Range(-roamRadius, roamRadius), 0, Random.Range(-roamRadius, roamRadius));
                    navMeshAgent.SetDestination(point);
                    // The next wander comes 5 to 8 seconds later: roamInterval 4 plus a random 1
                    // to 4.
                    nextRoamTime = Time.time + roamInterval + Random.Range(1f, 4f);
                }
                break;
            case Constants.AnimalState.Fleeing:
                if (Time.time >= fleeEndTime)
                {
                    navMeshAgent.speed = speed;
                    currentState = Constants.AnimalState.Roaming;
                }
                break;
        }
    }

    public void takeDamage(int damage, GameObject attacker)
    {
        if (HP <= 0)
        {
            return;
        }
        // Damage equal to or above the remaining HP kills. With 50 HP, a 50 hit takes the death
        // branch, while a 49 hit leaves 1 HP and the animal flees.
        if (damage < HP)
        {
            audioManager.PlaySound(Constants.painSounds[Random.Range(0, Constants.painSounds.Count)]);
            HP -= damage;
            // run away from whoever hit it
            Vector3 away = transform.position - attacker.transform.position;
            away.y = 0;
            navMeshAgent.speed = fleeSpeed;
            // The flee target lies 12 units straight away from the attacker on the ground plane.
            // If the attacker stands on the same spot, away normalizes to zero and the target is
            // the animal's own position.
            navMeshAgent.SetDestination(transform.position + away.normalized * roamRadius);
            fleeEndTime = Time.time + fleeDuration;
            currentState = Constants.AnimalState.Fleeing;
        }
        else
        {
            audioManager.PlaySound(Constants.deathSounds[Random.Range(0, Constants.deathSounds.Count)]);
            // HP is set to exactly 0 so the HP <= 0 checks stop Update and ignore later hits.
            HP = 0;
            navMeshAgent.ResetPath();
            animator.SetBool("IsDead", true);
            hideSpawnPoint.SetActive(true);
        }
    }

    // called when the animal leaves the island
    public void turnAroundAnimal()
    {
        if (HP > 0)
        {
            navMeshAgent.SetDestination(Constants.IslandCenterCoord);
            // This pushes back the next random wander so the walk toward the centre is not
            // replaced at once.
            nextRoamTime = Time.time + roamInterval;
        }
    }
}

/*
 * Drives a ship that sails toward the island center, unloads enemies, then sails back and removes
 * itself. Update moves it each frame while moving is true. Depart clears moving, and after a
 * five-second wait WaitABit sets returning, so the ship heads back to where it spawned. Depart is
 * called from outside and runs only once per ship: it spawns enemyCount enemies and registers each
 * in the spawn manager's Enemies list. It also sets each enemy's spawn point, type, damage, health
 * and search direction. Start works out the ranged and melee split, so it must run before Depart.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;

public class ShipManager : MonoBehaviour
{
    /// <summary>
    /// World units per second, used for both the trip out and the trip back.
    /// </summary>
    private float speed = 15;
    private bool moving = true;
    AudioManager audioManager;
    public EnemyAndMerchantSpawnManager enemyAndMerchantSpawnManager;
    [SerializeField]
    GameObject Enemy;
    public int enemyCount = 0;
    public int enemyDamage = 0;
    public float enemyMaxHP = 0;
    private Vector3 spawnLocation;
    private bool returning = false;
    private bool departed = false;
    [SerializeField]
    Rigidbody rigidbod;
    public int rangeEnemyCount;
    public int meleeEnemyCount;
    NavMeshSurface navMeshSurface;
    // Start is called before the first frame update
    void Start()
    {
        audioManager = FindObjectOfType<AudioManager>();
        if (!audioManager)
        {
            Debug.LogError("audioManager not found");
        }
        navMeshSurface = FindObjectOfType<NavMeshSurface>();
        if (!navMeshSurface)
        {
            Debug.LogError("didnt find navmeshsurface");
        }
        // Writes into the shared island center so MoveTowards keeps the ship at its own height
        // instead of moving it toward the center's original y.
        Constants.IslandCenterCoord.y = gameObject.transform.position.y;
        spawnLocation = transform.position;
        transform.LookAt(Constants.IslandCenterCoord);
        // After facing the island, the ship is turned half round, so its forward axis points away
        // from the center.
        transform.Rotate(0, 180, 0);
        // Thirty percent, rounded to a whole number, are ranged. An enemyCount of 10 gives 3
        // ranged and 7 melee, 2 gives 1 and 1, and 1 gives 0 and 1.
        rangeEnemyCount = (int)System.Math.Round(enemyCount * 0.3f);
        meleeEnemyCount = enemyCount - rangeEnemyCount;
        // The melee count never drops below 1, even when enemyCount is 0.
        if (meleeEnemyCount <= 0)
        {
            meleeEnemyCount = 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (moving)
        {
            transform.position = Vector3.MoveTowards(transform.position, Constants.IslandCenterCoord, speed * Time.deltaTime);
        }
        else if(returning)
        {
            // Runs only once WaitABit has set returning. While the ship waits after Depart, both
            // flags are false and it stays where it is.
            transform.position = Vector3.MoveTowards(transform.position, spawnLocation, speed * Time.deltaTime);
            // Coming within 3 units of the spawn point removes the ship.
            if(Vector3.Distance(transform.position,spawnLocation)<= 3)
            {
                Destroy(gameObject);
            }
        }

    }
    public void Depart()
    {
        // The departed flag makes the horn, the spawning and the coroutine happen only once.
        if(!departed)
        {
            audioManager.PlaySound("shipHorn");
            Vector3 directionToIsland = Constants.IslandCenterCoord - transform.position;
            float randomDegrees = Random.Range(-15f, 15f);
            // All enemies from this ship share one search direction: the heading to the island
            // turned about the vertical by a random angle of up to 15 degrees either way.
            Vector3 directionToIslandDiverge = Quaternion.AngleAxis(randomDegrees, Vector3.up) * directionToIsland;
            for (int i = 0; i < enemyCount; i++)
            {
                GameObject enemy = Instantiate(Enemy);
                enemyAndMerchantSpawnManager.Enemies.Add(enemy);
                // The spawn point is 12 units from the ship toward the island, or the island
                // center itself if the ship is closer. It is shifted 2 units along x per enemy,
                // then snapped to the nearest NavMesh point at any distance.
                Vector3 temp = Vector3.MoveTowards(transform.position, Constants.IslandCenterCoord, 12f) + new Vector3(i * 2, 0, 0);
                NavMeshHit hit;
                NavMesh.SamplePosition(temp, out hit, Mathf.Infinity, navMeshSurface.layerMask);
                Vector3 tempPosition = hit.position;
                EnemyManager currEnemyManager = enemy.gameObject.GetComponent<EnemyManager>();
                if (currEnemyManager)
                {
                    // A sampled position of exactly zero is treated as no hit, and the unsnapped
                    // point at height 6 is used instead.
                    if (tempPosition != Vector3.zero)
                    {
                        currEnemyManager.positionToSpawn = tempPosition;
                    }
                    else
                    {
                        currEnemyManager.positionToSpawn = new Vector3(temp.x,6.0f,temp.z);
                    }
                    
                    // The first rangeEnemyCount enemies spawned are ranged and the rest are melee.
                    if (i < rangeEnemyCount)
                    {
                        currEnemyManager.enemyType = Constants.EnemyType.Ranged;
                    }
                    else
                    {
                        currEnemyManager.enemyType = Constants.EnemyType.Melee;
                    }
                    currEnemyManager.enemyDamage = enemyDamage;
                    currEnemyManager.searchDirection = directionToIslandDiverge;
                    currEnemyManager.maxHP = enemyMaxHP;
                }
            }
            departed = true;
            moving = false;
            // Kinematic while waiting, so forces do not move the ship during unloading.
            rigidbod.isKinematic = true;
            StartCoroutine(WaitABit());
        }
        
    }
    IEnumerator WaitABit()
    {
        yield return new WaitForSeconds(5.0f);
        this.transform.Rotate(0, 180, 0);
        rigidbod.isKinematic = false;
        returning = true;
        StartCoroutine(ReturnFailed());
    }
    IEnumerator ReturnFailed()
    {
        // If the ship has not come within 3 units of its spawn point after 100 seconds, it is
        // destroyed anyway.
        yield return new WaitForSeconds(100.0f);
        Destroy(gameObject);
    }
}

/*
 * Enemy ships and merchant ships arrive over a list of Terrain sections, with difficulty rising
 * over time. Start launches three coroutines. UpdateDificulty raises damage, HP and crew count
 * every second. SpawnShipsCouroutine sets timeOut during each attack wait and spawns one enemy
 * ship when the wait ends. WaitForTimeOut brings a merchant every timeBetweenMerchantsArrival
 * seconds, but only while timeOut is true. This object's trigger collider chains the attacks: an
 * enemy ship entering it departs and starts the next wait, so only one attack cycle runs at a
 * time. sectionSpawnCounts keeps enemy ships spread evenly across sections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class EnemyAndMerchantSpawnManager : MonoBehaviour
{
    [SerializeField] private List<Terrain> Sections;
    private Dictionary<Terrain, int> sectionSpawnCounts = new Dictionary<Terrain, int>();
    [SerializeField] private GameObject EnemyShipPrefab;
    
    [SerializeField] private GameObject MerchantShipPrefab; // Prefab of the merchant ship
    public List<GameObject> Enemies = new List<GameObject>();
    [SerializeField] private CapsuleCollider capsuleCollider;
    private float timeBetweenAttacks = 500; // a postive float stating how often enemies attack 
    public bool timeOut = false;
    private float timeBetweenMerchantsArrival = 400;
    private float elapsedTime = 0; // at every second this stat increases
    private int enemyDamage;
    private int enemyBaseDamage = 16;
    public float damageIncreaseRate = 0.04f;
    private float enemyHP;
    private float enemyBaseHP = 100;
    public float HPIncreaseRate = 0.065f;
    private int enemyCount;
    private int enemyBaseCount = 1;
    public float enemyCountIncreaseRate = 0.007f;
    
    private HUDManager hUDManager;
    

    void Start()
    {
        enemyDamage = enemyBaseDamage;
        enemyHP = enemyBaseHP;
        enemyCount = enemyBaseCount;
        hUDManager = GameObject.FindObjectOfType<HUDManager>();
        if (!hUDManager)
        {
            Debug.LogError("hUDManager not found");
        }
        foreach (var section in Sections)
        {
            sectionSpawnCounts[section] = 0;
        }
        StartCoroutine(SpawnShipsCouroutine());
        StartCoroutine(WaitForTimeOut());

        StartCoroutine(UpdateDificulty());
    }
    
    IEnumerator UpdateDificulty()
    {
        while (Application.isPlaying)
        {
            // One is added per loop pass. WaitForSeconds waits at least a second, so this only
            // roughly tracks seconds since Start.
            elapsedTime += 1;

            // Growth is linear. At 200 ticks: damage = round(0.04*200)+16 = 24, HP =
            // round(0.065*200)+100 = 113, count = round(0.007*200)+1 = 2.
            enemyDamage = Mathf.RoundToInt(damageIncreaseRate * elapsedTime) + enemyBaseDamage;
            enemyHP =  Mathf.RoundToInt(HPIncreaseRate * elapsedTime) + enemyBaseHP;
            enemyCount = Mathf.RoundToInt(enemyCountIncreaseRate * elapsedTime) + enemyBaseCount;
            
            yield return new WaitForSeconds(1);
        }
    }

    private void HandleMerchant()
    {
        Terrain section = Sections[Random.Range(0, Sections.Count)];
        Vector3 spawnCoord = GetRandomCoordinateInTerrain(section);
        GameObject merchantShip = Instantiate(MerchantShipPrefab);
        merchantShip.transform.position = spawnCoord;
    }
    
    

    IEnumerator WaitForTimeOut()
    {
        while (true)
        {
            yield return new WaitForSeconds(timeBetweenMerchantsArrival);
            // Once the interval has passed, the merchant waits, checking every 5 seconds, until an
            // attack wait is in progress.
            while (!timeOut)
            {
                yield return new WaitForSeconds(5);
            }
            HandleMerchant();
        }
    }
    
    private void SpawnShip()
    {
        // Only enemy ships are counted per section. Merchants pick a section uniformly in
        // HandleMerchant.
        Terrain section = ChooseSection();
        if (section)
        {
            sectionSpawnCounts[section]++;
            GameObject ship = Instantiate(EnemyShipPrefab);
            ShipManager shipManager = ship.GetComponent<ShipManager>();
            if (shipManager)
            {
                // Stats are copied at spawn time, so each ship keeps the difficulty of the moment
                // it was created.
                shipManager.enemyDamage = enemyDamage;
                shipManager.enemyMaxHP = enemyHP;
                shipManager.enemyCount = enemyCount;
                shipManager.enemyAndMerchantSpawnManager = this;
            }
            Vector3 spawnCoord = GetRandomCoordinateInTerrain(section);
            ship.transform.position = spawnCoord;
        }
    }

    private Vector3 GetRandomCoordinateInTerrain(Terrain terrain)
    {
        Vector3 size = terrain.terrainData.size;
        // A Terrain's transform position is its corner, so adding a random 0..size offset samples
        // anywhere on that terrain's footprint.
        float randomX = terrain.transform.position.x + Random.Range(0f, size.x);
        float randomZ = terrain.transform.position.z + Random.Range(0f, size.z);
        // The height comes from a downward ray cast from y = 10 at the chosen x and z.
        float randomY = getTerrainHeight(new Vector3(randomX, 10, randomZ));
        return new Vector3(randomX, randomY, randomZ);
    }

    private Terrain ChooseSection()
    {
        // Example: with counts A=2, B=0 and C=1 the average is 1, so only B is below it and B is
        // picked. When all counts are equal, no section is below the average and the fallback
        // picks uniformly.
        float averageSpawnCount = (float)GetOverallSpawnCount() / Sections.Count;
        // The dictionary indexer requires every section to have a key; Start sets each one to 0.
        List<Terrain> underRepresentedSections = Sections.FindAll(section => sectionSpawnCounts[section] < averageSpawnCount);
        if (underRepresentedSections.Count > 0)
        {
            return underRepresentedSections[Random.Range(0, underRepresentedSections.Count)];
        }
        return Sections[Random.Range(0, Sections.Count)];
    }

    private int GetOverallSpawnCount()
    {
        int sum = 0;
        foreach (var count in sectionSpawnCounts.Values)
        {
            sum += count;
        }
        return sum;
    }

    /// <summary>
    /// This runs one wait and spawns one ship, then ends. OnTriggerEnter restarts it when that ship
    /// arrives.
    /// </summary>
    IEnumerator SpawnShipsCouroutine()
    {
        timeOut = true;
        yield return new WaitForSeconds(timeBetweenAttacks);
        timeOut = false;
        SpawnShip();
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Ship")
        {
            ShipManager shipManager = other.gameObject.GetComponent<ShipManager>();
            if (shipManager)
            {
                hUDManager.makeAttackHUDnotification(other.transform.position);
                shipManager.Depart();
                // Restarting only when no wait is running keeps two attack waits from overlapping.
                if (!timeOut)
                {
                    StartCoroutine(SpawnShipsCouroutine());
                }
            }

        }
        else if(other.tag == "MerchantShip")
        {
            MerchantShipManager merchantShipManager = other.gameObject.GetComponent<MerchantShipManager>();
            // The docked check stops a ship that is already docked from docking again or raising
            // another notification.
            if (merchantShipManager && !merchantShipManager.docked)
            {
                hUDManager.makeMErchantHUDnotification(other.transform.position);
                merchantShipManager.Dock();
            }
        }
        
    }

    private void OnTriggerExit(Collider other)
    {
        // Enemies and animals that leave the trigger area are sent back.
        if (other.tag == "Enemy")
        {
            EnemyManager enemy = other.gameObject.GetComponent<EnemyManager>();
            if (enemy)
            {
                enemy.TurnAround();
            }
        }else if (other.tag == "Animal")
        {
            AnimalManager animal = other.gameObject.GetComponent<AnimalManager>();
            if (animal)
            {
                animal.turnAroundAnimal();
            }
        }
        
        
    }
    
    private float getTerrainHeight(Vector3 position)
    {
        Vector3 direction = Vector3.down;
        float distance = 100.0f;
        RaycastHit hit;
    
        // The ray reaches 100 units down. Only a hit on a collider tagged "Water" returns its
        // height; a miss or any other surface gives the fixed height 3.
        if (Physics.Raycast(position, direction, out hit, distance))
        {
            if (hit.collider.CompareTag("Water"))
            {
                return hit.point.y;
            }
        }
        return 3;
    }
    
}

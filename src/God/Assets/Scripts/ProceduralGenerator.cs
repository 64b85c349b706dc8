/*
 * Scatters resources, grass, rocks, animals and a native camp over a terrain island, then bakes
 * its NavMesh. Start must run first: it caches the construction sites, the terrain bounds and
 * corners, builds four texture zones and one weighted SpawnPoint per resource, and fills the rock
 * variant list. generate() and placeEnvironmentalObjects() then drive placement through shared
 * helpers: three point pickers (whole terrain, zone rectangle, beach), GetTextureIndexAtPosition
 * for the dominant splat layer, getTerrainHeight for the surface, and isNearAnotherObject for
 * spacing. Spawned objects are recorded in the public per-type lists, which the spacing check and
 * spawnAnimalCourutine later read.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;

public class ProceduralGenerator : MonoBehaviour
{
    /// <summary>
    /// Its Enemies list is paused and resumed together with this component's animals and natives
    /// during an animal respawn.
    /// </summary>
    [SerializeField] private EnemyAndMerchantSpawnManager enemyAndMerchantSpawnManager;
    [SerializeField] private NavMeshSurface surface;
    /// <summary>
    /// Prefabs instantiated by the spawn routines. SpawnSpawnPoint files each new instance into a
    /// list by comparing the SpawnPoint's prefab against these references, so if two fields held
    /// the same prefab the first matching branch would win.
    /// </summary>
    [SerializeField] private GameObject Tree, Boulder, IronStone, FiberCrop, Animal, CoalStone, Bush, Grass, Rock1, Rock2, Native;
    // Structure Prefabs
    [SerializeField] private GameObject AlchemyTable, Furnace, Sawmill, Shipyard, Stonecutter, TannigRack, WeavingMachine, Tent, Campfire;
    [SerializeField] private Terrain island;
    public List<(Constants.BuildingType, bool)> Structures = new List<(Constants.BuildingType, bool)>();
    /// <summary>
    /// Live instances of each resource. isNearAnotherObject measures new candidates against these
    /// lists, so each must be filled before later resources are placed for spacing to apply between
    /// them.
    /// </summary>
    public List<GameObject> Trees = new List<GameObject>();
    public List<GameObject> Boulders = new List<GameObject>();
    public List<GameObject> IronStones = new List<GameObject>();
    public List<GameObject> FiberCrops = new List<GameObject>();
    public List<GameObject> Animals = new List<GameObject>();
    public List<GameObject> CoalStones = new List<GameObject>();
    public List<GameObject> Bushes = new List<GameObject>();
    List<GameObject> Enemies;
    public List<GameObject> Natives = new List<GameObject>();
    /// <summary>
    /// Holds Rock1 and Rock2, added in Start; PlaceRocks picks one of them at random for every
    /// rock.
    /// </summary>
    private List<GameObject> RockVersions = new List<GameObject>();
    /// <summary>
    /// Only PlaceRocks reads this list, to keep rocks apart from one another.
    /// </summary>
    private List<GameObject> Rocks = new List<GameObject>();
    /// <summary>
    /// step is the march distance per iteration in GetRandomCoordinateOnBeach; threshold is the
    /// Perlin value a grass cell must exceed in PlaceGrass.
    /// </summary>
    float step = 6, threshold = 0.35f;
    /// <summary>
    /// Perlin frequency for PlaceGrass: sample coordinates run from 0 to scale across the terrain,
    /// so a larger value gives smaller, more frequent grass patches.
    /// </summary>
    public float scale = 5;
    // Island info
    private float terrainMaxX, terrainMaxZ;
    private float terrainMinX, terrainMinZ;
    /// <summary>
    /// Whole-unit terrain extent, truncated from the float size in Start, that bounds the
    /// PlaceGrass grid.
    /// </summary>
    private int terrainWidth, terrainHeight;

    // NATIVE ZONE
    private Vector3 NativeZoneTopRight, NativeZoneTopLeft, NativeZonebotLeft, NativeZonebotRight;
    /// <summary>
    /// World-space corners of the terrain, set in Start; PlaceNativeZone uses them as the edges a
    /// camp corner may not cross.
    /// </summary>
    private Vector3 islandTopLeft, islandTopRight, islandBotLeft, islandBotRight;
    // Spawn Rules
    private float minTerrainHeight = 3, spawnPointHeight = 3.8948f;

    /// <summary>
    /// One weighted placement rule per resource, built in Start and consumed by SpawnSpawnPoint.
    /// </summary>
    SpawnPoint TreeSP, BoulderSP, IronStoneSP, FiberCropSP, AnimalSP, CoalStoneSP, BushSP;

    /// <summary>
    /// Cached once in Start, so construction sites created afterwards are not seen by
    /// isNearAnotherObject.
    /// </summary>
    private ConstructionSite[] constructionSites;
    /// <summary>
    /// Must run before generate or placeEnvironmentalObjects, since both depend on the SpawnPoints,
    /// bounds, grid size and rock variants set here.
    /// </summary>
    void Start()
    {
        constructionSites = FindObjectsOfType<ConstructionSite>();
        TerrainData data = island.terrainData;
        // Top corners are the terrain origin shifted by its full size along z; bottom corners keep
        // the origin's z.
        islandTopLeft = island.transform.position + new Vector3(0, 0, data.size.z);
        islandTopRight = islandTopLeft + new Vector3(data.size.x, 0, 0);
        islandBotLeft = island.transform.position;
        islandBotRight = islandBotLeft + new Vector3(data.size.x, 0, 0);

        // Zones
        Zone YellowGreyZone = new Zone { maxX = Constants.yellowDirtPoint.x, minX = Constants.yellowGreenPoint.x, maxZ = Constants.centerPoint.z, minZ = 18, textureIndex = 4 }; // Yellow Grey Zone, islandTexture index 4
        // Each zone is an axis-aligned rectangle paired with the splat layer a point inside it
        // must show; GetRandomCoordinateInZone keeps sampling the rectangle until that layer
        // dominates.
        Zone GreenZone = new Zone { maxX = Constants.greenDirtPoint.x, minX = Constants.yellowGreenPoint.x, maxZ = Constants.greenDirtPoint.z, minZ = Constants.yellowGreenPoint.z, textureIndex = 0 }; // Green Zone, islandTextureIndex 0
        Zone YellowDirtZone = new Zone { maxX = 197.9f, minX = Constants.centerPoint.x, maxZ = Constants.greenDirtPoint.z, minZ = Constants.yellowDirtPoint.z, textureIndex = 5 }; // Yellow dirt zone, islandTextureIndex 5
        // The beach rectangle spans the whole terrain with layer 2, the same layer
        // GetRandomCoordinateOnBeach searches for.
        Zone Beach = new Zone { maxX = island.transform.position.x + island.terrainData.size.x, minX = island.transform.position.x, maxZ = island.transform.position.z + island.terrainData.size.z, minZ = island.transform.position.z, textureIndex = 2 }; // Beach Zone



        Vector3 islandSize = island.terrainData.size;
        terrainMaxX = island.transform.position.x + islandSize.x;
        terrainMinX = island.transform.position.x;
        terrainMaxZ = island.transform.position.z + islandSize.z;
        terrainMinZ = island.transform.position.z;

        // Weights are percentages read as cumulative bands in SpawnSpawnPoint, and each SpawnPoint
        // here sums to 100. For trees a roll of 0–9 picks the beach, 10–59 the green zone, 60–79
        // the dirt zone and 80–99 the yellow-grey zone; the last band compares with <=, so every
        // roll from 0 to 99 lands somewhere.
        TreeSP = new SpawnPoint();
        TreeSP.beachProbability = (10, Beach);
        TreeSP.grassProbability = (50, GreenZone);
        TreeSP.DirtProbability = (20, YellowDirtZone);
        TreeSP.yellowGrassProbability = (20, YellowGreyZone);
        TreeSP.gameObject = Tree;

        BoulderSP = new SpawnPoint();
        BoulderSP.beachProbability = (70, Beach);
        BoulderSP.grassProbability = (10, GreenZone);
        BoulderSP.DirtProbability = (10, YellowDirtZone);
        BoulderSP.yellowGrassProbability = (10, YellowGreyZone);
        BoulderSP.gameObject = Boulder;


        IronStoneSP = new SpawnPoint();
        IronStoneSP.beachProbability = (40, Beach);
        IronStoneSP.grassProbability = (15, GreenZone);
        IronStoneSP.DirtProbability = (20, YellowDirtZone);
        IronStoneSP.yellowGrassProbability = (25, YellowGreyZone);
        IronStoneSP.gameObject = IronStone;

        FiberCropSP = new SpawnPoint();
        FiberCropSP.beachProbability = (5, Beach);
        FiberCropSP.grassProbability = (15, GreenZone);
        FiberCropSP.DirtProbability = (70, YellowDirtZone);
        FiberCropSP.yellowGrassProbability = (10, YellowGreyZone);
        FiberCropSP.gameObject = FiberCrop;

        AnimalSP = new SpawnPoint();
        AnimalSP.beachProbability = (10, Beach);
        AnimalSP.grassProbability = (10, GreenZone);
        AnimalSP.DirtProbability = (10, YellowDirtZone);
        AnimalSP.yellowGrassProbability = (70, YellowGreyZone);
        AnimalSP.gameObject = Animal;

        CoalStoneSP = new SpawnPoint();
        CoalStoneSP.beachProbability = (10, Beach);
        CoalStoneSP.grassProbability = (10, GreenZone);
        CoalStoneSP.DirtProbability = (40, YellowDirtZone);
        CoalStoneSP.yellowGrassProbability = (40, YellowGreyZone);
        CoalStoneSP.gameObject = CoalStone;

        BushSP = new SpawnPoint();
        BushSP.beachProbability = (10, Beach);
        BushSP.grassProbability = (70, GreenZone);
        BushSP.DirtProbability = (10, YellowDirtZone);
        BushSP.yellowGrassProbability = (10, YellowGreyZone);
        BushSP.gameObject = Bush;

        // Casting to int drops any fractional part of the terrain size.
        terrainWidth = (int)(terrainMaxX - terrainMinX);
        terrainHeight = (int)(terrainMaxZ - terrainMinZ);
        RockVersions.Add(Rock1);
        RockVersions.Add(Rock2);
    }

    /// <summary>
    /// Order matters: resources go first, each pass spacing itself against the lists filled by
    /// earlier passes, then grass and rocks, then the NavMesh bake. Animals and the native camp are
    /// placed only after the bake.
    /// </summary>
    public void generate()
    {
        SpawnSpawnPoint(TreeSP, Constants.numberOfTrees);
        SpawnSpawnPoint(BoulderSP, Constants.numberOfBoulders);
        SpawnSpawnPoint(IronStoneSP, Constants.numberOfIronStones);
        SpawnSpawnPoint(FiberCropSP, Constants.numberOfCrops);
        SpawnSpawnPoint(CoalStoneSP, Constants.numberOfCoalStones);
        SpawnSpawnPoint(BushSP, Constants.numberOfBushes);
        PlaceGrass(Grass, island);
        PlaceRocks(island);
        // NavMesh
        surface.BuildNavMesh();
        // Animals
        SpawnSpawnPoint(AnimalSP, Constants.numberOfAnimals);
        PlaceNativeZone();
    }

    /// <summary>
    /// Same sequence as generate without the resource and animal passes; the existing resource
    /// lists are left as they are.
    /// </summary>
    public void placeEnvironmentalObjects()
    {
        PlaceGrass(Grass, island);

        PlaceRocks(island);
        // NavMesh
        surface.BuildNavMesh();
        PlaceNativeZone();
    }

    /// <summary>
    /// Picks a zone with the same cumulative-percentage bands as SpawnSpawnPoint, then keeps
    /// rerolling both zone and point until the point is at least bushesMinDistanceFromTrees from
    /// every tree. There is no retry limit, and the only spacing check is against Trees.
    /// </summary>
    private void spawnBushes(SpawnPoint spawnPoint, int count)
    {
        for (int i = 0; i < count; i++)
        {
            int randomValue = Random.Range(0, 100);
            Vector3 position = Vector3.zero;
            if (randomValue < spawnPoint.beachProbability.Item1)
            {

                position = GetRandomCoordinateOnBeach(island);
            }
            else if (randomValue < spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1)
            {
                position = GetRandomCoordinateInZone(island, spawnPoint.grassProbability.Item2);
            }
            else if (randomValue < spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1 + spawnPoint.DirtProbability.Item1)
            {
                position = GetRandomCoordinateInZone(island, spawnPoint.DirtProbability.Item2);
            }
            else if (randomValue <= spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1 + spawnPoint.DirtProbability.Item1 + spawnPoint.yellowGrassProbability.Item1)
            {
                position = GetRandomCoordinateInZone(island, spawnPoint.yellowGrassProbability.Item2);
            }
            bool foundValidSpot = false;
            while (!foundValidSpot)
            {
                bool isTooClose = false;
                foreach (GameObject item in Trees)
                {
                    if (Vector3.Distance(item.transform.position, position) < Constants.bushesMinDistanceFromTrees)
                    {
                        isTooClose = true;
                        break;
                    }
                }
                if (isTooClose)
                {
                    randomValue = Random.Range(0, 100);
                    if (randomValue < spawnPoint.beachProbability.Item1)
                    {

                        position = GetRandomCoordinateOnBeach(island);
                    }
                    else if (randomValue < spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1)
                    {
                        position = GetRandomCoordinateInZone(island, spawnPoint.grassProbability.Item2);
                    }
                    else if (randomValue < spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1 + spawnPoint.DirtProbability.Item1)
                    {
                        position = GetRandomCoordinateInZone(island, spawnPoint.DirtProbability.Item2);
                    }
                    else if (randomValue <= spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1 + spawnPoint.DirtProbability.Item1 + spawnPoint.yellowGrassProbability.Item1)
                    {
                        position = GetRandomCoordinateInZone(island, spawnPoint.yellowGrassProbability.Item2);
                    }
                }
                else
                {
                    foundValidSpot = true;
                }
            }
            GameObject go = Instantiate(spawnPoint.gameObject);
            Bushes.Add(go);
            go.transform.position = position;
        }
    }

    /// <summary>
    /// After hideWaitTime seconds, adds one animal and rebakes the NavMesh. Animals, enemies and
    /// natives are deactivated during BuildNavMesh and reactivated afterwards, so all of them end
    /// up active even if some were inactive before.
    /// </summary>
    private IEnumerator spawnAnimalCourutine()
    {
        yield return new WaitForSeconds(Constants.hideWaitTime);
        SpawnSpawnPoint(AnimalSP, 1);
        for (int i = 0; i < Animals.Count; i++)
        {
            // A destroyed GameObject converts to false through Unity's bool operator; its entry is
            // removed and i is decremented so the element shifted into slot i is still checked.
            if (Animals[i])
            {
                if (Animals[i].activeSelf)
                {
                    Animals[i].SetActive(false);
                }
            }
            else
            {
                Animals.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < enemyAndMerchantSpawnManager.Enemies.Count; i++)
        {
            if (enemyAndMerchantSpawnManager.Enemies[i])
            {
                if (enemyAndMerchantSpawnManager.Enemies[i].activeSelf)
                {
                    enemyAndMerchantSpawnManager.Enemies[i].SetActive(false);
                }
            }
            else
            {
                enemyAndMerchantSpawnManager.Enemies.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < Natives.Count; i++)
        {
            Natives[i].SetActive(false);
        }
        // Rebuilt while the animals, enemies and natives above are inactive.
        surface.BuildNavMesh();
        for (int i = 0; i < Animals.Count; i++)
        {
            Animals[i].SetActive(true);
        }

        for (int i = 0; i < enemyAndMerchantSpawnManager.Enemies.Count; i++)
        {
            enemyAndMerchantSpawnManager.Enemies[i].SetActive(true);
        }

        for (int i = 0; i < Natives.Count; i++)
        {
            Natives[i].SetActive(true);
        }
    }

    /// <summary>
    /// Returns at once; the animal appears only after the wait inside the coroutine.
    /// </summary>
    public void spawnAnimal()
    {
        StartCoroutine(spawnAnimalCourutine());
    }

    /// <summary>
    /// Searches for a square camp of side nativeZoneSize whose four corners all lie on layer 0, 4
    /// or 5, above minTerrainHeight and inside the island. If any corner fails, a new random
    /// top-left corner is drawn and the whole square is rechecked, with no attempt limit. Natives,
    /// four tents and a campfire are then placed in the accepted square.
    /// </summary>
    private void PlaceNativeZone()
    {
        Vector3 potentialSpawnPoint = GetRandomCoordinateInTerrain(island);
        bool found = false;
        int foundTextureIndex;
        float minZ, minX, range;
        Vector3 campfire;
        while (!found)
        {
            bool isValidTile = false;
            // First corner: keep drawing random points until one is on an allowed layer and higher
            // than minTerrainHeight; its y becomes the surface height plus half of
            // spawnPointHeight, an offset the tents later remove.
            while (!isValidTile)
            {
                NativeZoneTopLeft = potentialSpawnPoint;
                foundTextureIndex = GetTextureIndexAtPosition(NativeZoneTopLeft.x, NativeZoneTopLeft.z);
                if (foundTextureIndex == 0 || foundTextureIndex == 4 || foundTextureIndex == 5)
                {

                    float foundHeight = getTerrainHeight(NativeZoneTopLeft);
                    if (foundHeight > minTerrainHeight)
                    {
                        isValidTile = true;
                        NativeZoneTopLeft.y = foundHeight + (spawnPointHeight / 2);
                    }
                    else
                    {
                        isValidTile = false;
                        potentialSpawnPoint = GetRandomCoordinateInTerrain(island);
                    }
                }
                else
                {
                    isValidTile = false;
                    potentialSpawnPoint = GetRandomCoordinateInTerrain(island);
                }
            }
            if (isValidTile)
            {
                isValidTile = false;
                // Top-right lies nativeZoneSize further along x and must stay left of the island's
                // right edge.
                NativeZoneTopRight = NativeZoneTopLeft + new Vector3(Constants.nativeZoneSize, 0, 0);
                if (NativeZoneTopRight.x < islandTopRight.x)
                {
                    foundTextureIndex = GetTextureIndexAtPosition(NativeZoneTopRight.x, NativeZoneTopRight.z);
                    if (foundTextureIndex == 0 || foundTextureIndex == 4 || foundTextureIndex == 5)
                    {
                        float foundHeight = getTerrainHeight(NativeZoneTopRight);
                        if (foundHeight > minTerrainHeight)
                        {
                            isValidTile = true;
                            NativeZoneTopRight.y = foundHeight + (spawnPointHeight / 2);
                        }
                        else
                        {
                            isValidTile = false;
                        }
                    }
                    else
                    {
                        isValidTile = false;
                    }
                }
                else
                {
                    isValidTile = false;
                }
            }
            if (isValidTile)
            {
                isValidTile = false;
                // Bottom-left lies nativeZoneSize back along z and must stay above the island's
                // lower edge.
                NativeZonebotLeft = NativeZoneTopLeft + new Vector3(0, 0, -Constants.nativeZoneSize);
                if (NativeZonebotLeft.z > islandBotLeft.z)
                {
                    foundTextureIndex = GetTextureIndexAtPosition(NativeZonebotLeft.x, NativeZonebotLeft.z);
                    if (foundTextureIndex == 0 || foundTextureIndex == 4 || foundTextureIndex == 5)
                    {
                        float foundHeight = getTerrainHeight(NativeZonebotLeft);
                        if (foundHeight > minTerrainHeight)
                        {
                            isValidTile = true;
                            NativeZonebotLeft.y = foundHeight + (spawnPointHeight / 2);
                        }
                        else
                        {
                            isValidTile = false;
                        }
                    }
                    else
                    {
                        isValidTile = false;
                    }
                }
                else
                {
                    isValidTile = false;
                }
            }
            if (isValidTile)
            {
                isValidTile = false;
                NativeZonebotRight = NativeZoneTopRight + new Vector3(0, 0, -Constants.nativeZoneSize);
                // Bottom-right is checked against both the lower and the right edge.
                if (NativeZonebotRight.z > islandBotRight.z && NativeZonebotRight.x < islandBotRight.x)
                {
                    foundTextureIndex = GetTextureIndexAtPosition(NativeZonebotRight.x, NativeZonebotRight.z);
                    if (foundTextureIndex == 0 || foundTextureIndex == 4 || foundTextureIndex == 5)
                    {
                        float foundHeight = getTerrainHeight(NativeZonebotRight);
                        if (foundHeight > minTerrainHeight)
                        {
                            isValidTile = true;
                            NativeZonebotRight.y = foundHeight + (spawnPointHeight / 2);
                        }
                        else
                        {
                            isValidTile = false;
                        }
                    }
                    else
                    {
                        isValidTile = false;
                    }
                }
                else
                {
                    isValidTile = false;
                }
            }
            if (isValidTile)
            {
                found = true;
            }
            else
            {
                potentialSpawnPoint = GetRandomCoordinateInTerrain(island);
            }
        }
        for (int i = 0; i < Constants.numberOfNatives; i++)
        {
            // Natives are spread uniformly over the square: x between the bottom corners, z
            // between the bottom-left and top-left corners. Each gets the four corners and the
            // terrain through its NativeManager when one is present, and is raised 2 units above
            // the surface.
            float nativeX = Random.Range(NativeZonebotLeft.x, NativeZonebotRight.x);
            float nativeZ = Random.Range(NativeZonebotLeft.z, NativeZoneTopLeft.z);
            GameObject aux = Instantiate(Native);
            Natives.Add(aux);
            NativeManager manager = aux.GetComponent<NativeManager>();
            if (manager)
            {
                manager.ZoneTopRight = NativeZoneTopRight;
                manager.ZoneTopLeft = NativeZoneTopLeft;
                manager.ZonebotRight = NativeZonebotRight;
                manager.ZonebotLeft = NativeZonebotLeft;
                manager.island = island;
            }
            aux.transform.position = new Vector3(nativeX, getTerrainHeight(new Vector3(nativeX, 5, nativeZ)) + 2, nativeZ);
        }
        // Campfire
        minZ = (NativeZoneTopLeft.z + NativeZonebotLeft.z) / 2;
        // The campfire goes at the square's center: for a top-left corner at x 100, z 80 and a
        // zone size of 20, minX is (100 + 120) / 2 = 110 and minZ is (80 + 60) / 2 = 70. Its
        // height comes from a ray starting at y 5.
        minX = (NativeZoneTopLeft.x + NativeZoneTopRight.x) / 2;
        campfire = new Vector3(minX, getTerrainHeight(new Vector3(minX, 5, minZ)), minZ);
        GameObject tent = Instantiate(Tent);
        // Each tent stands on a corner with the half-spawnPointHeight offset removed, putting it
        // back at the sampled surface height, and is turned to face the campfire.
        tent.transform.position = NativeZoneTopLeft - new Vector3(0, spawnPointHeight / 2, 0);
        tent.transform.LookAt(campfire);

        GameObject tent2 = Instantiate(Tent);
        tent2.transform.position = NativeZoneTopRight - new Vector3(0, spawnPointHeight / 2, 0);
        tent2.transform.LookAt(campfire);


        GameObject tent3 = Instantiate(Tent);
        tent3.transform.position = NativeZonebotLeft - new Vector3(0, spawnPointHeight / 2, 0);
        tent3.transform.LookAt(campfire);

        GameObject tent4 = Instantiate(Tent);
        tent4.transform.position = NativeZonebotRight - new Vector3(0, spawnPointHeight / 2, 0);
        tent4.transform.LookAt(campfire);

        GameObject fire = Instantiate(Campfire);
        fire.transform.position = campfire;
    }
    /// <summary>
    /// Places 50 to 69 rocks (the integer Random.Range excludes its max) anywhere on the terrain
    /// with no layer check, each a random Rock1 or Rock2 instance.
    /// </summary>
    private void PlaceRocks(Terrain terrain)
    {
        int aux = Random.Range(50, 70);
        for (int i = 0; i < aux; i++)
        {
            Vector3 position = GetRandomCoordinateInTerrain(island);
            bool foundValidSpot = false;
            int trys = 0;
            while (!foundValidSpot)
            {

                trys++;
                // After 300 distance checks the search stops and the rock is placed at the last
                // candidate even if it is closer than rocksMutualMinDistance to another rock.
                if (trys > 300)
                {
                    break;
                }
                bool isTooClose = false;
                foreach (GameObject item in Rocks)
                {
                    if (Vector3.Distance(item.transform.position, position) < Constants.rocksMutualMinDistance)
                    {
                        isTooClose = true;
                        break;
                    }
                }
                if (isTooClose)
                {
                    position = GetRandomCoordinateInTerrain(island);
                }
                else
                {
                    foundValidSpot = true;
                }
            }
            GameObject go = Instantiate(RockVersions[Random.Range(0, RockVersions.Count)]);
            go.transform.position = position;
            Rocks.Add(go);
        }
    }

    /// <summary>
    /// Walks a grid with 1.4-unit spacing over the terrain and samples Perlin noise per cell. Where
    /// the noise exceeds threshold and the dominant layer is 0, 4 or 5, two grass instances are
    /// placed: one jittered up to 0.6 units in x and z, and one on the cell itself with a random
    /// yaw.
    /// </summary>
    private void PlaceGrass(GameObject gameObject, Terrain terrain)
    {
        Texture2D noiseTexture = new Texture2D(terrainWidth, terrainHeight);
        for (float x = 0; x < terrainWidth; x += 1.4f)
        {
            for (float z = 0; z < terrainHeight; z += 1.4f)
            {
                // Grid coordinates are normalized to 0..scale: on a terrain 200 units wide with
                // scale 5, x = 70 samples noise at 70 / 200 * 5 = 1.75.
                float xCoord = x / terrainWidth * scale;
                float zCoord = z / terrainHeight * scale;
                float noiseValue = Mathf.PerlinNoise(xCoord, zCoord);
                if (noiseValue > threshold)
                {
                    // The grid is offset by the terrain origin to get world x/z, and the height
                    // comes from a downward ray starting at y 5.
                    Vector3 position = new Vector3(x + terrain.transform.position.x, getTerrainHeight(new Vector3(x + terrain.transform.position.x, 5, z + terrain.transform.position.z)), z + terrain.transform.position.z);
                    int foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
                    if (foundTextureIndex == 0 || foundTextureIndex == 4 || foundTextureIndex == 5)
                    {
                        GameObject aux2 = Instantiate(gameObject);
                        float randomX1 = Random.Range(-0.6f, 0.6f);
                        float randomZ1 = Random.Range(-0.6f, 0.6f);
                        aux2.transform.position = position + new Vector3(randomX1, 0, randomZ1);
                        GameObject aux = Instantiate(gameObject);
                        aux.transform.position = position;
                        aux.transform.Rotate(0, Random.Range(0f, 360f), 0);
                    }
                }
            }
        }
        Destroy(noiseTexture);
    }

    /// <summary>
    /// For each instance, rolls 0–99 and walks the cumulative bands (beach, grass, dirt, yellow
    /// grass) to choose where to sample. For a tree, a roll of 57 is not below 10 but is below 10 +
    /// 50, so it samples the green zone. If a SpawnPoint's weights summed below 100, a roll past
    /// them would leave the position at the world origin.
    /// </summary>
    private void SpawnSpawnPoint(SpawnPoint spawnPoint, int count)
    {
        for (int i = 0; i < count; i++)
        {
            int randomValue = Random.Range(0, 100);
            Vector3 position = Vector3.zero;
            if (randomValue < spawnPoint.beachProbability.Item1)
            {
                int trys = 0;
                position = GetRandomCoordinateOnBeach(island);
                // isNearAnotherObject returns true when the point is clear, so this redraws while
                // the point is crowded, at most 101 redraws, after which the last point is used
                // anyway.
                while (!isNearAnotherObject(position) && trys <= 100)
                {
                    trys++;
                    position = GetRandomCoordinateOnBeach(island);
                }
            }
            else if (randomValue < spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1)
            {
                int trys = 0;
                position = GetRandomCoordinateInZone(island, spawnPoint.grassProbability.Item2);
                while (!isNearAnotherObject(position) && trys <= 100)
                {
                    trys++;
                    position = GetRandomCoordinateInZone(island, spawnPoint.grassProbability.Item2);
                }
            }
            else if (randomValue < spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1 + spawnPoint.DirtProbability.Item1)
            {
                int trys = 0;
                position = GetRandomCoordinateInZone(island, spawnPoint.DirtProbability.Item2);
                while (!isNearAnotherObject(position) && trys <= 100)
                {
                    trys++;
                    position = GetRandomCoordinateInZone(island, spawnPoint.DirtProbability.Item2);
                }
            }
            else if (randomValue <= spawnPoint.beachProbability.Item1 + spawnPoint.grassProbability.Item1 + spawnPoint.DirtProbability.Item1 + spawnPoint.yellowGrassProbability.Item1)
            {
                int trys = 0;
                position = GetRandomCoordinateInZone(island, spawnPoint.yellowGrassProbability.Item2);
                while (!isNearAnotherObject(position) && trys <= 100)
                {
                    trys++;
                    position = GetRandomCoordinateInZone(island, spawnPoint.yellowGrassProbability.Item2);
                }
            }
            // The instance is filed by prefab reference so isNearAnotherObject sees it during
            // later placements; animals go to Animals, which that check does not read.
            GameObject go = Instantiate(spawnPoint.gameObject);
            if (spawnPoint.gameObject == Tree)
            {
                Trees.Add(go);
            }
            else if (spawnPoint.gameObject == Animal)
            {
                Animals.Add(go);
            }
            else if (spawnPoint.gameObject == Boulder)
            {
                Boulders.Add(go);
            }
            else if (spawnPoint.gameObject == IronStone)
            {
                IronStones.Add(go);
            }
            else if (spawnPoint.gameObject == CoalStone)
            {
                CoalStones.Add(go);
            }
            else if (spawnPoint.gameObject == FiberCrop)
            {
                FiberCrops.Add(go);
            }
            else if (spawnPoint.gameObject == Bush)
            {
                Bushes.Add(go);
            }
            go.transform.position = position;
            // Random yaw, then a uniform scale factor between 1 and 1.3 applied to the prefab's
            // own scale.
            go.transform.Rotate(0, Random.Range(0f, 360f), 0);
            Vector3 originalScale = go.transform.localScale;
            go.transform.localScale = originalScale * Random.Range(1f, 1.3f);
        }
    }

    /// <summary>
    /// Returns false as soon as the point is closer than the relevant width to any construction
    /// site, tree, boulder, iron stone, coal stone, fiber crop or bush, and true only when it
    /// clears all of them. Trees use TreeWidth, construction sites ConstructionSiteWidth, the other
    /// resources BoulderWidth. Animals, rocks, grass and natives are not checked, and distances are
    /// measured in full 3D.
    /// </summary>
    private bool isNearAnotherObject(Vector3 position)
    {
        for (int i = 0; i < constructionSites.Length; i++)
        {
            if (Vector3.Distance(constructionSites[i].gameObject.transform.position, position) < Constants.ConstructionSiteWidth)
            {
                return false;
            }
        }
        for (int i = 0; i < Trees.Count; i++)
        {
            if (Vector3.Distance(Trees[i].transform.position, position) < Constants.TreeWidth)
            {
                return false;
            }
        }
        for (int i = 0; i < Boulders.Count; i++)
        {
            if (Vector3.Distance(Boulders[i].transform.position, position) < Constants.BoulderWidth)
            {
                return false;
            }
        }
        for (int i = 0; i < IronStones.Count; i++)
        {
            if (Vector3.Distance(IronStones[i].transform.position, position) < Constants.BoulderWidth)
            {
                return false;
            }
        }
        for (int i = 0; i < CoalStones.Count; i++)
        {
            if (Vector3.Distance(CoalStones[i].transform.position, position) < Constants.BoulderWidth)
            {
                return false;
            }
        }
        for (int i = 0; i < FiberCrops.Count; i++)
        {
            if (Vector3.Distance(FiberCrops[i].transform.position, position) < Constants.BoulderWidth)
            {
                return false;
            }
        }
        for (int i = 0; i < Bushes.Count; i++)
        {
            if (Vector3.Distance(Bushes[i].transform.position, position) < Constants.BoulderWidth)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Marches from Constants.centerPoint in steps of step units until it reaches a point whose
    /// dominant layer is 2 and where a 1-unit downward ray from the surface hits nothing. Leaving
    /// the terrain bounds restarts the march from the center in a new direction; there is no
    /// attempt limit.
    /// </summary>
    private Vector3 GetRandomCoordinateOnBeach(Terrain terrain)
    {
        bool foundValidSpot = true;
        Vector3 direction = GetRandomCoordinateInTerrain(terrain);
        // The direction runs from a random terrain point toward the center, so the march heads
        // away from that point. It keeps the height difference before normalizing, so each
        // horizontal step can be slightly shorter than step.
        direction = Constants.centerPoint - direction;
        direction = direction.normalized;
        Vector3 position = Constants.centerPoint;
        int foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
        // foundValidSpot starts true so the body always runs at least once; the loop exits only
        // when the layer is 2 and the ray missed.
        while (foundTextureIndex != 2 || foundValidSpot)
        {
            foundValidSpot = true;
            position += direction * step;
            if (position.x >= terrainMaxX || position.x <= terrainMinX ||
                position.z >= terrainMaxZ || position.z <= terrainMinZ)
            {
                direction = GetRandomCoordinateInTerrain(terrain);
                direction = Constants.centerPoint - direction;
                direction = direction.normalized;
                position = Constants.centerPoint;
            }
            foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
            Ray ray = new Ray(new Vector3(position.x, getTerrainHeight(new Vector3(position.x, 5, position.z)), position.z), Vector3.down);
            float rayLength = 1.0f;
            if (!(Physics.Raycast(ray, out RaycastHit hit, rayLength)))
            {
                foundValidSpot = false;
            }
        }
        // The found point is pushed a further 0–8 units along the direction and lifted 1.88 above
        // the surface.
        position += direction * Random.Range(0f, 8f);
        return new Vector3(position.x, getTerrainHeight(new Vector3(position.x, 5, position.z)), position.z) + new Vector3(0, 1.88f, 0);
    }
    /// <summary>
    /// Samples uniformly inside the zone's rectangle until the dominant layer equals
    /// zone.textureIndex and a 1-unit downward ray from the surface hits nothing. The first sample
    /// is always discarded because foundValidSpot starts true. Precondition: the rectangle must
    /// contain points of that layer, as there is no attempt limit. The result is lifted 1.88 above
    /// the surface.
    /// </summary>
    private Vector3 GetRandomCoordinateInZone(Terrain terrain, Zone zone)
    {
        bool foundValidSpot = true;
        float randomZ = Random.Range(zone.minZ, zone.maxZ);
        float randomX = Random.Range(zone.minX, zone.maxX);
        int foundTextureIndex = GetTextureIndexAtPosition(randomX, randomZ);
        while (foundTextureIndex != zone.textureIndex || foundValidSpot)
        {
            foundValidSpot = true;
            randomZ = Random.Range(zone.minZ, zone.maxZ);
            randomX = Random.Range(zone.minX, zone.maxX);
            foundTextureIndex = GetTextureIndexAtPosition(randomX, randomZ);
            Ray ray = new Ray(new Vector3(randomX, getTerrainHeight(new Vector3(randomX, 5, randomZ)), randomZ), Vector3.down);
            float rayLength = 1.0f;
            if (!(Physics.Raycast(ray, out RaycastHit hit, rayLength)))
            {
                foundValidSpot = false;
            }
        }
        return new Vector3(randomX, getTerrainHeight(new Vector3(randomX, 5, randomZ)), randomZ) + new Vector3(0, 1.88f, 0);
    }
    /// <summary>
    /// Numbers of crops times, draws a terrain point whose dominant layer is 0, then redraws on
    /// that layer until the point is at least cropsMinDistanceFromTrees from every tree and a
    /// 1-unit downward ray from it hits nothing.
    /// </summary>
    private void SpawnCrops()
    {
        for (int i = 0; i < Constants.numberOfCrops; i++)
        {
            Vector3 position = GetRandomCoordinateInTerrain(island);
            int foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
            while (foundTextureIndex != 0)
            {
                position = GetRandomCoordinateInTerrain(island);
                foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
            }
            bool foundValidSpot = false;
            while (!foundValidSpot)
            {
                bool isTooClose = false;
                foreach (GameObject item in Trees)
                {
                    if (Vector3.Distance(item.transform.position, position) < Constants.cropsMinDistanceFromTrees)
                    {
                        isTooClose = true;
                        break;
                    }
                }
                Ray ray = new Ray(position, Vector3.down);
                float rayLength = 1.0f;
                if (Physics.Raycast(ray, out RaycastHit hit, rayLength))
                {
                    isTooClose = true;
                }
                if (isTooClose)
                {
                    position = GetRandomCoordinateInTerrain(island);
                    foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
                    while (foundTextureIndex != 0)
                    {
                        position = GetRandomCoordinateInTerrain(island);
                        foundTextureIndex = GetTextureIndexAtPosition(position.x, position.z);
                    }
                }
                else
                {
                    foundValidSpot = true;
                }
            }
        }
    }

    /// <summary>
    /// Uniform over the terrain's x/z footprint; y is the surface height from a ray cast down from
    /// y 5.
    /// </summary>
    private Vector3 GetRandomCoordinateInTerrain(Terrain terrain)
    {
        Vector3 terrainSize = terrain.terrainData.size;
        float randomX = terrain.transform.position.x + Random.Range(0f, terrainSize.x);
        float randomZ = terrain.transform.position.z + Random.Range(0f, terrainSize.z);
        float height = getTerrainHeight(new Vector3(randomX, 5, randomZ));
        return new Vector3(randomX, height, randomZ);
    }

    /// <summary>
    /// Converts the world point to terrain-local space, scales it to an alphamap texel and reads
    /// only that texel; with a 200-unit terrain and a 512-texel alphamap, local x 50 maps to
    /// floor(50 / 200 * 512) = 128. Returns the layer with the largest weight, the lower index on a
    /// tie, and 0 when every weight is 0.
    /// </summary>
    private int GetTextureIndexAtPosition(float x, float z)
    {
        Vector3 terrainLocalCoordinate = island.transform.InverseTransformPoint(new Vector3(x, 0, z));
        TerrainData terrainData = island.terrainData;
        float[,,] splatmapData = terrainData.GetAlphamaps(Mathf.FloorToInt(terrainLocalCoordinate.x / terrainData.size.x * terrainData.alphamapWidth), Mathf.FloorToInt(terrainLocalCoordinate.z / terrainData.size.z * terrainData.alphamapHeight), 1, 1);
        float strongestWeight = 0;
        int strongestTextureIndex = 0;
        for (int i = 0; i < splatmapData.GetLength(2); i++)
        {
            if (splatmapData[0, 0, i] > strongestWeight)
            {
                strongestWeight = splatmapData[0, 0, i];
                strongestTextureIndex = i;
            }
        }
        return strongestTextureIndex;
    }

    /// <summary>
    /// Casts 100 units down and returns the hit height only when the first collider hit is tagged
    /// Terrain. If the ray misses or first hits something else, such as a placed object, it falls
    /// back to Terrain.SampleHeight at the same x/z. Callers start the ray at y 5, so the ray
    /// cannot hit surfaces above that height.
    /// </summary>
    private float getTerrainHeight(Vector3 position)
    {
        Vector3 rayDir = Vector3.down;
        float rayLen = 100f;

        if (Physics.Raycast(position, rayDir, out RaycastHit hit, rayLen))
        {
            if (hit.collider.CompareTag("Terrain"))
            {
                return hit.point.y;
            }
        }
        return island.SampleHeight(new Vector3(position.x, 0, position.z));
    }
}

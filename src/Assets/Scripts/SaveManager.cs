/*
 * Saves the player and the island as two JSON files and rebuilds them at startup. Start gathers
 * the inventory, constants and NavMesh references and launches two coroutines. One waits for the
 * constants to report initiated, then runs Load for the player and loadIsland for spawn points and
 * structures. The other rewrites both files every 10 seconds. OnApplicationQuit, that coroutine
 * and the public SaveData each build the same snapshot from the player, the inventory and the
 * generator's object lists, then pass it to the Save overloads, writing the player file before the
 * island file.
 */
using Unity.AI.Navigation;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Must sit on the same GameObject as the InventoryManager, because Start finds that manager with
/// GetComponent rather than a scene search. The player and proceduralGenerator references come from
/// the Inspector.
/// </summary>
public class SaveManager : MonoBehaviour
{

    /// <summary>
    /// Found by a scene-wide search in Start, which logs an error if none exists and then carries
    /// on.
    /// </summary>
    private NavMeshSurface navMeshSurface;

    [SerializeField]
    private Player player;

    [SerializeField]
    private ProceduralGenerator proceduralGenerator;

    private InventoryManager inventoryManager;

    /// <summary>
    /// Rebuilt as a new PlayerData at the start of every save, so no field carries over from an
    /// earlier snapshot.
    /// </summary>
    private PlayerData playerDataToSave;
    /// <summary>
    /// Replaced with a new IslandData before each save because the save paths only Add to its
    /// lists; reusing it would append each snapshot onto the previous one and repeat every spawn
    /// point in the file.
    /// </summary>
    private IslandData islandDataToSave;
    /// <summary>
    /// Supplies the name-to-prefab and name-to-item tables that loading reads; loading waits until
    /// its initiated flag is true.
    /// </summary>
    private ScriptableObjectsConstants scriptableObjectsConstants;

    void Start()
    {
        // GetComponent searches only this GameObject; a missing manager is logged, Start
        // continues, and the later save and load calls into it need it present.
        inventoryManager = GetComponent<InventoryManager>();
        if (!inventoryManager) {
            Debug.LogError("inventory manager not found");
        }
        playerDataToSave = new PlayerData();
        playerDataToSave.playerPosition = new Vector3(0, 0, 0);
        // The first snapshot is taken only after the 10-second wait, and each snapshot creates its
        // own data objects, so the order of the remaining Start steps does not affect it.
        StartCoroutine(SaveDataPeriodically()); // Start data saving coroutine
        // Scene-wide lookup; WaitforConstants reads its initiated flag and both load methods read
        // its tables.
        scriptableObjectsConstants = FindObjectOfType<ScriptableObjectsConstants>();
        if (!scriptableObjectsConstants) {
            Debug.LogError("scriptableObjectsConstants not found");
        }
        navMeshSurface = FindObjectOfType<NavMeshSurface>();
        if(!navMeshSurface) {
            Debug.LogError("didnt find navmeshsurface");
        }
        // Loading is deferred to this coroutine because it reads the constants' lookup tables,
        // which are used only once initiated is set.
        StartCoroutine(WaitforConstants());
        islandDataToSave = new IslandData();
    }

    private void Awake()
    {
        // Caps rendering at 60 frames per second; Awake runs before this object's Start, so the
        // cap is set before any loading begins.
        Application.targetFrameRate = 60;
    }

    private void OnApplicationQuit()
    {
        // Final snapshot at quit, built the same way as in SaveDataPeriodically and SaveData; a
        // change to what gets saved has to be made in all three places.
        islandDataToSave = new IslandData();
        playerDataToSave = new PlayerData();
        playerDataToSave.playerPosition = new Vector3(0, 0, 0);
        playerDataToSave.playerPosition = player.transform.position;
        (List<string> names, List<int> counts, List<int> durabilities, List<int> modifiers) = inventoryManager.GetItemsInInventory();
        playerDataToSave.inventoryItemNames = names;
        playerDataToSave.inventoryItemCounts = counts;
        playerDataToSave.inventoryItemDurability = durabilities;
        playerDataToSave.inventoryItemModifier = modifiers;
        playerDataToSave.gatheringSkillLevel = player.gatheringSkillLevel;
        playerDataToSave.gatheringSkillValue = player.gatheringSkillValue;
        playerDataToSave.craftingSkillLevel = player.craftingSkillLevel;
        playerDataToSave.craftingSkillValue = player.craftingSkillValue;
        playerDataToSave.moneyCount = player.money;
        playerDataToSave.playerHP = player.HP;
        playerDataToSave.weaponMelee = player.equippedMeleeWeapon;
        playerDataToSave.weaponRange = player.equippedRangedWeapon;
        playerDataToSave.shield = player.equippedShield;
        playerDataToSave.armor = player.equippedArmor;
        // The player file is written before the island lists are gathered, so it is already
        // updated if the island pass stops partway.
        Save(playerDataToSave);
        // Destroyed objects test false through Unity's overloaded bool check and are skipped, so
        // removed resources are not saved. Each saved resource adds one entry to each of the name,
        // location and time lists.
        for (int i = 0; i < proceduralGenerator.Trees.Count; i++) {
            if (proceduralGenerator.Trees[i]) {
                GameObject spawnPoint = proceduralGenerator.Trees[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                // Each tree is expected to carry a BaseResourceSpawnPointManager; its elapsedTime
                // is stored so loadIsland can write it back onto the recreated object.
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }

        }
        for (int i = 0; i < proceduralGenerator.Boulders.Count; i++) {
            if (proceduralGenerator.Boulders[i]) {
                GameObject spawnPoint = proceduralGenerator.Boulders[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.IronStones.Count; i++) {
            if (proceduralGenerator.IronStones[i]) {
                GameObject spawnPoint = proceduralGenerator.IronStones[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.CoalStones.Count; i++) {
            if (proceduralGenerator.CoalStones[i]) {
                GameObject spawnPoint = proceduralGenerator.CoalStones[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        // Same steps as the other resources; reading the name and position through the list entry
        // reaches the same object as spawnPoint.
        for (int i = 0; i < proceduralGenerator.FiberCrops.Count; i++) {
            if (proceduralGenerator.FiberCrops[i]) {
                GameObject spawnPoint = proceduralGenerator.FiberCrops[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(proceduralGenerator.FiberCrops[i].gameObject.name);
                islandDataToSave.SpawnPointsLocation.Add(proceduralGenerator.FiberCrops[i].transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.Bushes.Count; i++) {
            if (proceduralGenerator.Bushes[i]) {
                GameObject spawnPoint = proceduralGenerator.Bushes[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        // Animals are saved last and add no time entry, which keeps SpawnPointsTime aligned by
        // index with the resource names ahead of them. For example, 3 trees and 2 animals give 5
        // names and 5 locations but 3 times, indices 0 to 2 matching the trees. Moving this loop
        // earlier would shift every later time value.
        for (int i = 0; i < proceduralGenerator.Animals.Count; i++) {
            if (proceduralGenerator.Animals[i]) {
                GameObject spawnPoint = proceduralGenerator.Animals[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
            }
        }
        // structures
        for (int i = 0; i < proceduralGenerator.Structures.Count; i++) {
            // Each Structures entry is a pair whose Item1 is the building type and Item2 whether
            // it is built; both go into parallel lists at the same index.
            islandDataToSave.StructuresType.Add(proceduralGenerator.Structures[i].Item1);
            islandDataToSave.StructuresBuild.Add(proceduralGenerator.Structures[i].Item2);
        }
        // Island file written last, after every list has been filled.
        Save(islandDataToSave);
    }

    IEnumerator WaitforConstants()
    {
        // Polls every 2 seconds rather than every frame; if initiated never becomes true, neither
        // Load nor loadIsland runs.
        while (!scriptableObjectsConstants.initiated) {
            yield return new WaitForSeconds(2f);
        }
        // The player is restored before the island; both read the constants' lookup tables.
        Load();
        loadIsland();
        yield break;
    }

    // loading island resources in advance
    private void loadIsland()
    {
        // With an island file present, the saved spawn points are recreated after
        // placeEnvironmentalObjects; without one, the else branch has the generator build a fresh
        // island.
        if (File.Exists(Constants.islandDataPath)) {
            IslandData data = JsonUtility.FromJson<IslandData>(File.ReadAllText(Constants.islandDataPath));
            // The name and location lists must match in length before any spawn point is
            // recreated; if they differ, the whole spawn-point pass, including
            // placeEnvironmentalObjects, is skipped, while structures are still restored below.
            if (data.SpawnPointsLocation.Count == data.SpawnPointsName.Count) {
                proceduralGenerator.placeEnvironmentalObjects();
                for (int i = 0; i < data.SpawnPointsLocation.Count; i++) {
                    // The saved GameObject name is the lookup key, so names in the file have to
                    // match the keys of stringToSpawnPoint.
                    GameObject spawnPoint = Instantiate(scriptableObjectsConstants.stringToSpawnPoint[data.SpawnPointsName[i]]);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    // Only resource spawn points carry this component; their time comes from
                    // SpawnPointsTime[i], which lines up with i because resources were saved ahead
                    // of animals. The type then picks the generator list that receives the object,
                    // so the next save includes it again.
                    if (BaseResourceSpawnPointManager) {
                        BaseResourceSpawnPointManager.elapsedTime = data.SpawnPointsTime[i];
                        // A spawn point type not matched by this chain is still instantiated but
                        // joins no list, so the next save leaves it out.
                        if (BaseResourceSpawnPointManager.spawnPointType == Constants.SpawnPointType.Tree)
                            proceduralGenerator.Trees.Add(spawnPoint);
                        else if (BaseResourceSpawnPointManager.spawnPointType == Constants.SpawnPointType.Boulder)
                            proceduralGenerator.Boulders.Add(spawnPoint);
                        else if (BaseResourceSpawnPointManager.spawnPointType == Constants.SpawnPointType.IronStone)
                            proceduralGenerator.IronStones.Add(spawnPoint);
                        else if (BaseResourceSpawnPointManager.spawnPointType == Constants.SpawnPointType.FiberCrop)
                            proceduralGenerator.FiberCrops.Add(spawnPoint);
                        else if (BaseResourceSpawnPointManager.spawnPointType == Constants.SpawnPointType.CoalStone)
                            proceduralGenerator.CoalStones.Add(spawnPoint);
                        else if (BaseResourceSpawnPointManager.spawnPointType == Constants.SpawnPointType.Bush)
                            proceduralGenerator.Bushes.Add(spawnPoint);
                    }
                    // Animals are moved with Warp onto the NavMesh instead of by setting the
                    // transform, which keeps the NavMeshAgent's own position in step with the
                    // object.
                    if (spawnPoint.GetComponent<AnimalManager>()) {
                        proceduralGenerator.Animals.Add(spawnPoint);
                        // set the animal to the correct position
                        NavMeshAgent agent = spawnPoint.GetComponent<NavMeshAgent>();
                        if (agent) {
                            NavMeshHit closestHit;
                            // Mathf.Infinity lets the search return the nearest NavMesh point at
                            // any distance; if no point is found the call returns false and the
                            // animal stays where the prefab placed it.
                            if (NavMesh.SamplePosition(data.SpawnPointsLocation[i], out closestHit, Mathf.Infinity, NavMesh.AllAreas))
                                agent.Warp(closestHit.position);
                        }
                    } else {
                        // Objects without an AnimalManager are placed directly at the saved
                        // position.
                        spawnPoint.transform.position = data.SpawnPointsLocation[i];
                    }
                }
            }
            // Structures are restored only when the type and built lists match in length.
            if (data.StructuresType.Count == data.StructuresBuild.Count) {
                for (int i = 0; i < data.StructuresType.Count; i++) {
                    // Entries saved as not built are skipped, leaving the matching site as the
                    // scene provides it.
                    if (data.StructuresBuild[i]) {
                        // For each built entry, the first construction site found with the same
                        // buildingType is built and the search stops, so one entry builds at most
                        // one site.
                        foreach (ConstructionSite constructionSite in FindObjectsOfType<ConstructionSite>()) {
                            if (constructionSite.buildingType == data.StructuresType[i]) {
                                constructionSite.buildStructure();
                                break;
                            }

                        }
                    }
                }
            }
        } else {
            // No island file yet, so a new island is generated; the next save writes it to disk.
            proceduralGenerator.generate();
        }
    }

    // Data saving coroutine
    IEnumerator SaveDataPeriodically()
    {
        // Runs until this GameObject is deactivated or destroyed, since Unity stops its coroutines
        // then; each pass replaces both files with a full snapshot.
        while (true) {
            yield return new WaitForSeconds(10f); // Wait for 10 seconds
            // Fresh objects on each pass so the lists start empty.
            islandDataToSave = new IslandData();
            playerDataToSave = new PlayerData();
            playerDataToSave.playerPosition = new Vector3(0, 0, 0);
            playerDataToSave.playerPosition = player.transform.position;
            (List<string> names, List<int> counts, List<int> durabilities, List<int> modifiers) = inventoryManager.GetItemsInInventory();
            playerDataToSave.inventoryItemNames = names;
            playerDataToSave.inventoryItemCounts = counts;
            playerDataToSave.inventoryItemDurability = durabilities;
            playerDataToSave.inventoryItemModifier = modifiers;
            playerDataToSave.gatheringSkillLevel= player.gatheringSkillLevel;
            playerDataToSave.gatheringSkillValue= player.gatheringSkillValue;
            playerDataToSave.craftingSkillLevel = player.craftingSkillLevel;
            playerDataToSave.craftingSkillValue = player.craftingSkillValue;
            playerDataToSave.moneyCount = player.money;
            playerDataToSave.playerHP = player.HP;
            playerDataToSave.weaponMelee = player.equippedMeleeWeapon;
            playerDataToSave.weaponRange = player.equippedRangedWeapon;
            playerDataToSave.shield = player.equippedShield;
            playerDataToSave.armor = player.equippedArmor;
            Save(playerDataToSave);
            for (int i = 0; i < proceduralGenerator.Trees.Count; i++) {
                if (proceduralGenerator.Trees[i]) {
                    GameObject spawnPoint = proceduralGenerator.Trees[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                    islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
                }
            }
            for (int i = 0; i < proceduralGenerator.Boulders.Count; i++) {
                if (proceduralGenerator.Boulders[i]) {
                    GameObject spawnPoint = proceduralGenerator.Boulders[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                    islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
                }
            }
            for (int i = 0; i < proceduralGenerator.IronStones.Count; i++) {
                if (proceduralGenerator.IronStones[i]) {
                    GameObject spawnPoint = proceduralGenerator.IronStones[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                    islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
                }
            }
            for (int i = 0; i < proceduralGenerator.CoalStones.Count; i++) {
                if (proceduralGenerator.CoalStones[i]) {
                    GameObject spawnPoint = proceduralGenerator.CoalStones[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                    islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
                }
            }
            for (int i = 0; i < proceduralGenerator.FiberCrops.Count; i++) {
                if (proceduralGenerator.FiberCrops[i]) {
                    GameObject spawnPoint = proceduralGenerator.FiberCrops[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(proceduralGenerator.FiberCrops[i].gameObject.name);
                    islandDataToSave.SpawnPointsLocation.Add(proceduralGenerator.FiberCrops[i].transform.position);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
                }
            }
            for (int i = 0; i < proceduralGenerator.Bushes.Count; i++) {
                if (proceduralGenerator.Bushes[i]) {
                    GameObject spawnPoint = proceduralGenerator.Bushes[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                    islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                    BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                    islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
                }
            }
            // Animals stay last here too, for the same SpawnPointsTime alignment.
            for (int i = 0; i < proceduralGenerator.Animals.Count; i++) {
                if (proceduralGenerator.Animals[i]) {
                    GameObject spawnPoint = proceduralGenerator.Animals[i].gameObject;
                    islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                    islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                }
            }
            // structures
            for (int i = 0; i < proceduralGenerator.Structures.Count; i++) {
                islandDataToSave.StructuresType.Add(proceduralGenerator.Structures[i].Item1);
                islandDataToSave.StructuresBuild.Add(proceduralGenerator.Structures[i].Item2);
            }
            Save(islandDataToSave);
        }
    }
    /// <summary>
    /// On-demand version of the same snapshot; being public, other scripts can call it to write
    /// both files at once instead of waiting for the next 10-second pass.
    /// </summary>
    public void SaveData()
    {
        islandDataToSave = new IslandData();
        playerDataToSave = new PlayerData();
        playerDataToSave.playerPosition = new Vector3(0, 0, 0);
        playerDataToSave.playerPosition = player.transform.position;
        (List<string> names, List<int> counts, List<int> durabilities, List<int> modifiers) = inventoryManager.GetItemsInInventory();
        playerDataToSave.inventoryItemNames = names;
        playerDataToSave.inventoryItemCounts = counts;
        playerDataToSave.inventoryItemDurability = durabilities;
        playerDataToSave.inventoryItemModifier = modifiers;
        playerDataToSave.gatheringSkillLevel = player.gatheringSkillLevel;
        playerDataToSave.gatheringSkillValue = player.gatheringSkillValue;
        playerDataToSave.craftingSkillLevel = player.craftingSkillLevel;
        playerDataToSave.craftingSkillValue = player.craftingSkillValue;
        playerDataToSave.moneyCount = player.money;
        playerDataToSave.playerHP = player.HP;
        playerDataToSave.weaponMelee = player.equippedMeleeWeapon;
        playerDataToSave.weaponRange = player.equippedRangedWeapon;
        playerDataToSave.shield = player.equippedShield;
        playerDataToSave.armor = player.equippedArmor;
        Save(playerDataToSave);
        for (int i = 0; i < proceduralGenerator.Trees.Count; i++) {
            if (proceduralGenerator.Trees[i]) {
                GameObject spawnPoint = proceduralGenerator.Trees[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }

        }
        for (int i = 0; i < proceduralGenerator.Boulders.Count; i++) {
            if (proceduralGenerator.Boulders[i]) {
                GameObject spawnPoint = proceduralGenerator.Boulders[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.IronStones.Count; i++) {
            if (proceduralGenerator.IronStones[i]) {
                GameObject spawnPoint = proceduralGenerator.IronStones[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.CoalStones.Count; i++) {
            if (proceduralGenerator.CoalStones[i]) {
                GameObject spawnPoint = proceduralGenerator.CoalStones[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.FiberCrops.Count; i++) {
            if (proceduralGenerator.FiberCrops[i]) {
                GameObject spawnPoint = proceduralGenerator.FiberCrops[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(proceduralGenerator.FiberCrops[i].gameObject.name);
                islandDataToSave.SpawnPointsLocation.Add(proceduralGenerator.FiberCrops[i].transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.Bushes.Count; i++) {
            if (proceduralGenerator.Bushes[i]) {
                GameObject spawnPoint = proceduralGenerator.Bushes[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
                BaseResourceSpawnPointManager BaseResourceSpawnPointManager = spawnPoint.GetComponent<BaseResourceSpawnPointManager>();
                islandDataToSave.SpawnPointsTime.Add(BaseResourceSpawnPointManager.elapsedTime);
            }
        }
        for (int i = 0; i < proceduralGenerator.Animals.Count; i++) {
            if (proceduralGenerator.Animals[i]) {
                GameObject spawnPoint = proceduralGenerator.Animals[i].gameObject;
                islandDataToSave.SpawnPointsName.Add(spawnPoint.name);
                islandDataToSave.SpawnPointsLocation.Add(spawnPoint.transform.position);
            }
        }
        // structures
        for (int i = 0; i < proceduralGenerator.Structures.Count; i++) {
            islandDataToSave.StructuresType.Add(proceduralGenerator.Structures[i].Item1);
            islandDataToSave.StructuresBuild.Add(proceduralGenerator.Structures[i].Item2);
        }
        Save(islandDataToSave);
    }

    // Function to save player data as a JSON file
    public void Save(PlayerData data)
    {
        // JsonUtility writes only the fields Unity can serialize, so PlayerData data held outside
        // those does not reach the file.
        string json = JsonUtility.ToJson(data); // Convert data to JSON
        // WriteAllText replaces the whole file each time, so the file holds only the latest
        // snapshot.
        File.WriteAllText(Constants.playerDataPath, json); // Write JSON to file     
    }

    public void Save(IslandData data)
    {
        string json = JsonUtility.ToJson(data); // Convert data to JSON
        // Same overwrite behaviour as the player file, at islandDataPath.
        File.WriteAllText(Constants.islandDataPath, json); // Write JSON to file     
    }

    // Function to load player data from JSON file
    public void Load()
    {
        // With no file, an error is logged and the player keeps the values the scene started with.
        if (File.Exists(Constants.playerDataPath)) // Check if file exists
        {
            PlayerData data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(Constants.playerDataPath)); // Read JSON and convert to PlayerData

            player.transform.position = data.playerPosition; // Apply player position from data
            player.gatheringSkillLevel = data.gatheringSkillLevel;
            player.gatheringSkillValue = data.gatheringSkillValue;
            player.craftingSkillLevel = data.craftingSkillLevel;
            player.craftingSkillValue = data.craftingSkillValue;
            player.money = data.moneyCount;
            player.HP = data.playerHP;
            // The slider shows missing health as a fraction of 100: HP 75 gives 1 - 0.75 = 0.25,
            // and HP 100 gives 0. The 100.0f divisor keeps the division in floating point.
            player.HPslider.value = 1.0f - player.HP / 100.0f;
            player.HPslider.gameObject.SetActive(true);

            // Each equipped piece gets its slot created before player.equip is called with it; the
            // second argument is null in all four calls.
            inventoryManager.InstantiateEquipSlot(data.weaponMelee);
            inventoryManager.InstantiateEquipSlot(data.weaponRange);
            inventoryManager.InstantiateEquipSlot(data.shield);
            inventoryManager.InstantiateEquipSlot(data.armor);
            player.equip(data.weaponMelee, null);
            player.equip(data.weaponRange, null);
            player.equip(data.shield, null);
            player.equip(data.armor, null);
            // Brings the inventory's money value in line with the restored amount.
            inventoryManager.ChangeMoneyValue(player.money);
            inventoryManager.GetItems(true);
            // Reads the four parallel lists by one shared index; the names list sets the count, so
            // the other three must be at least as long.
            for (int i = 0; i < data.inventoryItemNames.Count; i++) {

                // Names missing from stringToItem are logged and skipped, so one unknown item does
                // not stop the rest from loading.
                if (scriptableObjectsConstants.stringToItem.ContainsKey(data.inventoryItemNames[i])) {
                    Item item = scriptableObjectsConstants.stringToItem[data.inventoryItemNames[i]];
                    // The exact-type check means only items whose runtime type is UsableItem
                    // itself, not a subclass, get the saved modifier.
                    if (item.GetType() == typeof(UsableItem)) {
                        (item as UsableItem).itemModifier = data.inventoryItemModifier[i];
                    }
                    // Count and durability come from the same index as the name; the third
                    // argument is passed as 0.
                    inventoryManager.AddItem(item, data.inventoryItemCounts[i], 0, data.inventoryItemDurability[i]);
                } else {
                    Debug.LogError("scriptable constants stringToItem error: " + data.inventoryItemNames[i]);
                }
            }
        } else {
            Debug.LogError("saved data not found");
        }
    }
}

/*
 * Game-wide tuning values and enums live here as public static fields, so any class reads them
 * directly and can also change them at runtime. They cover sound clip names, save-file paths,
 * spawn counts and spacing, fixed world coordinates, and string-keyed resource tables.
 * EndingManager picks a random entry of PlayerShipSpawnCoords. CorpseManager waits respawnTimer
 * seconds before moving the player to SpawnLocation. The resource dictionaries are keyed by exact
 * item names, and they do not all share the same key set.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Constants
{
    public static List<string> deathSounds = new List<string>{"deathSound1", "deathSound2"};
    
    public static List<string> swordHitsounds = new List<string>{"swordHit1", "swordHit2"};
    public static List<string> punchSounds = new List<string>{"punch1", "punch2", "punch3", "punch4", "punch5", "punch6", "punch7", "punch8", "punch9", "punch10"};
    
    public static List<string> painSounds = new List<string>{"pain1", "pain2", "pain3", "pain4", "pain5", "pain6", "pain7", "pain8", "pain9", "pain10",
        "pain11", "pain12", "pain13", "pain14", "pain15"};

    /// <summary>
    /// Both paths are built once, when the class is first used, so every reader gets the same file
    /// location under Application.persistentDataPath.
    /// </summary>
    public static string playerDataPath = Path.Combine(Application.persistentDataPath, "savePlayerData.json");
    public static string islandDataPath = Path.Combine(Application.persistentDataPath, "saveIslandData.json");
    
    public static float BushWidth = 0.5f;
    public static float FiberCropWidth = 0.5f;
    public static float BoulderWidth = 3;
    public static float TreeWidth = 1;
    public static float ConstructionSiteWidth = 3.5f;
    
    public static int hideWaitTime = 10;
    public static int WoodWaitTime = 10;
    
    
    public enum GameDevice
    {
        MouseKeyboard,
        Gamepad
    }
    
    public enum SpawnPointType
    {
        Tree,
        Boulder,
        IronStone,
        FiberCrop,
        Animal,
        CoalStone,
        Bush,
    }
    
    public enum ItemType
    {
        BaseResources,
        RefinedResources,
        IntermediateResources,
        GatheringTool,
        UsableItem
    }

    public enum UsableItemType
    {
        MeleeWeapon,
        RangedWeapon,
        Shield,
        Armor,
        Consumable,
        GatheringTool
    }

    public enum BuildingType
    {
        Sawmill,
        Stonecutter,
        Furnace,
        WeavingMachine,
        TanningRack,
        AlchemyTable,
        Shipyard,
        Campfire,
        House,
        Tower
    }
    
    public enum UI
    {
        Inventory,
        CraftingMenu,
        TradingMenu,
        RefineMenu
    }

    public enum EnemyType
    {
        Melee,
        Ranged
    }
    public enum HideMiniGamePieceType
    {
        Straight,
        Turn,
        Start,
        Goal,
        None
    }
    
    public enum EquippedWeaponType
    {
        Melee,
        Range
    }
    
    public enum NativeState
    {
        Roaming,
        Attacking,
        Returning
    }

    public enum AnimalState
    {
        Roaming,
        Fleeing
    }
    public enum EnemyState
    {
        Attacking,
        Searching,
        Detroying
    }
    
    public enum SkillLevel
    {
        Inexperienced, 
        Proficient,
        Masterful
    }
    
    
    /// <summary>
    /// EndingManager indexes this with Random.Range(0, Count), whose upper bound is exclusive, so
    /// each of the eight entries can be chosen and none is out of range.
    /// </summary>
    public static List<Vector3> PlayerShipSpawnCoords = new List<Vector3>
    {
        new Vector3(-78.59f, 1.13f, 107.73f),
        new Vector3(223.18f, 0.2153473f, 86.48f),
        new Vector3(78f, -0.63f, -8.13f),
        new Vector3(84.4f, -0.26f, 191.38f),
        new Vector3(2.49f, -0.26f, 191.68f),
        new Vector3(2.49f, -0.26f, 9.51f),
        new Vector3(152.7f, -0.26f, 5.39f),
        new Vector3(152.7f, -0.26f, 174f)
    };

    public static int numberOfNatives = 2;
    
    public static float nativeZoneSize = 20;
    /// <summary>
    /// IslandCenterCoord holds the same vector, but the two are separate fields, so changing one
    /// leaves the other unchanged.
    /// </summary>
    public static Vector3 centerPoint = new Vector3(69.58f, 6.61f, 100.25f);
    public static Vector3 yellowGreenPoint = new Vector3(-38.59f, 4.5f, 75.27f);
    public static Vector3 yellowDirtPoint = new Vector3(166.05f, 4.34f, 36.61f);
    public static Vector3 greenDirtPoint = new Vector3(97.9f, 5.25f, 159.6f);
 
    public static float rocksMutualMinDistance = 30;
    public static int numberOfBoulders = 8;
    public static int numberOfIronStones = 8;
    public static int numberOfAnimals = 8;
    public static int numberOfCoalStones = 8;
    public static int numberOfBushes = 6;
    public static int numberOfCrops = 6;
    public static int numberOfTrees = 10;
    public static float bushesMinDistanceFromTrees = 25;
    public static float cropsMinDistanceFromTrees = 10;
    public static float treeMutualMinDistance = 20;
    
    public static int herbHealAmount = 5;
    
    /// <summary>
    /// This is in seconds. CorpseManager.RespawnPlayer waits this long before reactivating the
    /// player.
    /// </summary>
    public static float respawnTimer = 6;
    public static Vector3 IslandCenterCoord = new Vector3(69.58f, 6.61f, 100.25f);
    
    /// <summary>
    /// CorpseManager teleports the respawned player here.
    /// </summary>
    public static Vector3 SpawnLocation = new Vector3(-7.3f, 5.25f, 34.39f);

    /// <summary>
    /// Coal appears here, sharing Pickaxe with Iron ore, but it is missing from the three tables
    /// below. Lookups there should use ContainsKey or TryGetValue, because the indexer throws
    /// KeyNotFoundException for a missing key.
    /// </summary>
    public static Dictionary<string, string> baseResourceGatheringTool = new Dictionary<string, string>
    {
        {"Wood", "Axe"}, { "Stone", "Hammer" }, { "Iron ore", "Pickaxe"}, { "Fiber", "Sickle" }, {"Hide", "Knife"}, { "Coal", "Pickaxe" }
    };

    /// <summary>
    /// This table, baseResourceWaitTime and baseResourceRefinedItem share the same five keys: Wood,
    /// Stone, Iron ore, Fiber and Hide.
    /// </summary>
    public static Dictionary<string, int> baseResourceRefineRatio = new Dictionary<string, int>
    {
        {"Wood", 2}, {"Stone", 2}, {"Iron ore", 3}, {"Fiber", 2}, {"Hide", 4}
    };

    public static Dictionary<string, float> baseResourceWaitTime = new Dictionary<string, float>
    {
        {"Wood", 3}, {"Stone", 4}, {"Iron ore", 5}, {"Fiber", 2}, {"Hide", 4}
    };
    
    public static Dictionary<string, string> baseResourceRefinedItem = new Dictionary<string, string>
    {
        {"Wood", "Plank"}, {"Stone", "StoneBlock"}, {"Iron ore", "Iron"}, {"Fiber", "Cloth"}, {"Hide", "Leather"}
    };
    /// <summary>
    /// Unlike the tables above, this one is keyed by Wood and Coal only.
    /// </summary>
    public static Dictionary<string, int> refineResourceRequiredResourceProcessCount = new Dictionary<string, int>
    {
        {"Wood", 3}, {"Coal", 5}
    };
    
    public static int maxItemCount = 30;
}

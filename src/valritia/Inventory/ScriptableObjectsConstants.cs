/*
 * Holds item assets and resource prefabs set in the Inspector and, in Start, fills five public
 * lookup tables from them. The tables hold construction costs per building type, refine input and
 * output per building type, trade prices per item, items by name, and resource prefabs by spawn
 * point name. initiated turns true only after every table is filled, so readers that may run
 * before this Start should wait for that flag. Every entry is added with Add, so Start can fill
 * the tables only once and each key must be distinct.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptableObjectsConstants : MonoBehaviour
{
    /// <summary>
    /// Each Item used as a key below must be a different asset, because a repeated key makes
    /// Dictionary.Add throw.
    /// </summary>
    [SerializeField]
    private Item wood;
    [SerializeField]
    private Item stone;
    [SerializeField]
    private Item ironOre;
    [SerializeField]
    private Item hide;
    [SerializeField]
    private Item herb;
    [SerializeField]
    private Item fiber;
    [SerializeField]
    private Item coal;
    [SerializeField]
    private Item stoneblock;
    [SerializeField]
    private Item plank;
    [SerializeField]
    private Item leather;
    [SerializeField]
    private Item iron;
    [SerializeField]
    private Item cloth;
    [SerializeField]
    private Item stick;
    [SerializeField]
    private Item stringItem;
    [SerializeField]
    private Item ship;

    [SerializeField]
    private Item shipHull;

    [SerializeField]
    private Item shipSail;


    /// <summary>
    /// These UsableItem values go straight into the Item-keyed tables, so they are accepted
    /// wherever an Item is.
    /// </summary>
    [SerializeField]
    private UsableItem Arrow;
    [SerializeField]
    private UsableItem Bow;
    [SerializeField]
    private UsableItem ClothArmor;
    [SerializeField]
    private UsableItem IronArmor;
    [SerializeField]
    private UsableItem IronShield;
    [SerializeField]
    private UsableItem IronSpear;
    [SerializeField]
    private UsableItem IronSword;
    [SerializeField]
    private UsableItem LeatherArmor;
    [SerializeField]
    private UsableItem WoodenShield;
    [SerializeField]
    private UsableItem WoodenSpear;
    [SerializeField]
    private UsableItem WoodenSword;
    [SerializeField]
    private UsableItem Axe;
    [SerializeField]
    private UsableItem Hammer;
    [SerializeField]
    private UsableItem Knife;
    [SerializeField]
    private UsableItem Pickaxe;
    [SerializeField]
    private UsableItem Sickle;
    [SerializeField]
    private UsableItem Potion;
    

    /// <summary>
    /// Prefabs that the spawn point table maps to.
    /// </summary>
    [SerializeField]
    private GameObject Tree;
    [SerializeField]
    private GameObject Boulder;
    [SerializeField]
    private GameObject IronStone;
    [SerializeField]
    private GameObject FiberCrop;
    [SerializeField]
    private GameObject Animal;
    [SerializeField]
    private GameObject CoalStone;
    [SerializeField]
    private GameObject Bush;

    /// <summary>
    /// Set only at the end of Start, so it stays false if any Add throws before then.
    /// </summary>
    public bool initiated = false;
    

    private void Start()
    {
        // Keys carry the (Clone) suffix Unity gives to instantiated objects, so they match the
        // names of spawned spawn point objects. A WoodResourceSpawnPoint clone, for example, maps
        // to the Tree prefab.
        stringToSpawnPoint.Add("WoodResourceSpawnPoint(Clone)", Tree);
        stringToSpawnPoint.Add("StoneResourceSpawnPoint(Clone)", Boulder);
        stringToSpawnPoint.Add("IronOreResourceSpawnPoint(Clone)", IronStone);
        stringToSpawnPoint.Add("CoalResourceSpawnPoint(Clone)", CoalStone);
        stringToSpawnPoint.Add("Animal(Clone)", Animal);
        stringToSpawnPoint.Add("FiberResourceSpawnPoint(Clone)", FiberCrop);
        stringToSpawnPoint.Add("HerbResourceSpawnPoint(Clone)", Bush);
        // Each building type maps to a list of item and amount pairs: a Campfire costs 20 wood and
        // 15 stone, and a Shipyard costs 10 planks, 15 iron and 10 stone blocks. Building types
        // not listed have no entry, so indexer lookups for them throw.
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.Campfire, new List<(Item, int)>() { (wood, 20), (stone,15)});
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.House, new List<(Item, int)>() { (plank, 12), (stone,20)});
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.Tower, new List<(Item, int)>() { (plank, 12), (stoneblock, 10)});
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.Sawmill, new List<(Item, int)>() { (wood, 20), (iron, 5) });
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.Stonecutter, new List<(Item, int)>() { (stone, 10), (iron, 5) });
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.TanningRack, new List<(Item, int)>() { (cloth, 8), (plank, 5) });
        ConstructionSiteRequiredItems.Add(Constants.BuildingType.Shipyard, new List<(Item, int)>() { (plank, 10), (iron, 15), (stoneblock, 10) });
        //Item to refine, item that comes out
        BuildingsRefineItems.Add(Constants.BuildingType.Furnace, (ironOre, iron));
        // Pairs are (input, output): the Sawmill turns wood into planks, and the Furnace entry
        // above turns iron ore into iron.
        BuildingsRefineItems.Add(Constants.BuildingType.Sawmill, (wood, plank));
        BuildingsRefineItems.Add(Constants.BuildingType.Stonecutter, (stone, stoneblock));
        BuildingsRefineItems.Add(Constants.BuildingType.WeavingMachine, (fiber, cloth));
        BuildingsRefineItems.Add(Constants.BuildingType.TanningRack, (hide, leather));
        // AlchemyTable and Shipyard have entries with both items null, so readers must handle a
        // null input and output.
        BuildingsRefineItems.Add(Constants.BuildingType.AlchemyTable, (null, null));
        BuildingsRefineItems.Add(Constants.BuildingType.Shipyard, (null, null));

        // Prices are whole numbers for a single item. ship, shipHull and shipSail get no price, so
        // indexer lookups for them throw KeyNotFoundException.
        ItemPrices.Add(wood, 6);
        ItemPrices.Add(stone, 4);
        ItemPrices.Add(ironOre, 5);
        ItemPrices.Add(hide, 7);
        ItemPrices.Add(herb, 4);
        ItemPrices.Add(fiber, 6);
        ItemPrices.Add(coal, 5);
        ItemPrices.Add(stoneblock, 10);
        ItemPrices.Add(plank, 12);
        ItemPrices.Add(leather, 20);
        ItemPrices.Add(iron, 16);
        ItemPrices.Add(cloth, 13);
        ItemPrices.Add(stick, 14);
        ItemPrices.Add(stringItem, 14);
        ItemPrices.Add(WoodenSword, 30);
        ItemPrices.Add(Arrow, 6);
        ItemPrices.Add(Bow, 13);
        ItemPrices.Add(ClothArmor, 24);
        ItemPrices.Add(IronArmor, 60);
        ItemPrices.Add(IronShield, 47);
        ItemPrices.Add(IronSpear, 51);
        ItemPrices.Add(IronSword, 50);
        ItemPrices.Add(LeatherArmor, 42);
        ItemPrices.Add(WoodenShield, 28);
        ItemPrices.Add(WoodenSpear, 28);
        ItemPrices.Add(Axe, 31);
        ItemPrices.Add(Hammer, 30);
        ItemPrices.Add(Knife, 30);
        ItemPrices.Add(Pickaxe, 30);
        ItemPrices.Add(Sickle, 30);
        ItemPrices.Add(Potion, 10);

        // Name keys are matched case-sensitively, and some differ from the field names, such as
        // "Iron ore" with a space and "StoneBlock" for stoneblock. Names read back must match them
        // exactly.
        stringToItem.Add("Coal", coal);
        stringToItem.Add("Fiber", fiber);
        stringToItem.Add("Herb", herb);
        stringToItem.Add("Hide", hide);
        stringToItem.Add("Iron ore", ironOre);
        stringToItem.Add("Stone", stone);
        stringToItem.Add("Wood", wood);
        stringToItem.Add("Axe", Axe);
        stringToItem.Add("Hammer", Hammer);
        stringToItem.Add("Knife", Knife);
        stringToItem.Add("Pickaxe", Pickaxe);
        stringToItem.Add("Sickle", Sickle);
        stringToItem.Add("Stick", stick);
        stringToItem.Add("String", stringItem);
        stringToItem.Add("Cloth", cloth);
        stringToItem.Add("Iron", iron);
        stringToItem.Add("Leather", leather);
        stringToItem.Add("Plank", plank);
        stringToItem.Add("StoneBlock", stoneblock);
        stringToItem.Add("Arrow", Arrow);
        stringToItem.Add("Bow", Bow);
        stringToItem.Add("ClothArmor", ClothArmor);
        stringToItem.Add("IronArmor", IronArmor);
        stringToItem.Add("IronShield", IronShield);
        stringToItem.Add("IronSpear", IronSpear);
        stringToItem.Add("IronSword", IronSword);
        stringToItem.Add("LeatherArmor", LeatherArmor);
        stringToItem.Add("Potion", Potion);
        stringToItem.Add("WoodenShield", WoodenShield);
        stringToItem.Add("WoodenSpear", WoodenSpear);
        stringToItem.Add("WoodenSword", WoodenSword);
        // shipHull and shipSail can be found by name, while ship has no name entry.
        stringToItem.Add("ShipHull",shipHull);
        stringToItem.Add("ShipSail",shipSail);
        initiated = true;
    }
    //items required for construction sites
    public Dictionary<Constants.BuildingType, List<(Item, int)>> ConstructionSiteRequiredItems = new Dictionary<Constants.BuildingType, List<(Item, int)>>();
    //what item the building can refine (i.e. furnace refines iron ore to iron)
    public Dictionary<Constants.BuildingType, (Item, Item)> BuildingsRefineItems = new Dictionary<Constants.BuildingType, (Item, Item)>();
    //what will be the trading value for that item
    public Dictionary<Item, int> ItemPrices = new Dictionary<Item, int>();
    //For deserialization purpouses string to item object
    public Dictionary<string, Item> stringToItem = new Dictionary<string, Item>();
    //All prefabs to spawn points for deserialization purpouses
    public Dictionary<string, GameObject> stringToSpawnPoint = new Dictionary<string, GameObject>();

}

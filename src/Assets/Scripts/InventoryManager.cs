/*
 * Keeps the player's 20-slot inventory grid and four equip slots, all created in Start as children
 * of UI panels, and treats the InventoryItem child of each slot as the only record of what is
 * held. Adding, removing, counting, sorting and listing all walk inventorySlots in index order and
 * read each slot's child, so the scene hierarchy is the state these methods share. Stackable items
 * top up partial stacks before taking empty slots and are capped at Constants.maxItemCount per
 * slot, while non-stackable items take one slot per unit. Enemy drops, healing, decomposing usable
 * items into recipe resources and choosing the best gathering tool are all built on these add and
 * remove helpers. The inventory window is toggled by an input action that is subscribed in
 * OnEnable and unsubscribed in OnDisable.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour
{
    public bool playingMiniGame = false;
    [SerializeField]
    private InputActionReference playerInput;
    [SerializeField]
    private GameObject Inventory;
    /// <summary>
    /// Tracks whether the window is open; ManageInventoryWindow flips it, and it starts false to
    /// match Inventory.SetActive(false) in Start.
    /// </summary>
    public bool inventoryVisible = false;
    [SerializeField]
    private GameObject inventoryItemPrefab;

    /// <summary>
    /// Start adds Wood through Cloth to the resources list used as the enemy drop pool; healPlayer
    /// also looks up Herb directly.
    /// </summary>
    [SerializeField]
    private Item Wood, Stone, IronOre, Hide, Herb, Fiber, Coal, Stoneblock, Plank, Leather, Iron, Cloth, Stick, String, ShipHull, ShipSail;
    /// <summary>
    /// Arrow through WoodenSword form the usable-item drop pool in Start; healPlayer looks up
    /// Potion instead.
    /// </summary>
    [SerializeField]
    private UsableItem Arrow, Bow, ClothArmor, IronArmor, IronShield, IronSpear, IronSword, LeatherArmor, WoodenShield, WoodenSpear, WoodenSword, Potion;
    [SerializeField]
    private GameObject mainInventory, equipSection;
    [SerializeField]
    private GameObject inventorySlot, equipSlot;
    private Notificationmanager notificationmanager;
    private UIOverlapManager uIOverlapManager;
    [SerializeField]
    private TMP_Text inventoryMoneyCount;
    private Player player;

    /// <summary>
    /// Exactly 20 slots, filled in Start; their index order sets which slot is searched first when
    /// adding, removing and sorting.
    /// </summary>
    private InventorySlot[] inventorySlots = new InventorySlot[20];
    private List<Item> resources = new List<Item>();
    private List<UsableItem> items = new List<UsableItem>();
    /// <summary>
    /// Index 0 is melee, 1 ranged, 2 shield and 3 armor, following the creation order in Start;
    /// InstantiateEquipSlot relies on these fixed indices.
    /// </summary>
    private List<GameObject> equipSlots = new List<GameObject>();
    /// <summary>
    /// decomposeItem searches this list for the recipe whose finalItem is the item being broken
    /// down.
    /// </summary>
    [SerializeField]
    private List<CraftingRecipe> recipes = new List<CraftingRecipe>();
    // Start is called before the first frame update
    void Start()
    {
        // The Player must exist here, because Start writes its four equip-slot fields further
        // down.
        player = FindObjectOfType<Player>();
        if (!player)
        {
            Debug.LogError("player not found");
        }
        uIOverlapManager = GetComponent<UIOverlapManager>();
        if (!uIOverlapManager)
        {
            Debug.LogError("uIOverlapManager not found");
        }
        notificationmanager = FindObjectOfType<Notificationmanager>();
        if (!notificationmanager)
        {
            Debug.LogError("notificationmanager not found");
        }
        // Hidden at start so that the window state matches inventoryVisible being false.
        Inventory.SetActive(false);
        // The loop bound of 20 matches the length of inventorySlots, so every array entry gets a
        // slot component.
        for (int i = 0; i < 20; i++)
        {
            GameObject g = Instantiate(inventorySlot, mainInventory.transform);
            inventorySlots[i] = g.GetComponent<InventorySlot>();
        }
        // The four equip slots are created in a fixed order, and that order defines their
        // equipSlots indices; each one is also handed to the Player.
        GameObject go = Instantiate(equipSlot, equipSection.transform);
        player.meleeEquipSlot = go;
        equipSlots.Add(go);
        EquipSlot slots = go.GetComponent<EquipSlot>();
        if (slots)
        {
            slots.itemType = Constants.UsableItemType.MeleeWeapon;
        }
        go = Instantiate(equipSlot, equipSection.transform);
        player.rangeEquipSlot = go;
        equipSlots.Add(go);
        slots = go.GetComponent<EquipSlot>();
        slots.itemType = Constants.UsableItemType.RangedWeapon;
        go = Instantiate(equipSlot, equipSection.transform);
        player.shieldEquipSlot = go;
        equipSlots.Add(go);
        slots = go.GetComponent<EquipSlot>();
        slots.itemType = Constants.UsableItemType.Shield;
        go = Instantiate(equipSlot, equipSection.transform);
        player.armorEquipSlot = go;
        equipSlots.Add(go);
        slots = go.GetComponent<EquipSlot>();
        slots.itemType = Constants.UsableItemType.Armor;
        resources.Add(Wood);
        resources.Add(Stone);
        resources.Add(IronOre);
        resources.Add(Hide);
        resources.Add(Herb);
        resources.Add(Fiber);
        resources.Add(Coal);
        resources.Add(Stoneblock);
        resources.Add(Plank);
        resources.Add(Leather);
        resources.Add(Iron);
        resources.Add(Cloth);
        items.Add(Arrow);
        items.Add(Bow);
        items.Add(ClothArmor);
        items.Add(IronArmor);
        items.Add(IronShield);
        items.Add(IronSpear);
        items.Add(IronSword);
        items.Add(LeatherArmor);
        items.Add(WoodenShield);
        items.Add(WoodenSpear);
        items.Add(WoodenSword);
    }

    /// <summary>
    /// Only rewrites the label; callers pass the new total, as manageEnemyDrop does with
    /// player.money.
    /// </summary>
    public void ChangeMoneyValue(int value)
    {
        inventoryMoneyCount.text = value.ToString();
    }

    /// <summary>
    /// Returns a heal amount and uses up one item: a Potion first (its itemModifier), otherwise one
    /// Herb (Constants.herbHealAmount). Returns 0 when HP is already 100 or more, or when neither
    /// item is held; player.HP is not changed here.
    /// </summary>
    public int healPlayer()
    {
        if(player.HP < 100)
        {
            UsableItem i = findUsableItem(Potion);
            if(i != null)
            {
                // Calls the recursive remover directly because the Potion was already found, so
                // RemoveItem's count check isn't needed.
                RemoveItemRecursive(Potion, 1, 0);
                return i.itemModifier;
            }
            if(GetItemTotalCount(Herb) > 0)
            {
                RemoveItemRecursive(Herb, 1, 0);
                return Constants.herbHealAmount;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the asset reference from the first slot that holds it, or null. The exact-type test
    /// means only objects whose runtime type is UsableItem itself are considered.
    /// </summary>
    private UsableItem findUsableItem(UsableItem usableItem)
    {
        UsableItem item = null;
        for (int i = 0;i < inventorySlots.Length; i++)
        {
            InventoryItem invItem = inventorySlots[i].GetComponentInChildren<InventoryItem>();
            if(invItem && invItem.item.GetType() == typeof(UsableItem))
            {
                UsableItem newItem = (UsableItem)invItem.item;
                if (newItem == usableItem)
                {
                    item = newItem;
                    break;
                }
            }
        }
        return item;
    }

    /// <summary>
    /// Turns a usable item back into its recipe's resources, scaled by durability as a percentage.
    /// Example: a recipe needing 5 of a resource at durability 50 gives Math.Round(2.5), which is 2
    /// under the default to-even rounding, while durability 70 gives Math.Round(3.5), which is 4.
    /// Items with no matching recipe are left untouched.
    /// </summary>
    public void decomposeItem(InventoryItem inventoryItem)
    {
        if (inventoryItem.item.GetType() == typeof(UsableItem))
        {
            UsableItem item = (UsableItem)inventoryItem.item;
            bool foundItem = false;
            CraftingRecipe requiredRecipe = null;
            for (int i = 0; i < recipes.Count; i++)
            {
                if (recipes[i].finalItem == item)
                {
                    requiredRecipe = recipes[i];
                    foundItem = true;
                    break;
                }
            }
            if (foundItem && requiredRecipe != null)
            {
                for (int i = 0; i < requiredRecipe.requiredResources.Count; i++)
                {
                    int quantity = (int)Math.Round(requiredRecipe.requiredResources[i].quantity * (inventoryItem.ItemDurability / 100f));
                    // Durability -1 tells PutItem to keep the prefab's own durability for the
                    // returned resources.
                    AddItem(requiredRecipe.requiredResources[i].itemType, quantity, 0, -1);
                }
                Destroy(inventoryItem.gameObject);
            }
        }
    }

    /// <summary>
    /// Builds a snapshot of (item, count) pairs, one for each occupied slot in slot order. With
    /// deleteItems set it also destroys each item; Unity defers Destroy to the end of the frame, so
    /// the slots still look occupied until then.
    /// </summary>
    public List<(Item, int)> GetItems(bool deleteItems)
    {
        List<(Item, int)> items = new List<(Item, int)>();
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            InventoryItem child = inventorySlots[i].GetComponentInChildren<InventoryItem>();
            if (child)
            {
                items.Add((child.item, child.count));
                if (deleteItems)
                {
                    Destroy(child.gameObject);
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Range(0,100) yields 0 to 99, so &gt;=50 gives a 50% chance of an item drop; within that,
    /// &lt;=90 picks a resource 91% of the time and a usable item 9% of the time.
    /// </summary>
    public void manageEnemyDrop()
    {
        if (UnityEngine.Random.Range(0, 100) >= 50)
        {
            if (UnityEngine.Random.Range(0, 100) <= 90)
            {
                Item resource = resources[UnityEngine.Random.Range(0, resources.Count)];
                // The integer Range excludes its upper bound, so the quantity runs from 1 to
                // Constants.maxItemCount - 1.
                int quantity = UnityEngine.Random.Range(1, Constants.maxItemCount);
                AddItem(resource, quantity, 0, -1);
                notificationmanager.Notify("Enemy dropeed " + quantity.ToString() + " " + resource.name);
            }
            else
            {
                Item item = items[UnityEngine.Random.Range(0, items.Count)];
                AddItem(item, 1, 0, -1);
                notificationmanager.Notify("Enemy dropeed " + item.name);
            }
        }
        // Money from 0 to 69 is granted on every call, whether or not an item dropped.
        int money = UnityEngine.Random.Range(0, 70);
        // This local search shadows the cached player field.
        Player player = FindObjectOfType<Player>();
        if (player)
        {
            player.money += money;
            notificationmanager.Notify("Enemy dropeed " + money.ToString() + " money");
            ChangeMoneyValue(player.money);
        }
    }

    /// <summary>
    /// Returns four parallel lists with one entry per occupied slot, sharing the same index across
    /// lists; items that are not usable get -1 for durability and modifier.
    /// </summary>
    public (List<string>, List<int>, List<int>, List<int>) GetItemsInInventory()
    {
        List<string> itemNames = new List<string>();
        List<int> itemCounts = new List<int>();
        List<int> durability = new List<int>();
        List<int> itemModifier = new List<int>();
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            InventoryItem child = inventorySlots[i].GetComponentInChildren<InventoryItem>();
            if (child)
            {
                itemNames.Add(child.item.name);
                itemCounts.Add(child.count);
                if (child.item.GetType() == typeof(UsableItem))
                {
                    UsableItem item = (UsableItem)child.item;
                    durability.Add(child.ItemDurability);
                    itemModifier.Add(item.itemModifier);
                }
                else
                {
                    durability.Add(-1);
                    itemModifier.Add(-1);
                }
            }
        }
        return (itemNames, itemCounts, durability, itemModifier);
    }

    private void OnEnable()
    {
        // Subscribing and enabling here, and undoing both in OnDisable, keeps the handler from
        // staying attached while this component is disabled.
        playerInput.action.performed += ManageInventoryWindow;
        playerInput.action.Enable();
    }

    private void ManageInventoryWindow(InputAction.CallbackContext c)
    {
        // The overlap manager is told about the Inventory UI on every toggle, before the
        // visibility flips.
        uIOverlapManager.shiftUI(Constants.UI.Inventory, null);
        if (inventoryVisible)
        {
            Inventory.SetActive(false);
            inventoryVisible = false;
        }
        else
        {
            Inventory.SetActive(true);
            inventoryVisible = true;
        }
    }

    private void OnDisable()
    {
        playerInput.action.performed -= ManageInventoryWindow;
        playerInput.action.Disable();
    }

    /// <summary>
    /// All or nothing: the total across all slots is checked first, so a shortfall returns false
    /// and changes no slot.
    /// </summary>
    public bool RemoveItem(Item i, int amount)
    {
        if (GetItemTotalCount(i) >= amount)
        {
            RemoveItemRecursive(i, amount, 0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Takes items from slots beginning at startIndex. For a stackable item, a stack larger than
    /// amount is reduced and the loop stops; otherwise the stack is deleted and the remainder is
    /// removed from later slots. Example: stacks of 3 in slot 2 and 10 in slot 5, remove 5: slot 2
    /// gives 3 - 5 = -2, so it is deleted and 2 remain; the recursion from slot 3 leaves 8 in slot
    /// 5. Asking for more than is held removes everything found up to the end of the array.
    /// </summary>
    public void RemoveItemRecursive(Item i, int amount, int startIndex)
    {
        if (amount > 0)
        {
            if (i.stackable)
            {
                for (int j = startIndex; j < inventorySlots.Length; j++)
                {
                    InventorySlot s = inventorySlots[j];
                    InventoryItem itemInSlot = s.GetComponentInChildren<InventoryItem>();
                    if (itemInSlot != null && itemInSlot.item == i)
                    {
                        if (itemInSlot.count - amount > 0)
                        {
                            itemInSlot.count = itemInSlot.count - amount;
                            itemInSlot.RefreshCount();
                            break;
                        }
                        else if (itemInSlot.count - amount <= 0)
                        {
                            // For a count not above amount, Math.Abs(count - amount) equals amount
                            // - count, which is what is still owed.
                            int newAmount = Math.Abs(itemInSlot.count - amount);
                            DeleteItem(itemInSlot, s);
                            if (newAmount > 0)
                            {
                                // Recursion starts at j + 1 instead of 0 because a destroyed
                                // object stays in the hierarchy until the end of the frame and
                                // would be found again.
                                RemoveItemRecursive(i, newAmount, j + 1);
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int j = startIndex; j < inventorySlots.Length; j++)
                {
                    InventorySlot s = inventorySlots[j];
                    InventoryItem itemInSlot = s.GetComponentInChildren<InventoryItem>();
                    if (itemInSlot != null && itemInSlot.item == i)
                    {
                        DeleteItem(itemInSlot, s);
                        // Each matching non-stackable slot accounts for one unit, so the remaining
                        // amount drops by exactly one per slot.
                        RemoveItemRecursive(i, amount - 1, j + 1);
                        break;
                    }
                }
            }
        }
    }

    private void DeleteItem(InventoryItem item, InventorySlot slot)
    {
        // The count is zeroed so anything that reads this object before its deferred destruction
        // sees it as empty.
        item.count = 0;
        Destroy(item.gameObject);
    }

    /// <summary>
    /// Adds up the counts of every slot holding this exact asset; a non-stackable item contributes
    /// one per slot holding it.
    /// </summary>
    public int GetItemTotalCount(Item i)
    {
        int total = 0;
        for (var j = 0; j < inventorySlots.Length; j++)
        {
            InventorySlot s = inventorySlots[j];
            InventoryItem itemInSlot = s.GetComponentInChildren<InventoryItem>();
            if (itemInSlot != null && itemInSlot.item == i)
            {
                total += itemInSlot.count;
            }
        }
        return total;
    }

    /// <summary>
    /// First pass: for a stackable item, top up the first partial stack from startIndex. Second
    /// pass: place the rest in the first empty slot, splitting across further empty slots. Example
    /// with a cap of 20: a stack of 15 plus 10 fills it to 20 and re-adds 5. Returns false only
    /// when no empty slot is found; results of the recursive calls are not passed back.
    /// </summary>
    public bool AddItem(Item i, int amount, int startIndex, int durability)
    {
        if (amount > 0)
        {
            if (i.stackable)
            {
                for (var j = startIndex; j < inventorySlots.Length; j++)
                {
                    InventorySlot s = inventorySlots[j];
                    InventoryItem itemInSlot = s.GetComponentInChildren<InventoryItem>();
                    if (itemInSlot != null && itemInSlot.item == i && itemInSlot.count < Constants.maxItemCount)
                    {
                        if (itemInSlot.count + amount <= Constants.maxItemCount)
                        {
                            itemInSlot.count = itemInSlot.count + amount;
                            itemInSlot.RefreshCount();
                            return true;
                        }
                        else if (itemInSlot.count + amount > Constants.maxItemCount)
                        {
                            int newAmount = itemInSlot.count + amount - Constants.maxItemCount;
                            if (newAmount > 0)
                            {
                                itemInSlot.count = Constants.maxItemCount;
                                itemInSlot.RefreshCount();
                                // The remainder restarts from index 0 so other partial stacks
                                // anywhere are filled before empty slots are used; full stacks are
                                // skipped by the count check above.
                                AddItem(i, newAmount, 0, durability);
                            }
                            return true;
                        }
                    }
                }
            }

            for (var j = startIndex; j < inventorySlots.Length; j++)
            {
                InventorySlot s = inventorySlots[j];
                InventoryItem itemInSlot = s.GetComponentInChildren<InventoryItem>();
                if (itemInSlot == null)
                {
                    if (i.stackable)
                    {
                        // Amounts over the cap fill this slot to the maximum and pass the rest on
                        // to later slots.
                        if (amount > Constants.maxItemCount)
                        {
                            PutItem(i, s, Constants.maxItemCount, durability);
                            AddItem(i, amount - Constants.maxItemCount, j + 1, durability);
                        }
                        else
                        {
                            PutItem(i, s, amount, durability);
                            return true;
                        }
                    }
                    else
                    {
                        // A non-stackable item goes into each empty slot one unit at a time until
                        // the amount runs out.
                        PutItem(i, s, 1, durability);
                        AddItem(i, amount - 1, j + 1, durability);
                    }
                    return true;
                }
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// Does nothing when amount is 0 or less. The count is set before InitialiteItem and
    /// RefreshCount run, and a negative durability keeps whatever the prefab already holds.
    /// </summary>
    public void PutItem(Item i, InventorySlot s, int amount, int durability)
    {
        if (amount > 0)
        {
            GameObject go = Instantiate(inventoryItemPrefab, s.transform);
            InventoryItem item = go.GetComponent<InventoryItem>();
            item.count = amount;
            item.InitialiteItem(i);
            item.RefreshCount();
            if(durability >= 0)
            {
                item.ItemDurability = durability;
            }
            item.UpdateDecayModifier();
        }
    }

    /// <summary>
    /// Puts a new count-1 item object for the given usable item into the equip slot for its type,
    /// using the indices fixed in Start, after asking that slot's EquipSlot to disable its image. A
    /// null item or any other type does nothing.
    /// </summary>
    public void InstantiateEquipSlot(UsableItem i)
    {
        if (i != null)
        {
            if (i.usableItemType == Constants.UsableItemType.MeleeWeapon)
            {
                GameObject parent = equipSlots[0];
                GameObject go = Instantiate(inventoryItemPrefab, parent.transform);
                EquipSlot e = equipSlots[0].GetComponent<EquipSlot>();
                if (e)
                {
                    e.disableImage(i);
                }
                InventoryItem item = go.GetComponent<InventoryItem>();
                item.count = 1;
                item.InitialiteItem(i);
                item.RefreshCount();
            }
            else if (i.usableItemType == Constants.UsableItemType.RangedWeapon)
            {
                GameObject parent = equipSlots[1];
                GameObject go = Instantiate(inventoryItemPrefab, parent.transform);
                EquipSlot e = equipSlots[1].GetComponent<EquipSlot>();
                if (e)
                {
                    e.disableImage(i);
                }
                InventoryItem item = go.GetComponent<InventoryItem>();
                item.count = 1;
                item.InitialiteItem(i);
                item.RefreshCount();
            }
            else if (i.usableItemType == Constants.UsableItemType.Shield)
            {
                GameObject parent = equipSlots[2];
                GameObject go = Instantiate(inventoryItemPrefab, parent.transform);
                EquipSlot e = equipSlots[2].GetComponent<EquipSlot>();
                if (e)
                {
                    e.disableImage(i);
                }
                InventoryItem item = go.GetComponent<InventoryItem>();
                item.count = 1;
                item.InitialiteItem(i);
                item.RefreshCount();
            }
            else if (i.usableItemType == Constants.UsableItemType.Armor)
            {
                GameObject parent = equipSlots[3];
                GameObject go = Instantiate(inventoryItemPrefab, parent.transform);
                EquipSlot e = equipSlots[3].GetComponent<EquipSlot>();
                if (e)
                {
                    e.disableImage(i);
                }
                InventoryItem item = go.GetComponent<InventoryItem>();
                item.count = 1;
                item.InitialiteItem(i);
                item.RefreshCount();
            }
        }
    }
    /// <summary>
    /// Destroys the item in each equip slot that holds one, and restores that slot's image through
    /// resetImage.
    /// </summary>
    public void ResetEquipSlots()
    {
        for (int i = 0; i < equipSlots.Count; i++)
        {
            EquipSlot s = equipSlots[i].GetComponent<EquipSlot>();
            InventoryItem child = equipSlots[i].GetComponentInChildren<InventoryItem>();
            if (child && s)
            {
                Destroy(child.gameObject);
                s.resetImage();
            }
        }
    }

    /// <summary>
    /// Bubble sort that reorders items by reparenting their objects between slot transforms, which
    /// takes effect at once. An empty slot pulls up the item after it, which packs items toward the
    /// front. An item followed by empty slots is compared with the next item further on and swapped
    /// across the gap. Index 1 sorts by item type and 0 by first letter; any other value only packs
    /// the items.
    /// </summary>
    public void SortItems(int index)
    {
        for (int step = 0; step < inventorySlots.Length - 1; ++step)
        {
            // run loop "array size-1" times
            for (int j = 0; j < inventorySlots.Length - 1 - step; ++j)
            {
                InventorySlot currentInventorySlot = inventorySlots[j];
                int compareIndex = j + 1;
                InventorySlot compareInventorySlot = inventorySlots[compareIndex];

                // Get items of those indices
                InventoryItem currentItem = currentInventorySlot.GetComponentInChildren<InventoryItem>();
                InventoryItem compareItem = compareInventorySlot.GetComponentInChildren<InventoryItem>();

                if (currentItem == null && compareItem != null)
                {
                    // currentItem stays null after this move, so no comparison happens on this
                    // step; a later pass compares the moved item.
                    compareItem.transform.SetParent(currentInventorySlot.transform);
                }
                else if (currentItem == null && compareItem == null)
                {
                    continue;
                }

                if (currentItem != null)
                {
                    while (compareItem == null && compareIndex < inventorySlots.Length - 1)
                    {
                        // Comparison item was not found so compare it with the next item in the array
                        compareIndex++;
                        compareInventorySlot = inventorySlots[compareIndex];
                        compareItem = compareInventorySlot.GetComponentInChildren<InventoryItem>();
                    }

                    // Swapping only when the comparison is above 0 keeps items that compare equal
                    // in their current order.
                    if (compareItem != null && CompareItems(currentItem, compareItem, index) > 0)
                    {
                        currentItem.transform.SetParent(compareInventorySlot.transform);
                        compareItem.transform.SetParent(currentInventorySlot.transform);
                    }
                }
            }
        }
    }

    private int CompareItems(InventoryItem x, InventoryItem y, int sortIndex)
    {
        if (sortIndex == 1)
        {
            Constants.ItemType[] itemOrder = { Constants.ItemType.BaseResources, Constants.ItemType.RefinedResources, Constants.ItemType.IntermediateResources, Constants.ItemType.GatheringTool, Constants.ItemType.UsableItem };
            // Types missing from itemOrder give IndexOf -1, so they sort ahead of BaseResources.
            return Array.IndexOf(itemOrder, x.item.type).CompareTo(Array.IndexOf(itemOrder, y.item.type));
        }
        else if (sortIndex == 0)
        {
            // Only the first character of each name is compared, so two names starting with the
            // same letter count as equal.
            return x.item.name.ToString().Substring(0, 1).CompareTo(y.item.name.ToString().Substring(0, 1));
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Looks up the tool name for the gathered resource in Constants.baseResourceGatheringTool and
    /// returns the highest itemModifier among held usable items with that name, with 1 as the
    /// floor. Calls Decay on the item holding the winning tool. Herb always returns 1.
    /// </summary>
    public int FindBestGatheringToolStat(Item gatheredItem)
    {
        if (gatheredItem.name != "Herb")
        {
            List<Item> items = new List<Item>();
            List<InventoryItem> slots = new List<InventoryItem>();
            if (Constants.baseResourceGatheringTool[gatheredItem.name] != null)
            {
                string gatheringItemName = Constants.baseResourceGatheringTool[gatheredItem.name];
                int modifier = 1;
                InventoryItem s = null;
                for (int i = 0; i < inventorySlots.Length; i++)
                {
                    InventoryItem child = inventorySlots[i].GetComponentInChildren<InventoryItem>();
                    if (child != null && child.item.name == gatheringItemName)
                    {
                        items.Add(child.item);
                        slots.Add(child);
                    }
                }
                if (items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].GetType() == typeof(UsableItem))
                        {
                            UsableItem newItem = (UsableItem)items[i];
                            // Only a strictly greater modifier replaces the current best. With
                            // tools of modifier 2 and 3, the result is 3 and only that one decays;
                            // ties keep the first one found, and a tool with modifier 1 or less is
                            // never chosen or decayed.
                            if (newItem.itemModifier > modifier)
                            {
                                if (i < slots.Count)
                                {
                                    s = slots[i];
                                }
                                modifier = newItem.itemModifier;
                            }
                        }
                    }
                    if (s != null)
                    {
                        s.Decay();
                    }
                }
                return modifier;
            }
        }
        return 1;
    }
}

/*
 * Plays the inventory, equipping, building, crafting and refining jobs through the UI, then tests
 * the stacking, removal, sorting, decomposing, skill and refining rules they depend on. Small
 * helpers describe the numbered and named slots as text ("Wood x30" or "-"), so the assertions
 * compare whole slot rows as strings. Each test starts with NewGame. Buildings are reached with
 * Visit at fixed coordinates such as (12, 60) for the weaving machine and (36, 45) for the
 * shipyard site. Craft, Drag and OpenBuilding assert along the way, so a failed click or drag
 * fails the test at that step.
 */
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Jobs 6 Inventory, 7 Equip, 10 Build, 11 Craft and 12 Refine of shared/jobs.md, played as a player plays them,
// then the rules those jobs rest on.
public class ItemJobs
{
    /// <summary>
    /// Formats a slot as "name xcount", or "-" when the slot holds no InventoryItem.
    /// </summary>
    static string In(string slot) => Game.ItemIn(slot) is InventoryItem i ? i.item.name + " x" + i.count : "-";
    /// <summary>
    /// Joins slots "1" to "n" in order, e.g. Slots(3) gives "Wood x30, Wood x15, -".
    /// </summary>
    static string Slots(int n) => string.Join(", ", Enumerable.Range(1, n).Select(i => In(i.ToString())));
    static void Drag(string from, string to) => Assert.True(Game.Drag(Game.ItemIn(from).gameObject, Game.Slot(to)));
    /// <summary>
    /// Returns null when no HoverImage is shown; otherwise returns the text of its first TMP_Text
    /// child.
    /// </summary>
    static string Tooltip => GameObject.Find("HoverImage")?.GetComponentInChildren<TMP_Text>().text;
    static Button CraftButton => Game.FindButton("Craft");
    /// <summary>
    /// Enumerating a Transform yields only its direct children, so deeper descendants are not
    /// found.
    /// </summary>
    static bool Under(string parent, string child) => GameObject.Find(parent).transform.Cast<Transform>().Any(t => t.name == child);

    // walks into the trigger of what stands at (x, z) and presses Interact there
    static void Visit(float x, float z) => Play.Visit(new Vector3(x, 0, z));

    /// <summary>
    /// Selects the recipe, clicks Craft the given number of times, then runs one frame so the
    /// results show.
    /// </summary>
    static void Craft(string recipe, int times = 1)
    {
        Assert.True(Game.Click(recipe));
        for (int i = 0; i < times; i++) Assert.True(Game.Click("Craft"));
        Game.Frame();
    }

    // ---- one test a job ----

    [Fact]
    public void Inventory_OpensMergesSwapsSortsShowsAndDecomposes()
    {
        NewGame();
        OpenInventory();
        Assert.NotNull(GameObject.Find("MainInventory"));
        Give("Wood", 40);
        Give("WoodenSword", 1);
        Give("Stone", 5);
        Game.Frame();
        // 40 Wood splits into a full stack of 30 and a stack of 10, since a stack holds at most
        // 30.
        Assert.Equal("Wood x30, Wood x10, WoodenSword x1, Stone x5", Slots(4));

        InventoryItem full = Game.ItemIn("1");
        Drag("1", "2"); // 30 onto 10: the target fills up to 30, the rest stays behind
        // The dragged stack gave 20 to fill the target to 30 and kept its remaining 10, so the
        // same object stays in slot 1.
        Assert.Same(full, Game.ItemIn("1"));
        Assert.Equal("Wood x10, Wood x30, WoodenSword x1, Stone x5", Slots(4));
        // Stone onto Wood are different items, so the two stacks swap.
        Drag("4", "1");
        Assert.Equal("Stone x5, Wood x30, WoodenSword x1, Wood x10", Slots(4));
        Assert.True(Game.Pick("By type"));
        Assert.Equal("Stone x5, Wood x30, Wood x10, WoodenSword x1", Slots(4));

        Game.Hover(Game.ItemIn("4"));
        Game.Frame();
        Assert.Equal("Name: WoodenSword\nType: UsableItem\nDurability: 100\nItemModifier: " + ((UsableItem)Item("WoodenSword")).itemModifier, Tooltip);
        // Decompose acts on the hovered sword. At durability 100 it returns the full recipe: 3
        // Plank and 1 Stick.
        Game.Perform("Decompose");
        Game.Frame();
        Assert.Equal(0, Count("WoodenSword"));
        Assert.Equal(3, Count("Plank"));
        Assert.Equal(1, Count("Stick"));

        Game.Perform("Inventory");
        Game.Frame();
        Assert.Null(GameObject.Find("MainInventory"));
    }

    [Fact]
    public void Equip_TakesOnlyItsTypeHoldsSwitchesAndUnequips()
    {
        NewGame();
        Give("WoodenSword", 1);
        Give("Bow", 1);
        Give("ClothArmor", 1);
        Give("Arrow", 5);
        OpenInventory();
        Player player = ThePlayer;
        GameObject phantom = Game.Slot("melee").transform.Find("Phantom").gameObject;

        // Armor dropped on the melee slot is refused and stays in slot 3, with nothing equipped.
        Drag("3", "melee");
        Assert.Equal("ClothArmor x1", In("3"));
        Assert.Null(player.equippedMeleeWeapon);
        Drag("1", "melee");
        Drag("2", "range");
        Drag("3", "armor");
        Assert.Equal("WoodenSword", Game.ItemIn("melee").item.name);
        Assert.False(phantom.activeSelf);
        Assert.Same(Item("WoodenSword"), player.equippedMeleeWeapon);
        Assert.Same(Item("Bow"), player.equippedRangedWeapon);
        Assert.Same(Item("ClothArmor"), player.equippedArmor);

        Game.Perform("Inventory"); // attacks need the window closed
        Game.Perform("UseRangeWeapon");
        Game.Perform("Attack");
        // The bow model is a direct child of LeftPalm while shooting, and the shot uses one of the
        // 5 arrows.
        Assert.True(Under("LeftPalm", "BowModel(Clone)"));
        Game.Wait(1.5f);
        Assert.Equal(4, Count("Arrow"));
        Game.Perform("UseMeleeWeapon");
        Game.Perform("Attack");
        Assert.True(Under("RightPalm", "Sword(Clone)"));
        Game.Wait(1.5f);

        OpenInventory();
        Drag("melee", "1");
        Assert.Equal("WoodenSword x1", In("1"));
        Assert.Null(player.equippedMeleeWeapon);
        // Emptying the melee slot shows its Phantom placeholder again.
        Assert.True(phantom.activeSelf);
    }

    /// <summary>
    /// The Sawmill site at (0, 45) takes the 20 Wood on the first visit and notes that 5 Iron is
    /// still missing. Interacting with the Iron completes it: the site object is gone and a Sawmill
    /// stands at height 9, recorded in Structures as built.
    /// </summary>
    [Fact]
    public void Build_SiteTakesItemsThenTheBuildingStands()
    {
        NewGame();
        Give("Wood", 20);
        Visit(0, 45);
        Assert.Equal(0, Count("Wood"));
        Assert.True(Noted("This Construction site needs: 5 Iron"));

        Give("Iron", 5);
        Game.Perform("Interact");
        Game.Frame();
        Assert.Equal(0, Count("Iron"));
        Assert.Null(GameObject.Find("Sawmill construction site"));
        Building sawmill = All<Building>().Single(b => b.buildingType == Constants.BuildingType.Sawmill);
        Assert.Equal(new Vector3(0, 9, 45), sawmill.transform.position);
        Assert.Contains((Constants.BuildingType.Sawmill, true), Find<ProceduralGenerator>().Structures);
    }

    /// <summary>
    /// The IronSword recipe at (0, 60) shows 3 Iron and 1 Stick. Craft stays disabled until both
    /// are held, and it is disabled again once crafting has used them.
    /// </summary>
    [Fact]
    public void Craft_ShowsNeedsAndCraftsOnlyWithEnough()
    {
        NewGame();
        Give("Iron", 3);
        Visit(0, 60);
        Assert.True(Game.Click("IronSword"));
        Game.Frame();
        string[] needs = GameObject.Find("RecipeImage").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
        Assert.Equal(new[] { "3 x", "1 x" }, needs);
        Assert.False(CraftButton.interactable);

        Give("Stick", 1);
        Craft("IronSword");
        Assert.Equal(1, Count("IronSword"));
        Assert.Equal(0, Count("Iron") + Count("Stick"));
        Assert.True(Noted("IronSword crafted"));
        Assert.Equal(0.5f, ThePlayer.craftingSkillValue);
        Assert.False(CraftButton.interactable);
    }

    /// <summary>
    /// The weaving machine at (12, 60) turns 2 Fiber into 1 Cloth. After 0.5 s both progress bars
    /// read 0.2 to 0.3 and both timers show "0:01". With the menu closed, the 4.2 s plus the
    /// walking finish two processes: 4 of the 5 Fiber become 2 Cloth, and 1 Fiber is left.
    /// </summary>
    [Fact]
    public void Refine_WeavesFiberIntoClothAfterTheWait()
    {
        NewGame();
        Give("Fiber", 5);
        Visit(12, 60);
        OpenInventory();
        Assert.Equal("2 : 1", GameObject.Find("Ratio").GetComponent<TMP_Text>().text);
        Drag("1", "input");
        Slider menuBar = GameObject.Find("Progress").GetComponentInChildren<Slider>();
        Slider buildingBar = All<Building>().Single(b => b.buildingType == Constants.BuildingType.WeavingMachine).GetComponentInChildren<Slider>();
        Game.Wait(0.5f);
        Assert.InRange(menuBar.value, 0.2f, 0.3f);
        Assert.InRange(buildingBar.value, 0.2f, 0.3f);
        Assert.Equal("0:01", GameObject.Find("Progress").transform.Find("Timer").GetComponent<TMP_Text>().text);
        Assert.Equal("0:01", buildingBar.transform.parent.GetComponentInChildren<TMP_Text>().text);

        // refining goes on with the menu closed and the player away
        Game.Perform("Interact");
        WalkTo(new Vector3(42, 0, 60));
        Assert.Null(GameObject.Find("Progress"));
        Game.Wait(3.7f);
        Assert.True(Under("MainCanvas", "RefineIcon(Clone)"));
        Visit(12, 60);
        Assert.Equal("Fiber x1", In("input"));
        // The leftover input can be dragged out again once refining stops.
        Assert.True(Game.ItemIn("input").canBeDragged);
        Assert.Equal("Cloth x2", In("output"));
        Drag("output", "1");
        Assert.Equal(2, Count("Cloth"));
    }

    // ---- the rules the jobs rest on ----

    [Theory]
    [InlineData(new[] { 25, 20 }, "Wood x30, Wood x15, -")]
    [InlineData(new[] { 75 }, "Wood x30, Wood x30, Wood x15")]
    [InlineData(new[] { 40, 25 }, "Wood x30, Wood x30, Wood x5")]
    public void Stacks_HoldUpTo30AndOverflowIntoTheNextSlot(int[] gifts, string slots)
    {
        // Stacks fill to 30 before overflowing into the next slot. For example, 40 then 25 gives
        // 30 and 10 first; the 25 then fills the 10 to 30 with 20 and puts its last 5 in slot 3.
        NewGame();
        foreach (int n in gifts) Give("Wood", n);
        OpenInventory();
        Assert.Equal(slots, Slots(3));
    }

    // slot 1 left empty before a stack of 25 in slot 20, every slot between taken: 10 more fill the stack, 5 go to slot 1
    [Fact]
    public void Stacks_OverflowFindsAnEmptySlotBeforeTheStack()
    {
        NewGame();
        Give("Wood", 25);
        // The 18 swords occupy slots 2 to 19, so moving the Wood to slot 20 leaves slot 1 as the
        // only empty slot before it.
        Give("WoodenSword", 18);
        OpenInventory();
        Drag("1", "20");
        Give("Wood", 10);
        Assert.Equal("Wood x5", In("1"));
        Assert.Equal("Wood x30", In("20"));
        // The 25 already held plus the 10 given makes 35 in total.
        Assert.Equal(35, Count("Wood"));
    }

    [Fact]
    public void Stacks_NonStackableItemsTakeASlotEachAndSwap()
    {
        // The second pair of Stone merges into the first stack even though swords were added in
        // between. Each sword takes a slot of its own.
        NewGame();
        Give("Stone", 2);
        Give("WoodenSword", 3);
        Give("Stone", 2);
        OpenInventory();
        Assert.Equal("Stone x4, WoodenSword x1, WoodenSword x1, WoodenSword x1, -", Slots(5));
        InventoryItem last = Game.ItemIn("4");
        // Dropping one sword on another swaps them, so the object from slot 4 is now in slot 2 and
        // the row reads the same.
        Drag("4", "2");
        Assert.Same(last, Game.ItemIn("2"));
        Assert.Equal("Stone x4, WoodenSword x1, WoodenSword x1, WoodenSword x1, -", Slots(5));
    }

    [Fact]
    public void Removal_SpansSeveralSlots()
    {
        NewGame();
        // 32 Cloth fills slot 1 with 30 and slot 2 with 2. ClothArmor costs 5 Cloth, so crafting
        // takes the 2 from slot 2 and 3 from slot 5, leaving 27.
        Give("Cloth", 32);
        OpenInventory();
        Drag("1", "5"); // leaves Cloth 2 in slot 2 before Cloth 30 in slot 5
        Visit(12, 60);
        Craft("ClothArmor");
        Assert.Equal(27, Count("Cloth"));
        Assert.Equal("Cloth x27", In("5"));
        Assert.DoesNotContain("Cloth", In("2"));
        Assert.Equal(1, Count("ClothArmor"));
    }

    [Theory]
    [InlineData(new[] { "By type" }, "Wood x1, Cloth x1, Stick x1, Axe x1, Bow x1, -, -, -, -, -")]
    [InlineData(new[] { "By type", "By name" }, "Axe x1, Bow x1, Cloth x1, Stick x1, Wood x1, -, -, -, -, -")]
    public void Sort_OrdersByTypeOrNameAndClosesGaps(string[] picks, string slots)
    {
        NewGame();
        // The items land in slots 1 to 5 in this order. Moving the Wood from slot 3 to slot 9
        // leaves a gap that sorting must close.
        foreach (string item in new[] { "Bow", "Stick", "Wood", "Axe", "Cloth" }) Give(item, 1);
        OpenInventory();
        Drag("3", "9");
        foreach (string pick in picks) Assert.True(Game.Pick(pick));
        Assert.Equal(slots, Slots(10));
    }

    // quantity x durability / 100, rounded by Math.Round (to even at .5): 3 x 0.5 gives 2 Plank, 1 x 0.5 no Stick
    [Fact]
    public void Decompose_GivesBackTheRecipeScaledByDurability()
    {
        NewGame();
        // Adds one WoodenSword at durability 50, as the tooltip below confirms.
        Inventory.AddItem(Item("WoodenSword"), 1, 0, 50);
        OpenInventory();
        Game.Hover(Game.ItemIn("1"));
        Game.Frame();
        Assert.Contains("Durability: 50", Tooltip);

        // closed while pointed at, the item is no longer hovered when the inventory opens again
        Game.Perform("Inventory");
        OpenInventory();
        // Nothing is hovered after reopening, so Decompose leaves the sword untouched.
        Game.Perform("Decompose");
        Game.Frame();
        Assert.Equal(1, Count("WoodenSword"));

        Game.Hover(Game.ItemIn("1"));
        Game.Frame();
        Game.Perform("Decompose");
        Game.Frame();
        Assert.Equal(0, Count("WoodenSword"));
        Assert.Equal(2, Count("Plank"));
        Assert.Equal(0, Count("Stick"));
    }

    /// <summary>
    /// ClothArmor costs 5 Cloth. Two crafts use 10 of the 19, reach Proficient and multiply the
    /// modifier by 1.5, truncated to int. A third leaves 4, which disables Craft. One more Cloth
    /// allows a fourth craft, which reaches Masterful and doubles the base modifier.
    /// </summary>
    [Fact]
    public void Craft_SkillMultipliesTheModifierAndTheButtonFollowsTheResources()
    {
        NewGame();
        UsableItem armor = (UsableItem)Item("ClothArmor");
        try
        {
            Give("Cloth", 19);
            Visit(12, 60);
            Craft("ClothArmor", 2);
            Assert.Equal(Constants.SkillLevel.Proficient, ThePlayer.craftingSkillLevel);
            Assert.Equal((int)(armor.itemBaseModifier * 1.5f), armor.itemModifier);
            Assert.True(Noted("Crafting skill upgraded to Proficient!"));
            Craft("ClothArmor");
            Assert.False(CraftButton.interactable); // 4 Cloth left of 5
            Give("Cloth", 1);
            Craft("ClothArmor");
            Assert.Equal(Constants.SkillLevel.Masterful, ThePlayer.craftingSkillLevel);
            Assert.Equal(armor.itemBaseModifier * 2, armor.itemModifier);
            Assert.Equal(4, Count("ClothArmor"));
            Assert.Equal(0, Count("Cloth"));
        }
        finally
        {
            // itemModifier lives on the shared item asset, so it is reset even when an assertion
            // fails, to keep later tests from seeing the raised value.
            armor.itemModifier = armor.itemBaseModifier; // the asset outlives the game, as in Unity
        }
    }

    [Fact]
    public void Craft_TheShipIsAnnouncedAndSailsIn()
    {
        NewGame();
        // The Iron, Plank and StoneBlock complete the shipyard site on the visit. Hull and sail
        // are then used for the Ship recipe.
        foreach ((string item, int n) in new[] { ("Plank", 10), ("Iron", 15), ("StoneBlock", 10), ("ShipHull", 1), ("ShipSail", 1) }) Give(item, n);
        Visit(36, 45);
        Game.Perform("Interact");
        Game.Frame();
        Craft("Ship");
        Assert.True(Noted("You did it! Now get to the ship"));
        Assert.Equal(0, Count("ShipHull") + Count("ShipSail"));
        Assert.Contains(Nearest(g => g.name == "PlayerShip(Clone)").transform.position, Constants.PlayerShipSpawnCoords);
        Assert.True(Under("MainCanvas", "ShipIcon(Clone)"));
    }

    /// <summary>
    /// If the building's construction site still exists, gives its required items and visits it to
    /// finish the building. Either way, the building is then visited to open its menus. The site is
    /// looked up by the name "&lt;type&gt; construction site", and Unity's overloaded bool tells
    /// whether it was found.
    /// </summary>
    static void OpenBuilding(Constants.BuildingType type)
    {
        GameObject site = GameObject.Find(type + " construction site");
        if (site)
        {
            foreach ((Item item, int n) in Find<ScriptableObjectsConstants>().ConstructionSiteRequiredItems[type]) Give(item.name, n);
            Visit(site.transform.position.x, site.transform.position.z);
        }
        Vector3 at = All<Building>().Single(b => b.buildingType == type).transform.position;
        Visit(at.x, at.z);
    }

    // a site's building refines too, four Hide to one Leather
    [Fact]
    public void Refine_EveryRatioManyRawItemsBecomeOne()
    {
        NewGame();
        OpenBuilding(Constants.BuildingType.TanningRack);
        Give("Hide", 9);
        OpenInventory();
        Drag("1", "input");
        Game.Wait(20);
        // At four Hide to one Leather, 9 Hide makes 2 Leather and leaves 1.
        Assert.Equal("Hide x1", In("input"));
        Assert.Equal("Leather x2", In("output"));
    }

    /// <summary>
    /// Each Iron takes 3 ore and one Wood lasts three processes. So 1 Wood with 15 ore gives 3
    /// Iron, and 2 Wood with 30 ore gives 6, using up the ore and the fuel. The wait allows 5 s per
    /// Iron plus 10 s.
    /// </summary>
    [Theory]
    [InlineData("Wood", 1, 15, 3)]
    [InlineData("Wood", 2, 30, 6)]
    public void Refine_FurnaceFuelLastsItsProcesses(string fuel, int fuelCount, int ore, int iron)
    {
        NewGame();
        OpenBuilding(Constants.BuildingType.Furnace);
        Give("Iron ore", ore);
        Give(fuel, fuelCount);
        OpenInventory();
        Drag("1", "input");
        Drag("2", "fuel");
        Game.Wait(5 * iron + 10);
        Assert.Equal("Iron x" + iron, In("output"));
        Assert.Equal("Iron ore x" + (ore - 3 * iron), In("input"));
        Assert.Equal("-", In("fuel"));
    }

    [Fact]
    public void Refine_StopsAtAFullOutputSlotKeepingTheRest()
    {
        NewGame();
        OpenBuilding(Constants.BuildingType.WeavingMachine);
        // The 64 Fiber lies in three stacks of 30, 30 and 4.
        Give("Fiber", 64); // 30, 30, 4
        OpenInventory();
        Drag("1", "input");
        Game.Wait(31);
        Drag("3", "input");
        Game.Wait(5);
        // The first 30 Fiber and then the 4 added make 34 Fiber, which is 17 Cloth.
        Assert.Equal("Cloth x17", In("output"));
        Drag("2", "input");
        Game.Wait(40);
        // Filling the output from 17 to 30 takes 13 processes, which is 26 of the second 30 Fiber.
        // Refining then stops with 4 left in the input.
        Assert.Equal("Cloth x30", In("output"));
        Assert.Equal("Fiber x4", In("input"));
    }

    // the weaving machine's crafting and refine menus and the inventory each keep a place of their own, whichever are open
    [Fact]
    public void Menus_CraftingRefineAndInventoryKeepTheirPlaces()
    {
        // Opened alone, the crafting and refine menus sit at (600, 0) and (-500, 0). With the
        // inventory open as well, the inventory, crafting menu and refine menu each move to
        // positions of their own.
        NewGame();
        Transform canvas = GameObject.Find("MainCanvas").transform;
        Vector2 At(string menu) => ((RectTransform)canvas.Find(menu)).anchoredPosition;
        Visit(12, 60);
        Assert.Equal(new Vector2(600, 0), At("CraftingMenu(Clone)"));
        Assert.Equal(new Vector2(-500, 0), At("RefineMenu(Clone)"));
        Game.Perform("Interact");
        OpenInventory();
        Game.Perform("Interact");
        Game.Frame();
        Assert.Equal(new Vector2(500, 220), At("Inventory"));
        Assert.Equal(new Vector2(-121, 221), At("CraftingMenu(Clone)"));
        Assert.Equal(new Vector2(0, -266), At("RefineMenu(Clone)"));

        // closing them, the crafting menu first: the refine menu moves beside the inventory, then the inventory to the centre
        Game.Perform("Interact");
        Game.Frame();
        Assert.Equal(new Vector2(-121, 221), At("CraftingMenu(Clone)"));
        Assert.Equal(new Vector2(-500, 0), At("RefineMenu(Clone)"));
        Assert.Equal(new Vector2(0, 0), At("Inventory"));
    }

    /// <summary>
    /// The shipyard site takes the 15 Iron but not the 6 Plank, since 10 Plank are needed.
    /// Interacting at (36, 25) takes nothing. The next visit with 10 Plank and 10 StoneBlock
    /// completes the building.
    /// </summary>
    [Fact]
    public void Build_SiteFilledOverSeveralVisits()
    {
        NewGame();
        Give("Iron", 15);
        Give("Plank", 6);
        Visit(36, 45);
        Assert.Equal(0, Count("Iron"));
        Assert.Equal(6, Count("Plank"));
        Assert.True(Noted("This Construction site needs: 10 Plank, 10 StoneBlock"));

        Visit(36, 25); // away from the site: nothing is taken
        Give("Plank", 4);
        Give("StoneBlock", 10);
        Game.Perform("Interact");
        Game.Frame();
        Assert.Equal(10, Count("Plank"));
        Visit(36, 45);
        Assert.Equal(0, Count("Plank") + Count("StoneBlock"));
        Assert.Contains((Constants.BuildingType.Shipyard, true), Find<ProceduralGenerator>().Structures);
        Assert.Contains(All<Building>(), b => b.buildingType == Constants.BuildingType.Shipyard);
    }
}

/*
 * Builds the game's data and prefab catalogue once per process: items and crafting recipes, one
 * InputAction per action name, and UI, mini-game and world prefabs filed by name. Fields are wired
 * through Set, which hands each named value to EngineHost.SetField the way the inspector fills a
 * serialized field. The static constructor makes the input actions before anything else touches
 * the class, so Ref works before Make runs. Make builds the rest in a fixed order: items first,
 * then UI prefabs, mini games and world prefabs. Later steps look up items and prefabs made by
 * earlier ones, so Prefab lookups only succeed after Make.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using static Constants;

namespace Example
{
    // Stand-in for the project's asset files (items, recipes, input actions, prefabs), made once per process as Unity loads them once.
    // Art is a blank placeholder with a name.
    public static class Assets
    {
        /// <summary>
        /// Keyed by the asset name. Res and Use overwrite the entry on a duplicate name, and Get
        /// throws KeyNotFoundException for a name that was never made.
        /// </summary>
        public static readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        public static readonly List<CraftingRecipe> recipes = new List<CraftingRecipe>();
        /// <summary>
        /// One recipe per final item. A second recipe for the same item would replace the first
        /// here, while both would stay in recipes.
        /// </summary>
        public static readonly Dictionary<Item, CraftingRecipe> recipeFor = new Dictionary<Item, CraftingRecipe>();
        public static readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Reached only through Ref, so callers get references and never replace them.
        /// </summary>
        static readonly Dictionary<string, InputActionReference> refs = new Dictionary<string, InputActionReference>();

        /// <summary>
        /// Each lookup below uses the dictionary indexer, so an unknown name throws rather than
        /// returning null.
        /// </summary>
        public static Item Get(string name) => items[name];
        public static InputActionReference Ref(string action) => refs[action];
        public static GameObject Prefab(string name) => prefabs[name];

        // ---- building helpers, as the inspector sets fields ----

        public static T Set<T>(T target, params (string field, object value)[] fields)
        {
            // Pairs are applied in argument order. The target is returned so a Set call can sit
            // inside another call's arguments.
            foreach ((string field, object value) in fields) EngineHost.SetField(target, field, value);
            return target;
        }

        public static GameObject Obj(string name, Transform parent, params Type[] types)
        {
            GameObject go = new GameObject(name, types);
            // A null parent leaves the object at the scene root. Passing false to SetParent keeps
            // the local position, rotation and scale instead of preserving the world placement.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// RectTransform is put first so the object gets a RectTransform instead of a plain
        /// Transform. Rect's cast depends on that.
        /// </summary>
        public static GameObject UI(string name, Transform parent, params Type[] types) => Obj(name, parent, [typeof(RectTransform), .. types]);

        public static TMP_Text Label(Transform parent, string text, string name = "Text")
        {
            // The child's name defaults to "Text". Other callers pick names such as "Label" or
            // "Timer" so the child can be found later with Transform.Find.
            TMP_Text label = UI(name, parent, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            label.text = text;
            return label;
        }

        public static Button Button(Transform parent, string label)
        {
            GameObject go = UI(label, parent, typeof(Image), typeof(Button));
            // Both the button object and its child label carry the label text, so Game.FindButton
            // can match a button by either one.
            Label(go.transform, label, "Label");
            return go.GetComponent<Button>();
        }

        public static RectTransform Rect(GameObject go, float width, float height, float x = 0, float y = 0)
        {
            // This throws InvalidCastException for an object made with Obj, because only UI adds a
            // RectTransform.
            RectTransform rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(width, height);
            rect.anchoredPosition = new Vector2(x, y);
            return rect;
        }

        /// <summary>
        /// The sprite carries nothing but its name, which is what Game.Look prints in angle
        /// brackets.
        /// </summary>
        public static Sprite Art(string name) => new Sprite { name = name };

        /// <summary>
        /// Stores whatever EngineHost.MakePrefab returns under the object's current name and also
        /// returns it. A later Keep with the same name replaces the entry. Callers that use the
        /// return value work on that result, while callers that ignore it keep using their own
        /// variable.
        /// </summary>
        static GameObject Keep(GameObject go) => prefabs[go.name] = EngineHost.MakePrefab(go);

        // Built inside a scene builder, so no prefab is ever awoken.
        internal static void Make()
        {
            // A non-empty prefab table means Make has already run, so repeat calls return at once.
            // Items and recipes are filled only through this path, so they are not rebuilt either.
            if (prefabs.Count > 0) return;
            // The order matters. Recipes and spawn points look up items, RefineMenu needs the
            // InventoryItem prefab, spawn points need the mini-game prefabs, and Building needs
            // CraftingMenu and RefineMenu.
            MakeItems();
            MakeUiPrefabs();
            MakeMiniGames();
            MakeWorldPrefabs();
        }

        // ---- items and recipes ----

        static Item Res(string name, ItemType type, bool stackable = true)
        {
            Item item = ScriptableObject.CreateInstance<Item>();
            item.name = name;
            item.type = type;
            item.image = Art(name);
            item.stackable = stackable;
            // Every item starts with an experience gain of 0.5. Only Ship sets it back to 0 in
            // MakeItems.
            item.experienceGain = 0.5f;
            return items[name] = item;
        }

        static UsableItem Use(string name, UsableItemType use, int modifier, int decay, bool stackable = false)
        {
            UsableItem item = ScriptableObject.CreateInstance<UsableItem>();
            item.name = name;
            // Only gathering tools get their own ItemType. Consumables, weapons, shields and armor
            // all share ItemType.UsableItem and are told apart by usableItemType.
            item.type = use == UsableItemType.GatheringTool ? ItemType.GatheringTool : ItemType.UsableItem;
            item.image = Art(name);
            item.stackable = stackable;
            item.experienceGain = 0.5f;
            item.usableItemType = use;
            // The current modifier and the base modifier start out equal.
            item.itemModifier = item.itemBaseModifier = modifier;
            item.decayModifier = decay;
            // The assignment yields the item just stored, which is cast back to UsableItem for the
            // caller. Usable items default to not stackable.
            return (UsableItem)(items[name] = item);
        }

        /// <summary>
        /// The final item and every ingredient must already be in items, or the lookup throws. That
        /// is why MakeItems creates every item before any recipe. The count argument is how many
        /// final items one craft yields.
        /// </summary>
        static void Recipe(string final, int count, params (string item, int quantity)[] needs)
        {
            CraftingRecipe recipe = ScriptableObject.CreateInstance<CraftingRecipe>();
            recipe.name = final;
            recipe.finalItem = items[final];
            recipe.recipeImage = Art(final);
            recipe.craftCount = count;
            // Each ingredient pair becomes one RequiredResource, kept in the order it was given.
            foreach ((string item, int quantity) in needs) recipe.requiredResources.Add(new CraftingRecipe.RequiredResource { itemType = items[item], quantity = quantity });
            recipes.Add(recipe);
            // The recipe is added both to the ordered list and to the lookup by final item.
            recipeFor[recipe.finalItem] = recipe;
        }

        /// <summary>
        /// The recipes come back in argument order: for example, Recipes("Axe", "Knife") gives the
        /// Axe recipe, then the Knife recipe. A name with no recipe, such as "Wood", throws.
        /// </summary>
        public static List<CraftingRecipe> Recipes(params string[] finals) => finals.Select(f => recipeFor[items[f]]).ToList();

        static void MakeItems()
        {
            // These seven base resources and the refined and intermediate ones below keep the
            // stackable default.
            foreach (string name in new[] { "Wood", "Stone", "Iron ore", "Hide", "Herb", "Fiber", "Coal" }) Res(name, ItemType.BaseResources);
            foreach (string name in new[] { "Plank", "StoneBlock", "Iron", "Cloth", "Leather" }) Res(name, ItemType.RefinedResources);
            foreach (string name in new[] { "Stick", "String", "ShipHull", "ShipSail" }) Res(name, ItemType.IntermediateResources);
            // Ship is made neither stackable nor a source of experience.
            Res("Ship", ItemType.IntermediateResources, false).experienceGain = 0;
            // Arrow and Potion are the only usable items made stackable.
            Use("Arrow", UsableItemType.Consumable, 0, 0, true);
            Use("Potion", UsableItemType.Consumable, 30, 0, true);
            Use("Bow", UsableItemType.RangedWeapon, 20, 5);
            Use("WoodenSword", UsableItemType.MeleeWeapon, 20, 5);
            Use("IronSword", UsableItemType.MeleeWeapon, 35, 5);
            Use("WoodenSpear", UsableItemType.MeleeWeapon, 15, 5);
            Use("IronSpear", UsableItemType.MeleeWeapon, 30, 5);
            Use("WoodenShield", UsableItemType.Shield, 2, 10);
            Use("IronShield", UsableItemType.Shield, 4, 10);
            Use("ClothArmor", UsableItemType.Armor, 10, 5);
            Use("LeatherArmor", UsableItemType.Armor, 25, 5);
            Use("IronArmor", UsableItemType.Armor, 40, 5);
            // All five tools share modifier 2 and decay 5.
            foreach (string tool in new[] { "Axe", "Hammer", "Knife", "Pickaxe", "Sickle" }) Use(tool, UsableItemType.GatheringTool, 2, 5);

            // One Plank yields two Sticks. Arrow turns 1 Stick and 1 Stone into 5 arrows. The ship
            // chain needs 20 Plank and 10 Iron for a hull, and 10 Cloth and 5 String for a sail,
            // then one of each for the Ship.
            Recipe("Stick", 2, ("Plank", 1));
            Recipe("String", 1, ("Fiber", 2));
            Recipe("Arrow", 5, ("Stick", 1), ("Stone", 1));
            Recipe("Bow", 1, ("Stick", 3), ("String", 2));
            Recipe("WoodenSword", 1, ("Plank", 3), ("Stick", 1));
            Recipe("WoodenSpear", 1, ("Stick", 3), ("Stone", 1));
            Recipe("WoodenShield", 1, ("Plank", 4));
            Recipe("IronSword", 1, ("Iron", 3), ("Stick", 1));
            Recipe("IronSpear", 1, ("Iron", 2), ("Stick", 2));
            Recipe("IronShield", 1, ("Iron", 4), ("Plank", 2));
            Recipe("ClothArmor", 1, ("Cloth", 5));
            Recipe("LeatherArmor", 1, ("Leather", 4), ("String", 2));
            Recipe("IronArmor", 1, ("Iron", 6), ("Leather", 2));
            Recipe("Axe", 1, ("Stick", 2), ("Stone", 2));
            Recipe("Hammer", 1, ("Stick", 1), ("StoneBlock", 1));
            Recipe("Knife", 1, ("Stick", 1), ("Iron", 1));
            Recipe("Pickaxe", 1, ("Stick", 2), ("Iron", 2));
            Recipe("Sickle", 1, ("Stick", 1), ("Iron", 1));
            Recipe("Potion", 1, ("Herb", 3));
            Recipe("ShipHull", 1, ("Plank", 20), ("Iron", 10));
            Recipe("ShipSail", 1, ("Cloth", 10), ("String", 5));
            Recipe("Ship", 1, ("ShipHull", 1), ("ShipSail", 1));
        }

        /// <summary>
        /// The static constructor runs before the first use of any Assets member. This makes all
        /// fifteen actions and their references exist before Make, Ref or Game.Perform are called.
        /// </summary>
        static Assets()
        {
            foreach (string name in new[] { "Move", "Point", "LeftClick", "Dash", "Attack", "UseMeleeWeapon", "UseRangeWeapon", "UseShield", "Heal",
                         "Interact", "Inventory", "Decompose", "Pause", "HideControlScheme", "MiniGame" })
            {
                actions[name] = new InputAction(name);
                // Each reference is created from the very action stored in actions. Prefab fields
                // wired with Ref and Game.Perform therefore act on the same InputAction.
                refs[name] = InputActionReference.Create(actions[name]);
            }
        }

        // ---- UI prefabs ----

        static GameObject ProgressBar(string name, Transform parent, params Type[] script)
        {
            // The bar gets a Slider child and a "Timer" label. The optional script types go onto
            // the bar object itself.
            GameObject bar = UI(name, parent, script);
            Slider slider = UI("Slider", bar.transform, typeof(Slider)).GetComponent<Slider>();
            TMP_Text timer = Label(bar.transform, "", "Timer");
            // The slider and timer are wired only when the bar carries a SpawnPointUiManager.
            // Otherwise the caller wires them, as RefineMenu does by finding "Timer".
            if (bar.GetComponent<SpawnPointUiManager>()) Set(bar.GetComponent<SpawnPointUiManager>(), ("slider", slider), ("timerText", timer));
            return bar;
        }

        static void MakeUiPrefabs()
        {
            Keep(UI("InventorySlot", null, typeof(Image), typeof(InventorySlot)));

            GameObject equip = UI("EquipSlot", null, typeof(Image), typeof(EquipSlot));
            GameObject phantom = UI("Phantom", equip.transform, typeof(Image));
            // The equip slot gets a Phantom image child and four named placeholder sprites.
            Set(equip.GetComponent<EquipSlot>(), ("phantomImageGameObject", phantom), ("meleeWeaponImage", Art("melee slot")),
                ("rangeWeaponImage", Art("range slot")), ("ShieldImage", Art("shield slot")), ("ArmorImage", Art("armor slot")));
            Keep(equip);

            GameObject item = UI("InventoryItem", null, typeof(Image), typeof(InventoryItem));
            Text count = UI("Count", item.transform, typeof(Text)).GetComponent<Text>();
            // Both mouseLocation and mousePosition get the same Point action reference.
            Set(item.GetComponent<InventoryItem>(), ("image", item.GetComponent<Image>()), ("numberText", count), ("mouseLocation", Ref("Point")),
                ("mouseLeftClick", Ref("LeftClick")), ("decomposeButton", Ref("Decompose")), ("mousePosition", Ref("Point")));
            Keep(item);

            Keep(UI("NotificationText", null, typeof(TextMeshProUGUI), typeof(NotificationText)));

            GameObject pause = UI("PauseMenu", null, typeof(Image), typeof(PauseMenuManager));
            Set(pause.GetComponent<PauseMenuManager>(), ("mainMenuButton", Button(pause.transform, "Main Menu")), ("quitButton", Button(pause.transform, "Quit")));
            Keep(pause);

            // Each icon is sized 64 by 64 on the object that Keep returns.
            foreach (string icon in new[] { "RefineIcon", "AttackIcon", "MerchantIcon", "ShipIcon" }) Rect(Keep(UI(icon, null, typeof(Image))), 64, 64);

            // crafting menu
            GameObject recipeList = Keep(UI("RecipeList", null));
            GameObject recipeButton = UI("RecipeButton", null, typeof(Image), typeof(Button));
            Rect(recipeButton, 300, 60);
            Label(recipeButton.transform, "", "Label");
            UI("Icon", recipeButton.transform, typeof(Image));
            Keep(recipeButton);
            GameObject craftIcon = UI("CraftIcon", null, typeof(Image));
            Label(craftIcon.transform, "", "Quantity");
            Keep(craftIcon);
            // Rect returns the RectTransform, so .gameObject recovers the 600 by 700 menu object.
            GameObject crafting = Rect(UI("CraftingMenu", null, typeof(Image), typeof(CraftingMenuManager)), 600, 700).gameObject;
            // The recipe button and craft icon passed here are the local objects that were handed
            // to Keep.
            Set(crafting.GetComponent<CraftingMenuManager>(), ("scrollRect", UI("Recipes", crafting.transform, typeof(ScrollRect)).GetComponent<ScrollRect>()),
                ("emptyObject", recipeList), ("Button", recipeButton), ("CraftIcon", craftIcon),
                ("RecipeImageObject", UI("RecipeImage", crafting.transform)), ("craftButton", Button(crafting.transform, "Craft")));
            Keep(crafting);

            // RefineMenu wires Prefab("InventoryItem"), so it must come after the InventoryItem
            // prefab above. The furnace variant adds a fuel slot.
            Keep(RefineMenu("RefineMenu", false));
            Keep(RefineMenu("FurnaceRefineMenu", true));

            // trading offers
            foreach ((string name, Type script, string deal) in new[] { ("BuyOffer", typeof(BuyOfferManager), "Buy"), ("SellOffer", typeof(SellingOfferManager), "Sell") })
            {
                GameObject offer = UI(name, null, script);
                // The offer holds only a RectTransform and its one script, so the first
                // MonoBehaviour is that manager.
                MonoBehaviour manager = offer.GetComponent<MonoBehaviour>();
                // The action button's field name follows the deal, either buyButton or sellButton.
                Set(manager, ("itemName", Label(offer.transform, "", "Name")), ("itemPrice", Label(offer.transform, "", "Price")),
                    ("amountInputField", UI("Amount", offer.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>()),
                    ("decreaseButton", Button(offer.transform, "-")), ("increaseButton", Button(offer.transform, "+")),
                    (deal == "Buy" ? "buyButton" : "sellButton", Button(offer.transform, deal)));
                Keep(offer);
            }
        }

        static GameObject RefineMenu(string name, bool fuel)
        {
            // A single menu object carries both the timer manager and the refine manager.
            GameObject menu = Rect(UI(name, null, typeof(Image), typeof(ProgressbarTimerManager), typeof(refineMenuManager)), 700, 400).gameObject;
            // The bar is built without a script, so ProgressBar wires nothing. The timer is
            // instead found by the name "Timer" on the next lines.
            GameObject progress = ProgressBar("Progress", menu.transform);
            refineMenuManager manager = menu.GetComponent<refineMenuManager>();
            Set(menu.GetComponent<ProgressbarTimerManager>(), ("timerText", progress.transform.Find("Timer").GetComponent<TMP_Text>()));
            GameObject input = UI("InputSlot", menu.transform, typeof(Image), typeof(InputRefineSlot));
            // The input slot points back at the menu's manager.
            Set(input.GetComponent<InputRefineSlot>(), ("refineMenuManage", manager));
            // The output slot is a plain image with no slot script.
            Set(manager, ("inputSlot", input), ("outputSlot", UI("OutputSlot", menu.transform, typeof(Image))), ("ratioText", Label(menu.transform, "", "Ratio")),
                ("item1Text", Label(menu.transform, "", "From")), ("item2Text", Label(menu.transform, "", "To")), ("inventoryItemPrefab", Prefab("InventoryItem")));
            // Only the furnace menu gets this slot, which Game.Slot names "fuel", plus a
            // ProcessCount label. That label is created but not wired to any field.
            if (fuel)
            {
                GameObject fuelSlot = UI("RequiredResourceSlot", menu.transform, typeof(Image), typeof(InputRefineSlot));
                Set(fuelSlot.GetComponent<InputRefineSlot>(), ("refineMenuManage", manager));
                Label(menu.transform, "", "ProcessCount");
                Set(manager, ("requiredItemSlot", fuelSlot), ("requiredItemtext", Label(menu.transform, "", "Fuel")));
            }
            return menu;
        }

        // ---- mini games, each with its own MiniGame action ----

        static void MakeMiniGames()
        {
            // Each mini game follows the same pattern. The piece it spawns is kept as its own
            // prefab, and the root script is wired with its shapes and the shared MiniGame action
            // reference.
            GameObject wood = UI("WoodMiniGame", null, typeof(Image), typeof(WoodMiniGame));
            GameObject cut = UI("Cut", null, typeof(Image));
            Rect(cut, 40, 50);
            Keep(cut);
            Set(wood.GetComponent<WoodMiniGame>(), ("Rectangle", Rect(UI("Rectangle", wood.transform, typeof(Image)), 500, 500)),
                ("Polygon", Rect(UI("Polygon", wood.transform, typeof(Image)), 30, 30)), ("cut", cut), ("playerAction", Ref("MiniGame")));
            Keep(wood);

            GameObject mining = UI("MiningMiniGame", null, typeof(Image), typeof(MiningMiniGameManager));
            GameObject ore = UI("Ore", null, typeof(Image));
            Rect(ore, 120, 40);
            Keep(ore);
            Set(mining.GetComponent<MiningMiniGameManager>(), ("Rectangle", Rect(UI("Rectangle", mining.transform, typeof(Image)), 600, 60)),
                ("Polygon", Rect(UI("Polygon", mining.transform, typeof(Image)), 20, 60)), ("oreRectanglePrefab", ore), ("playerAction", Ref("MiniGame")));
            Keep(mining);

            GameObject fiber = UI("FiberMiniGame", null, typeof(Image), typeof(FiberMiniGame));
            GameObject square = UI("Square", null, typeof(Image));
            Rect(square, 40, 40);
            Keep(square);
            Set(fiber.GetComponent<FiberMiniGame>(), ("line", Rect(UI("Line", fiber.transform, typeof(Image)), 10, 60)), ("square", square),
                ("circleTransform", UI("Circle", fiber.transform, typeof(Image)).transform), ("playerAction", Ref("MiniGame")));
            Keep(fiber);

            GameObject stone = UI("StoneMiniGame", null, typeof(Image), typeof(StoneMiniGame));
            GameObject chisel = UI("Chisel", null, typeof(Image));
            Rect(chisel, 60, 60);
            Keep(chisel);
            GameObject crack = UI("Crack", null, typeof(Image));
            // The crack starts 6 wide with zero height.
            Rect(crack, 6, 0);
            Keep(crack);
            Set(stone.GetComponent<StoneMiniGame>(), ("hammer", Rect(UI("Hammer", stone.transform, typeof(Image)), 100, 100)), ("mousePosition", Ref("Point")),
                ("playerAction", Ref("MiniGame")), ("crack", crack), ("chisel", chisel));
            Keep(stone);

            // One grid cell carries a Button, a CanvasGroup and a SquareHide. Its Shape child is
            // 79 by 79, one unit smaller than the 80 by 80 piece.
            GameObject piece = UI("HidePiece", null, typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(SquareHide));
            Rect(piece, 80, 80);
            Set(piece.GetComponent<SquareHide>(), ("selfImage", piece.GetComponent<Image>()), ("shapeImage", Rect(UI("Shape", piece.transform, typeof(Image)), 79, 79).GetComponent<Image>()),
                ("button", piece.GetComponent<Button>()), ("canvasGroup", piece.GetComponent<CanvasGroup>()));
            Keep(piece);
            GameObject hide = UI("HideMiniGame", null, typeof(Image), typeof(GridLayoutGroup), typeof(HideMiniGame));
            // The cell size is set through Set to match the 80 by 80 piece.
            Set(hide.GetComponent<GridLayoutGroup>(), ("cellSize", new Vector2(80, 80)));
            // The rectTransform field receives the grid's own transform. This works because UI
            // gave it a RectTransform.
            Set(hide.GetComponent<HideMiniGame>(), ("gridPiece", piece), ("gridLayoutGroup", hide.GetComponent<GridLayoutGroup>()), ("rectTransform", hide.transform),
                ("straightImage", Art("straight")), ("lshapeImage", Art("turn")), ("startImage", Art("start")), ("goalImage", Art("goal")),
                ("straightActivatedImage", Art("straight lit")), ("lshapeActivatedImage", Art("turn lit")));
            Keep(hide);
        }

        // ---- world prefabs ----

        static BoxCollider Box(GameObject go, Vector3 size, bool trigger, float centerY = 0)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            // Only the vertical center moves. X and Z stay centered on the object.
            box.center = new Vector3(0, centerY, 0);
            return box;
        }

        static GameObject SpawnPoint(string name, SpawnPointType type, string item, string miniGame, Transform parent = null)
        {
            // A spawn point is a 4 by 8 by 4 trigger volume. It has a hidden progress bar 4 units
            // up, wired to a SpawnPointUiManager.
            GameObject point = Obj(name, parent, typeof(BaseResourceSpawnPointManager));
            Box(point, new Vector3(4, 8, 4), true);
            GameObject bar = ProgressBar("ProgressBar", point.transform, typeof(SpawnPointUiManager));
            bar.transform.localPosition = new Vector3(0, 4, 0);
            bar.SetActive(false);
            // The item name and any mini-game name must already exist in the tables. A null mini
            // game, as for Herb, leaves the field null.
            Set(point.GetComponent<BaseResourceSpawnPointManager>(), ("spawnPointType", type), ("item", items[item]), ("miniGame", miniGame == null ? null : prefabs[miniGame]),
                ("playerInput", Ref("Interact")), ("model", Obj("Model", point.transform)), ("spawnPointUiManager", bar.GetComponent<SpawnPointUiManager>()));
            return point;
        }

        static GameObject Creature(string name, string tag, params Type[] scripts)
        {
            // Every creature has a NavMeshAgent and an Animator, plus the given scripts. It gets a
            // solid 4 by 2 by 4 box raised one unit and a billboarded HP canvas 3 units up.
            GameObject creature = Obj(name, null, [typeof(NavMeshAgent), typeof(Animator), .. scripts]);
            creature.tag = tag;
            Box(creature, new Vector3(4, 2, 4), false, 1);
            GameObject bar = UI("HPBar", creature.transform, typeof(Canvas), typeof(CanvasBillboard));
            bar.transform.localPosition = new Vector3(0, 3, 0);
            UI("HP", bar.transform, typeof(Slider));
            return creature;
        }

        static void MakeWorldPrefabs()
        {
            Keep(SpawnPoint("WoodResourceSpawnPoint", SpawnPointType.Tree, "Wood", "WoodMiniGame"));
            Keep(SpawnPoint("StoneResourceSpawnPoint", SpawnPointType.Boulder, "Stone", "StoneMiniGame"));
            Keep(SpawnPoint("IronOreResourceSpawnPoint", SpawnPointType.IronStone, "Iron ore", "MiningMiniGame"));
            Keep(SpawnPoint("CoalResourceSpawnPoint", SpawnPointType.CoalStone, "Coal", "MiningMiniGame"));
            Keep(SpawnPoint("FiberResourceSpawnPoint", SpawnPointType.FiberCrop, "Fiber", "FiberMiniGame"));
            Keep(SpawnPoint("HerbResourceSpawnPoint", SpawnPointType.Bush, "Herb", null));
            // These prefabs carry only a plain Transform. Sword and BowModel are later wired into
            // the enemy.
            foreach (string name in new[] { "Grass", "Rock1", "Rock2", "Tent", "Campfire", "Sword", "Spear", "BowModel" }) Keep(Obj(name, null));

            GameObject animal = Creature("Animal", "Animal", typeof(AnimalManager));
            // The hide spot is a child of the animal and starts inactive. It is wired into
            // AnimalManager and uses the Hide item and the HideMiniGame prefab.
            GameObject hide = SpawnPoint("HideSpot", SpawnPointType.Animal, "Hide", "HideMiniGame", animal.transform);
            hide.SetActive(false);
            Set(animal.GetComponent<AnimalManager>(), ("animator", animal.GetComponent<Animator>()), ("hideSpawnPoint", hide));
            Keep(animal);

            GameObject native = Creature("Native", "Native", typeof(NativeManager));
            Set(native.GetComponent<NativeManager>(), ("animator", native.GetComponent<Animator>()));
            // The native's HP slider is switched off.
            native.transform.Find("HPBar").Find("HP").gameObject.SetActive(false);
            Keep(native);

            // The arrow is built before the enemy so the object can fill the enemy's Arrow field.
            GameObject arrow = Obj("Arrow", null, typeof(Rigidbody), typeof(ArrowManager));
            Box(arrow, new Vector3(0.5f, 0.5f, 0.5f), true, 1);
            Set(arrow.GetComponent<ArrowManager>(), ("rigidb", arrow.GetComponent<Rigidbody>()));
            Keep(arrow);

            GameObject enemy = Creature("Enemy", "Enemy", typeof(EnemyManager));
            // The palm objects are empty children of the enemy, and the models come from prefabs
            // kept earlier in this method.
            Set(enemy.GetComponent<EnemyManager>(), ("swordModel", Prefab("Sword")), ("bowModel", Prefab("BowModel")), ("rightPalm", Obj("RightPalm", enemy.transform).transform),
                ("leftPalm", Obj("LeftPalm", enemy.transform).transform), ("animator", enemy.GetComponent<Animator>()), ("Arrow", arrow));
            Keep(enemy);

            GameObject ship = Obj("EnemyShip", null, typeof(Rigidbody), typeof(ShipManager));
            ship.tag = "Ship";
            Box(ship, new Vector3(6, 6, 12), false, 1);
            // The enemy ship and the merchant ship below each hold the creature object they carry.
            Set(ship.GetComponent<ShipManager>(), ("Enemy", enemy), ("rigidbod", ship.GetComponent<Rigidbody>()));
            Keep(ship);

            GameObject merchant = Obj("Merchant", null, typeof(MerchantManager));
            Box(merchant, new Vector3(6, 14, 6), true);
            Set(merchant.GetComponent<MerchantManager>(), ("playerInput", Ref("Interact")));
            Keep(merchant);

            GameObject merchantShip = Obj("MerchantShip", null, typeof(Rigidbody), typeof(MerchantShipManager));
            merchantShip.tag = "MerchantShip";
            Box(merchantShip, new Vector3(6, 6, 12), false, 1);
            Set(merchantShip.GetComponent<MerchantShipManager>(), ("Merchant", merchant));
            Keep(merchantShip);

            GameObject corpse = Obj("PlayerCorpse", null, typeof(CorpseManager));
            Box(corpse, new Vector3(4, 6, 4), true);
            Set(corpse.GetComponent<CorpseManager>(), ("playerInput", Ref("Interact")));
            Keep(corpse);

            GameObject playerShip = Obj("PlayerShip", null, typeof(PlayerShipManager));
            // The trigger box is also stored on the script as its boxCollider.
            Set(playerShip.GetComponent<PlayerShipManager>(), ("boxCollider", Box(playerShip, new Vector3(10, 12, 10), true)), ("playerInput", Ref("Interact")));
            Keep(playerShip);

            GameObject building = Obj("Building", null, typeof(Building));
            building.tag = "Building";
            // The building's trigger is centered 2 units below its origin.
            Box(building, new Vector3(8, 12, 8), true, -2);
            // Unlike a spawn point's bar, this bar is left active, 5 units above the building.
            GameObject bar = ProgressBar("ProgressBar", building.transform, typeof(SpawnPointUiManager));
            bar.transform.localPosition = new Vector3(0, 5, 0);
            // These Prefab calls need CraftingMenu and RefineMenu, which MakeUiPrefabs has already
            // kept.
            Set(building.GetComponent<Building>(), ("playerInput", Ref("Interact")), ("craftingMenuPrefab", Prefab("CraftingMenu")),
                ("refineMenuPrefab", Prefab("RefineMenu")), ("progressBar", bar.GetComponent<SpawnPointUiManager>()));
            Keep(building);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.AI.Navigation;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using static Example.Assets;

namespace Example
{
    // Stand-in for the game's scene files: 0 the main menu, 1 the island, 2 the ending, built from the game's own classes
    // with their serialized fields set as the Unity inspector would.
    public static class Scenes
    {
        public static void Register()
        {
            // The index order matches the file comment: 0 menu, 1 island, 2 ending.
            EngineHost.RegisterScene(0, MainMenu);
            EngineHost.RegisterScene(1, Island);
            EngineHost.RegisterScene(2, Ending);
        }

        static GameObject Canvas(string name)
        {
            GameObject canvas = UI(name, null, typeof(Canvas));
            // A 1920×1080 rect centred at (960, 540) puts its lower-left corner at the world
            // origin, so canvas units and screen pixels coincide.
            Rect(canvas, 1920, 1080);
            canvas.transform.position = new Vector3(960, 540, 0);
            return canvas;
        }

        static void MainMenu()
        {
            GameObject canvas = Canvas("MainMenu");
            Label(canvas.transform, "Island Survival", "Title");
            GameObject menu = UI("Menu", canvas.transform, typeof(MainMenuManager));
            // The strings are the manager's field names and must match them exactly as spelled.
            Set(menu.GetComponent<MainMenuManager>(), ("newGameButton", Button(menu.transform, "New Game")), ("playButton", Button(menu.transform, "Play")),
                ("quitButton", Button(menu.transform, "Quit")));
        }

        static void Ending()
        {
            GameObject canvas = Canvas("Ending");
            Label(canvas.transform, "You sailed away from the island!", "Title");
            GameObject menu = UI("Menu", canvas.transform, typeof(EndingSceneUiManager));
            // As above, each string must match the manager's field name exactly as it stands.
            Set(menu.GetComponent<EndingSceneUiManager>(), ("MainManuButton", Button(menu.transform, "Main Menu")), ("quitButton", Button(menu.transform, "Quit")));
        }

        // ---- the island's ground: inland at height 6 inside an ellipse, a beach ring sloping into the sea ----

        public static readonly Vector3 islandOrigin = new Vector3(-70, 0, -20), islandSize = new Vector3(280, 30, 240);

        static float Inland(float x, float z)
        {
            // The distance is scaled so the ellipse with half-axes 125 on x and 105 on z reads 1.
            // A point 62.5 east of the centre gives 0.5.
            float dx = (x - Constants.IslandCenterCoord.x) / 125, dz = (z - Constants.IslandCenterCoord.z) / 105;
            return Mathf.Sqrt(dx * dx + dz * dz);
        }

        public static float GroundHeight(float x, float z)
        {
            float d = Inland(x, z);
            // The ground is flat at 6 up to 0.8, then slopes linearly to 0 at 1. For d = 0.9 this
            // gives 6 × 0.1 / 0.2 = 3.
            return d < 0.8f ? 6 : d < 1 ? 6 * (1 - d) / 0.2f : 0;
        }

        // the zones' textures: 0 green, 2 beach, 4 yellow grey, 5 yellow dirt
        static int Texture(float x, float z) =>
            Inland(x, z) >= 0.8f ? 2 : x < Constants.IslandCenterCoord.x && z < Constants.IslandCenterCoord.z ? 4 : x < Constants.greenDirtPoint.x ? 0 : 5;

        static Terrain Terrain(string name, Vector3 origin, Vector3 size, bool island)
        {
            GameObject go = Obj(name, null, typeof(Terrain));
            go.transform.position = origin;
            // The island heightmap has 129 samples, the 2^n + 1 size Unity heightmaps take, plus a
            // 128-cell splat map. Sea terrains are flat with one texture.
            int res = island ? 129 : 2, maps = island ? 128 : 1;
            TerrainData data = new TerrainData { heightmapResolution = res, size = size, name = name }; // resolution first: in Unity it rescales the size
            float[,] heights = new float[res, res];
            float[,,] alphamaps = new float[maps, maps, 6];
            // Rows run along z and columns along x, as Unity's height arrays expect. Heights are
            // fractions of size.y, so 6 on a 30-high island is 0.2. The first and last samples sit
            // on the terrain's edges.
            for (int j = 0; j < res; j++)
                for (int i = 0; i < res; i++)
                    heights[j, i] = island ? GroundHeight(origin.x + size.x * i / (res - 1), origin.z + size.z * j / (res - 1)) / size.y : 0;
            // Each splat cell is sampled at its centre and gets weight 1 on one layer only, so the
            // weights sum to 1. Sea cells all use layer 2.
            for (int j = 0; j < maps; j++)
                for (int i = 0; i < maps; i++)
                    alphamaps[j, i, island ? Texture(origin.x + size.x * (i + 0.5f) / maps, origin.z + size.z * (j + 0.5f) / maps) : 2] = 1;
            data.SetHeights(0, 0, heights);
            data.SetAlphamaps(0, 0, alphamaps);
            Terrain terrain = go.GetComponent<Terrain>();
            terrain.terrainData = data;
            // The island relies on its terrain alone, while sea terrains also get a thin box so
            // they can be hit as "Water".
            if (island)
            {
                go.tag = "Terrain";
                return terrain;
            }
            BoxCollider water = go.AddComponent<BoxCollider>();
            water.size = new Vector3(size.x, 0.2f, size.z);
            // A terrain's origin is its corner, so the box is shifted by half the size to cover
            // it.
            water.center = new Vector3(size.x / 2, 0, size.z / 2);
            go.tag = "Water";
            return terrain;
        }

        /// <summary>
        /// Returns a point on the ground at (x, z), raised by above.
        /// </summary>
        static Vector3 Ground(float x, float z, float above = 0) => new Vector3(x, GroundHeight(x, z) + above, z);

        static void Island()
        {
            Make();
            GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraController));
            // The camera is pitched 50° down toward the ground.
            camera.transform.rotation = Quaternion.Euler(50, 0, 0);
            Terrain island = Terrain("Island", islandOrigin, islandSize, true);
            // The four strips tile the sea around the island's 280 × 240 area (x −70…210, z
            // −20…220). West and east span the full 440 in z, and south and north fill the 280
            // between them.
            List<Terrain> sea = new List<Terrain>
            {
                Terrain("Sea west", new Vector3(-170, 0, -120), new Vector3(100, 10, 440), false),
                Terrain("Sea east", new Vector3(210, 0, -120), new Vector3(100, 10, 440), false),
                Terrain("Sea south", new Vector3(-70, 0, -120), new Vector3(280, 10, 100), false),
                Terrain("Sea north", new Vector3(-70, 0, 220), new Vector3(280, 10, 100), false),
            };

            // the player
            GameObject player = Obj("Player", null, typeof(CharacterController), typeof(Animator), typeof(Player));
            player.tag = "Player";
            player.transform.position = Constants.SpawnLocation;
            CharacterController body = player.GetComponent<CharacterController>();
            body.center = new Vector3(0, 1, 0);
            // This is a trigger box at body height, separate from the CharacterController that
            // moves the player.
            BoxCollider attack = player.AddComponent<BoxCollider>();
            attack.isTrigger = true;
            attack.center = new Vector3(0, 1, 0);
            attack.size = new Vector3(1.67522f, 0.9911696f, 0.8015862f);
            GameObject playerCanvas = UI("PlayerCanvas", player.transform, typeof(Canvas), typeof(CanvasBillboard));
            // The HP bar floats 3 units above the player's origin.
            playerCanvas.transform.localPosition = new Vector3(0, 3, 0);
            UI("HP", playerCanvas.transform, typeof(Slider));

            // the main canvas and its windows
            GameObject canvas = Canvas("MainCanvas");
            canvas.AddComponent<HUDManager>();
            Transform ui = canvas.transform;
            GameObject scheme = UI("ControlScheme", ui);
            Label(scheme.transform, "Move WASD/left stick, Dash, Attack, UseMeleeWeapon, UseRangeWeapon, UseShield, Heal, Interact, Inventory, Decompose, Pause, HideControlScheme, MiniGame");

            GameObject inventory = Rect(UI("Inventory", ui, typeof(Image)), 600, 700).gameObject;
            GameObject mainInventory = UI("MainInventory", inventory.transform, typeof(GridLayoutGroup));
            GameObject equipSection = UI("EquipSection", inventory.transform);
            TMP_Text money = Label(inventory.transform, "0", "Money");
            GameObject sort = UI("SortDropdown", inventory.transform, typeof(TMP_Dropdown), typeof(DropDownSortManager));
            sort.GetComponent<TMP_Dropdown>().options.AddRange(new[] { new TMP_Dropdown.OptionData("By name"), new TMP_Dropdown.OptionData("By type") });

            GameObject trading = Rect(UI("TradingMenu", ui, typeof(Image)), 700, 800).gameObject;
            Button buyTab = Button(trading.transform, "Buy"), sellTab = Button(trading.transform, "Sell");
            TMP_Text tradingMoney = Label(trading.transform, "0", "Money");
            GameObject offers = UI("Offers", trading.transform, typeof(ScrollRect));
            GameObject buyOffers = UI("BuyOffers", offers.transform), sellOffers = UI("SellOffers", offers.transform);

            GameObject notifications = UI("Notifications", ui, typeof(Notificationmanager));
            Set(notifications.GetComponent<Notificationmanager>(), ("textPrefab", Prefab("NotificationText")));
            GameObject hover = UI("HoverImage", ui, typeof(Image));
            Label(hover.transform, "", "Text");
            // The hover box stays hidden until something shows it.
            hover.SetActive(false);
            GameObject virtualMouse = UI("VirtualMouse", ui, typeof(VirtualMouseInput), typeof(VirtualMouseUI));
            GameObject cursor = Rect(UI("Cursor", virtualMouse.transform, typeof(Image)), 32, 32).gameObject;
            // The virtual cursor starts hidden.
            cursor.SetActive(false);
            Set(virtualMouse.GetComponent<VirtualMouseUI>(), ("canvasRect", canvas.transform), ("virtualMouseInput", virtualMouse.GetComponent<VirtualMouseInput>()));
            Set(canvas.GetComponent<HUDManager>(), ("HUDControlScheme", scheme), ("pauseMenu", Prefab("PauseMenu")), ("pauseButton", Ref("Pause")),
                ("hideControlSchemeButton", Ref("HideControlScheme")), ("HUDrefineIcon", Prefab("RefineIcon")), ("HUDattackIcon", Prefab("AttackIcon")),
                ("HUDmerchantIcon", Prefab("MerchantIcon")), ("HUDshipIcon", Prefab("ShipIcon")), ("Player", player));

            // the managers
            GameObject manager = Obj("GameManager", null, typeof(InventoryManager), typeof(UIOverlapManager), typeof(SaveManager));
            InventoryManager inventoryManager = manager.GetComponent<InventoryManager>();
            Set(inventoryManager, ("playerInput", Ref("Inventory")), ("Inventory", inventory), ("inventoryItemPrefab", Prefab("InventoryItem")),
                ("mainInventory", mainInventory), ("equipSection", equipSection), ("inventorySlot", Prefab("InventorySlot")), ("equipSlot", Prefab("EquipSlot")),
                ("inventoryMoneyCount", money), ("recipes", recipes.ToList()),
                ("Wood", Get("Wood")), ("Stone", Get("Stone")), ("IronOre", Get("Iron ore")), ("Hide", Get("Hide")), ("Herb", Get("Herb")), ("Fiber", Get("Fiber")),
                ("Coal", Get("Coal")), ("Stoneblock", Get("StoneBlock")), ("Plank", Get("Plank")), ("Leather", Get("Leather")), ("Iron", Get("Iron")),
                ("Cloth", Get("Cloth")), ("Stick", Get("Stick")), ("String", Get("String")), ("ShipHull", Get("ShipHull")), ("ShipSail", Get("ShipSail")));
            // Tools (Axe, Hammer, Knife, Pickaxe, Sickle) are not set on the inventory manager,
            // only on the constants object below.
            foreach (string usable in new[] { "Arrow", "Bow", "ClothArmor", "IronArmor", "IronShield", "IronSpear", "IronSword", "LeatherArmor", "WoodenShield", "WoodenSpear", "WoodenSword", "Potion" })
                Set(inventoryManager, (usable, Get(usable)));
            Set(manager.GetComponent<UIOverlapManager>(), ("inventory", inventory), ("tradingMenu", trading));

            GameObject tradingManager = Obj("TradingMenuManager", null, typeof(TradingMenuManager));
            Set(tradingManager.GetComponent<TradingMenuManager>(), ("TradingMenuObject", trading), ("buyButton", buyTab), ("sellButton", sellTab),
                ("scrollRect", offers.GetComponent<ScrollRect>()), ("playerMoneyCountText", tradingMoney), ("buyOfferGameObject", Prefab("BuyOffer")),
                ("emptyBuyOffersHolder", buyOffers), ("sellingOfferGameObject", Prefab("SellOffer")), ("emptySellOffersHolder", sellOffers));

            GameObject constants = Obj("ScriptableObjectsConstants", null, typeof(ScriptableObjectsConstants));
            ScriptableObjectsConstants so = constants.GetComponent<ScriptableObjectsConstants>();
            foreach ((string field, string item) in new[] { ("wood", "Wood"), ("stone", "Stone"), ("ironOre", "Iron ore"), ("hide", "Hide"), ("herb", "Herb"), ("fiber", "Fiber"),
                         ("coal", "Coal"), ("stoneblock", "StoneBlock"), ("plank", "Plank"), ("leather", "Leather"), ("iron", "Iron"), ("cloth", "Cloth"), ("stick", "Stick"),
                         ("stringItem", "String"), ("ship", "Ship"), ("shipHull", "ShipHull"), ("shipSail", "ShipSail") })
                Set(so, (field, Get(item)));
            foreach (string usable in new[] { "Arrow", "Bow", "ClothArmor", "IronArmor", "IronShield", "IronSpear", "IronSword", "LeatherArmor", "WoodenShield", "WoodenSpear",
                         "WoodenSword", "Axe", "Hammer", "Knife", "Pickaxe", "Sickle", "Potion" })
                Set(so, (usable, Get(usable)));
            (string, string)[] spawnPoints = { ("Tree", "WoodResourceSpawnPoint"), ("Boulder", "StoneResourceSpawnPoint"), ("IronStone", "IronOreResourceSpawnPoint"),
                ("FiberCrop", "FiberResourceSpawnPoint"), ("Animal", "Animal"), ("CoalStone", "CoalResourceSpawnPoint"), ("Bush", "HerbResourceSpawnPoint") };
            // The same spawn point prefabs go to the constants object here and to the generator
            // further down.
            foreach ((string field, string prefab) in spawnPoints) Set(so, (field, Prefab(prefab)));

            GameObject spawner = Obj("EnemyAndMerchantSpawnManager", null, typeof(CapsuleCollider), typeof(EnemyAndMerchantSpawnManager));
            // The spawner sits at the island centre at sea level. Its trigger capsule, radius 110,
            // stands on the y axis from −30 to 30.
            spawner.transform.position = new Vector3(Constants.IslandCenterCoord.x, 0, Constants.IslandCenterCoord.z);
            CapsuleCollider coast = spawner.GetComponent<CapsuleCollider>();
            coast.isTrigger = true;
            coast.radius = 110;
            coast.height = 60;
            Set(spawner.GetComponent<EnemyAndMerchantSpawnManager>(), ("Sections", sea), ("EnemyShipPrefab", Prefab("EnemyShip")),
                ("MerchantShipPrefab", Prefab("MerchantShip")), ("capsuleCollider", coast));

            GameObject generator = Obj("ProceduralGenerator", null, typeof(NavMeshSurface), typeof(ProceduralGenerator));
            ProceduralGenerator proceduralGenerator = generator.GetComponent<ProceduralGenerator>();
            Set(proceduralGenerator, ("enemyAndMerchantSpawnManager", spawner.GetComponent<EnemyAndMerchantSpawnManager>()), ("surface", generator.GetComponent<NavMeshSurface>()),
                ("island", island), ("Grass", Prefab("Grass")), ("Rock1", Prefab("Rock1")), ("Rock2", Prefab("Rock2")), ("Native", Prefab("Native")),
                ("Tent", Prefab("Tent")), ("Campfire", Prefab("Campfire")));
            foreach ((string field, string prefab) in spawnPoints) Set(proceduralGenerator, (field, Prefab(prefab)));
            Set(manager.GetComponent<SaveManager>(), ("player", player.GetComponent<Player>()), ("proceduralGenerator", proceduralGenerator));

            Set(Obj("EndingManager", null, typeof(EndingManager)).GetComponent<EndingManager>(), ("ship", Prefab("PlayerShip")));
            GameObject audio = Obj("AudioManager", null, typeof(AudioManager));
            // There is one Sound per clip name, all at volume 1 and pitch 1, in the order the
            // lists are joined.
            List<Sound> sounds = Constants.deathSounds.Concat(Constants.swordHitsounds).Concat(Constants.punchSounds).Concat(Constants.painSounds)
                .Concat(new[] { "bowFire", "shipHorn", "merchantArrival", "playerShip" })
                .Select(name => new Sound { clip = new AudioClip { name = name }, volume = 1, pitch = 1 }).ToList();
            Set(audio.GetComponent<AudioManager>(), ("sounds", sounds));
            Set(Obj("InputDeviceManager", null, typeof(InputDeviceManager)).GetComponent<InputDeviceManager>(), ("virtualCursor", cursor));

            Set(player.GetComponent<Player>(), ("RightPalm", Obj("RightPalm", player.transform).transform), ("leftPalm", Obj("LeftPalm", player.transform).transform),
                ("animator", player.GetComponent<Animator>()), ("movement", Ref("Move")), ("mousePosition", Ref("Point")), ("dashButton", Ref("Dash")),
                ("attackButton", Ref("Attack")), ("UseMeleeWeapon", Ref("UseMeleeWeapon")), ("UseRangeWeapon", Ref("UseRangeWeapon")), ("UseShield", Ref("UseShield")),
                ("Heal", Ref("Heal")), ("arrowGameObject", Prefab("Arrow")), ("PlayerCorpse", Prefab("PlayerCorpse")), ("swordModel", Prefab("Sword")),
                ("spearModel", Prefab("Spear")), ("BowModel", Prefab("BowModel")), ("arrowItem", Get("Arrow")), ("playerCanvas", playerCanvas.GetComponent<Canvas>()),
                ("inventoryManager", inventoryManager));
            Set(camera.GetComponent<CameraController>(), ("player", player.transform));

            // construction sites, and the buildings that stand from the start
            Building building = Prefab("Building").GetComponent<Building>();
            // Construction sites stand in a row 12 apart along x at z 45. The buildings standing
            // from the start use the same x values at z 60.
            foreach ((Constants.BuildingType type, float x, string[] crafts) in new[]
                     {
                         (Constants.BuildingType.Sawmill, 0f, new[] { "Stick", "WoodenSword", "WoodenSpear", "WoodenShield", "Bow", "Arrow", "Axe" }),
                         (Constants.BuildingType.Stonecutter, 12f, new[] { "Hammer" }),
                         (Constants.BuildingType.TanningRack, 24f, new[] { "LeatherArmor" }),
                         (Constants.BuildingType.Shipyard, 36f, new[] { "ShipHull", "ShipSail", "Ship" }),
                     })
            {
                GameObject site = Obj(type + " construction site", null, typeof(BoxCollider), typeof(ConstructionSite));
                site.transform.position = Ground(x, 45);
                site.GetComponent<BoxCollider>().isTrigger = true;
                // This is a 6 × 10 × 6 trigger around the site.
                site.GetComponent<BoxCollider>().size = new Vector3(6, 10, 6);
                Set(site.GetComponent<ConstructionSite>(), ("playerInput", Ref("Interact")), ("building", building), ("buildingType", type), ("availableRecipes", Recipes(crafts)));
            }
            foreach ((Constants.BuildingType type, float x, string from, string to, string[] crafts) in new[]
                     {
                         (Constants.BuildingType.Furnace, 0f, "Iron ore", "Iron", new[] { "IronSword", "IronSpear", "IronShield", "IronArmor", "Knife", "Pickaxe", "Sickle" }),
                         (Constants.BuildingType.WeavingMachine, 12f, "Fiber", "Cloth", new[] { "String", "ClothArmor" }),
                         (Constants.BuildingType.AlchemyTable, 24f, null, null, new[] { "Potion" }),
                     })
            {
                // Each standing building is a copy of the Building prefab, renamed after its type.
                Building standing = Object.Instantiate(building);
                standing.name = type.ToString();
                // The building is raised 3 above the ground at its spot.
                standing.transform.position = Ground(x, 60, 3);
                // The alchemy table refines nothing, so both items stay null.
                Set(standing, ("buildingType", type), ("refinableItem", from == null ? null : Get(from)), ("outputItem", to == null ? null : Get(to)),
                    ("availableRecipes", Recipes(crafts)));
                // Only the furnace gets a refine menu.
                if (type == Constants.BuildingType.Furnace) Set(standing, ("refineMenuPrefab", Prefab("FurnaceRefineMenu")));
            }
        }
    }
}

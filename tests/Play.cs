using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as a player does, through the scenes example/ builds; saves go to a temporary folder.
static class Play
{
    /// <summary>
    /// Runs before any other member of Play is used, so every test saves into this process's own
    /// temporary folder; the process id keeps concurrent runs apart.
    /// </summary>
    static Play()
    {
        string dir = Path.Combine(Path.GetTempPath(), "island-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(dir);
        Constants.playerDataPath = Path.Combine(dir, "savePlayerData.json");
        Constants.islandDataPath = Path.Combine(dir, "saveIslandData.json");
    }

    // the island's centres as a fresh start of the program has them (ships set the height of IslandCenterCoord as they play)
    public static readonly Vector3 centerPoint = Constants.centerPoint, islandCenter = Constants.IslandCenterCoord;

    public static void NewGame(int seed = 7)
    {
        // The static keeps whatever height the last test's ships gave it, so each game starts
        // again from the value read at load.
        Constants.IslandCenterCoord = islandCenter;
        // The same seed gives the same random draws, so a test sees the same island on every run.
        UnityEngine.Random.InitState(seed);
        Game.Start();
        Game.Frame();
        Assert.True(Game.Click("New Game"));
        // Lets the new game settle before the test acts.
        Game.Wait(3);
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    public static Player ThePlayer => Find<Player>();
    public static InventoryManager Inventory => Find<InventoryManager>();
    public static Item Item(string name) => Assets.Get(name);
    public static void Give(string item, int count) => Inventory.AddItem(Item(item), count, 0, -1);
    public static int Count(string item) => Inventory.GetItemTotalCount(Item(item));
    public static string[] Notes => Find<Notificationmanager>().transform.Cast<Transform>().Select(t => t.GetComponent<TMPro.TMP_Text>().text).ToArray();
    public static bool Noted(string text) => Notes.Any(n => n.Contains(text));

    public static bool Until(Func<bool> done, float seconds = 30)
    {
        // Assumes 60 frames a second and truncates, so 0.75 s gives 45 frames. done is checked
        // once more after the last frame, and false means it never held.
        for (int frames = (int)(seconds * 60); frames > 0; frames--)
        {
            if (done()) return true;
            Game.Frame();
        }
        return done();
    }

    // walks with the Move action straight to the point, or after something that moves
    public static void WalkTo(Vector3 target) => WalkTo(() => target);
    public static void WalkTo(Func<Vector3> target)
    {
        Until(() =>
        {
            Vector3 d = target() - ThePlayer.transform.position;
            // Halving the distance means the stick is pushed fully beyond 0.5 units and eases off
            // nearer. The walk ends within 0.1 units, with height ignored.
            Vector2 step = new Vector2(d.x, d.z) / 0.5f;
            if (step.magnitude < 0.2f) return true;
            Game.Perform("Move", false, step.magnitude > 1 ? step.normalized : step);
            return false;
        }, 20);
        // Releases the stick, or the player keeps walking. A walk that times out after 20 s fails
        // nothing.
        Game.Perform("Move", false, Vector2.zero);
        Game.Frame();
    }

    // walks to the point and presses Interact there
    public static void Visit(Vector3 at)
    {
        WalkTo(at);
        Game.Perform("Interact");
        Game.Frame();
    }

    public static GameObject Nearest(Func<GameObject, bool> which) =>
        All<Transform>().Select(t => t.gameObject).Where(which).OrderBy(g => Vector3.Distance(g.transform.position, ThePlayer.transform.position)).FirstOrDefault();

    // drags the first inventory item of that name onto the slot (the inventory is open)
    public static void DragItem(string item, string slot)
    {
        // Only items lying in an InventorySlot count, and First throws if there are none.
        InventoryItem dragged = All<InventoryItem>().First(i => i.item.name == item && i.transform.parent.GetComponent<InventorySlot>());
        Assert.True(Game.Drag(dragged.gameObject, Game.Slot(slot)));
        Game.Frame();
    }

    // gives the gear and drags it from the inventory onto its equip slots, then closes the inventory
    public static void Equip(params (string item, string slot)[] gear)
    {
        OpenInventory();
        foreach ((string item, string slot) in gear)
        {
            Give(item, 1);
            // Lets the given item show in the inventory before it is dragged.
            Game.Frame();
            DragItem(item, slot);
        }
        Game.Perform("Inventory");
    }

    public static void OpenInventory()
    {
        // Inventory toggles, so it is pressed only while the panel is closed. The two frames let
        // the panel lay out.
        if (!Inventory.inventoryVisible) Game.Perform("Inventory");
        Game.Frame();
        Game.Frame();
    }
}

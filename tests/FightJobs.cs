/*
 * Plays fights, death and respawn, saving and continuing, the HUD and pause menu, the ending, the
 * switch between input devices and combat sounds. Each test starts a fresh game with NewGame,
 * drives it through Play's helpers and the Game driver (Perform, Move, Wait, Click), and asserts
 * on the scene's components. Most checks come after Game.Wait, Game.Frame or a polling Until,
 * because results show only once simulated time has passed. The only state the tests share is the
 * save files at Constants.playerDataPath and Constants.islandDataPath, which SaveAndContinue
 * expects to be written, deleted and written again.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// Jobs 3, 8, 9, 17-20 of shared/jobs.md, played from the start.
public class FightJobs
{
    /// <summary>
    /// One sword blow takes the native from 100 to 80 HP and wears the sword by 5. One arrow takes
    /// it to 60 and uses one of the 10 arrows. Each counterblow costs the player 20 HP. A raised
    /// shield keeps HP as it was and loses durability. The one potion heals back to 100.
    /// </summary>
    [Fact]
    public void Fight_SwordBowShieldHeal()
    {
        NewGame();
        Give("Arrow", 10);
        Give("Potion", 1);
        Equip(("WoodenSword", "melee"), ("Bow", "range"), ("WoodenShield", "shield"));
        NativeManager native = Find<NativeManager>();
        // The target is passed as a lambda so the native's position is read again while walking,
        // since the native may move.
        WalkTo(() => native.transform.position);

        Game.Perform("Attack");
        Game.Wait(1);
        Assert.Equal(80, native.HP);
        Assert.Equal(95, ThePlayer.equippedMeleeWeaponItem.ItemDurability);

        // it gives chase; run off, turn round and shoot it on its way
        Game.Move(new Vector2(0, 1), 1);
        // A small step the other way turns the player back toward the chasing native without
        // covering much ground.
        Game.Move(new Vector2(0, -0.01f), 0.5f);
        Game.Perform("UseRangeWeapon");
        Game.Perform("Attack");
        // Until polls for up to 1 s, because the arrow needs flight time before the HP drops.
        Assert.True(Until(() => native.HP == 60, 1));
        Assert.Equal(9, Count("Arrow"));

        // the native fights back every 5 s; the shield blocks the next blow
        float hp = ThePlayer.HP;
        Assert.True(Until(() => ThePlayer.HP < hp, 10));
        // The first counterblow costs exactly 20 HP.
        Assert.Equal(hp - 20, ThePlayer.HP);
        // About 4 s after the first blow, with the 5 s rhythm, the next blow lands while the
        // shield is up during the 1.5 s wait.
        Game.Wait(4);
        Game.Perform("UseShield");
        Game.Wait(1.5f);
        Assert.Equal(hp - 20, ThePlayer.HP);
        Assert.Equal(90, ThePlayer.equippedShieldItem.ItemDurability);

        // Healing takes effect after a delay, hence the 1.1 s wait before HP is read.
        Game.Perform("Heal");
        Game.Wait(1.1f);
        Assert.Equal(100, ThePlayer.HP);
        Assert.Equal(0, Count("Potion"));

        // a worn sword breaks on its next blow
        Game.Perform("UseMeleeWeapon");
        // Each blow wears the sword by 5, as seen above (95 after one hit), so durability 5
        // reaches 0 on the next blow and the sword breaks.
        ThePlayer.equippedMeleeWeaponItem.ItemDurability = 5;
        Game.Wait(1);
        Game.Perform("Attack");
        Game.Wait(1);
        Assert.True(Noted("WoodenSword broke"));
        Assert.Null(ThePlayer.equippedMeleeWeapon);
    }

    /// <summary>
    /// Dying drops a corpse that holds the inventory, money and equipment, and the camera follows
    /// it. After Constants.respawnTimer a new Player spawns empty at the spawn point. Visiting the
    /// corpse returns everything and destroys it.
    /// </summary>
    [Fact]
    public void Die_CorpseHoldsEverything_RespawnAndRecover()
    {
        NewGame();
        Give("Wood", 7);
        ThePlayer.money = 40;
        Equip(("WoodenSword", "melee"), ("ClothArmor", "armor"));
        NativeManager native = Find<NativeManager>();
        WalkTo(() => native.transform.position);
        Game.Perform("Attack");
        Assert.True(Until(() => ThePlayer.HP < 100, 10));
        // With ClothArmor the blow costs 18 rather than the 20 taken without armor in the fight
        // above.
        Assert.Equal(82, ThePlayer.HP);

        // !ThePlayer uses Unity's overloaded bool, so this waits up to 60 s for the player object
        // to be destroyed. The following frame lets the corpse appear.
        Assert.True(Until(() => !ThePlayer, 60));
        Game.Frame();
        CorpseManager corpse = Find<CorpseManager>();
        Assert.Contains((Item("Wood"), 7), corpse.items);
        Assert.Equal(40, corpse.moneyCount);
        Assert.Equal("WoodenSword", corpse.weaponMelee.name);
        Assert.Equal("ClothArmor", corpse.armor.name);
        Assert.Same(corpse.transform, Find<CameraController>().player);

        Game.Wait(Constants.respawnTimer);
        // ThePlayer is read again because the respawned player is a new object.
        Player player = ThePlayer;
        Assert.Equal(100, player.HP);
        Assert.Equal(Constants.SpawnLocation.x, player.transform.position.x, 1);
        Assert.Equal(Constants.SpawnLocation.z, player.transform.position.z, 1);
        Assert.Equal(0, Count("Wood"));
        Assert.Equal(0, player.money);
        Assert.Same(player.transform, Find<CameraController>().player);

        player.money = 15; // earned since the respawn
        Visit(corpse.transform.position);
        Assert.Equal(7, Count("Wood"));
        // The 15 earned since the respawn plus the corpse's 40 gives 55.
        Assert.Equal(55, player.money);
        Assert.Equal("WoodenSword", player.equippedMeleeWeapon.name);
        Assert.Equal("ClothArmor", player.equippedArmor.name);
        // Unity's overloaded bool is false once the emptied corpse is destroyed.
        Assert.False(corpse);
    }

    /// <summary>
    /// Checks that no save exists right after NewGame and both files exist 10 s later. It then
    /// changes the herb, the Stonecutter, the inventory, equipment, money and HP, leaves to the
    /// main menu, presses Play, and expects everything back. Finally, quitting from the pause menu
    /// writes the player file again.
    /// </summary>
    [Fact]
    public void SaveAndContinue()
    {
        NewGame();
        Assert.False(File.Exists(Constants.playerDataPath));
        Game.Wait(10);
        Assert.True(File.Exists(Constants.playerDataPath) && File.Exists(Constants.islandDataPath));

        GameObject bush = Nearest(g => g.name == "HerbResourceSpawnPoint(Clone)");
        WalkTo(bush.transform.position);
        Game.Perform("Interact");
        // 10 Stone and 5 Iron are what the Stonecutter site needs, per the note checked in
        // HudAndPause.
        Give("Stone", 10);
        Give("Iron", 5);
        WalkTo(All<ConstructionSite>().Single(s => s.buildingType == Constants.BuildingType.Stonecutter).transform.position);
        Game.Perform("Interact");
        Give("Wood", 35);
        Give("IronSpear", 1);
        OpenInventory();
        All<InventoryItem>().Single(i => i.item.name == "IronSpear").ItemDurability = 40;
        Equip(("IronSword", "melee"));
        ThePlayer.money = 25;
        ThePlayer.HP = 70;
        Vector3 position = ThePlayer.transform.position;
        // The spawn-point count is recorded so the continued game can be checked to restore the
        // same trees and bushes rather than generate a different set.
        int spawnPoints = Find<ProceduralGenerator>().Trees.Count + Find<ProceduralGenerator>().Bushes.Count;

        Game.Perform("Pause");
        Game.Frame();
        Assert.True(Game.Click("Main Menu"));
        Game.Frame();
        Assert.Equal(0, EngineHost.activeScene);
        Assert.True(Game.Click("Play"));
        Game.Wait(3);

        Player player = ThePlayer;
        Assert.Equal(position.x, player.transform.position.x, 1);
        Assert.Equal(position.z, player.transform.position.z, 1);
        Assert.Equal(70, player.HP);
        Assert.Equal(25, player.money);
        // One herb gathered gives a gathering skill value of 0.5, the same as in Jobs.Gather.
        Assert.Equal(0.5f, player.gatheringSkillValue);
        OpenInventory();
        // The 35 Wood given sits as stacks of 30 and 5. Sorting descending makes the check
        // independent of slot order.
        Assert.Equal(new[] { 30, 5 }, All<InventoryItem>().Where(i => i.item.name == "Wood").Select(i => i.count).OrderDescending());
        Assert.Equal(1, Count("Herb"));
        Assert.Equal(40, All<InventoryItem>().Single(i => i.item.name == "IronSpear").ItemDurability);
        Assert.Equal("IronSword", player.equippedMeleeWeapon.name);
        Assert.NotNull(Game.Slot("melee").GetComponentInChildren<InventoryItem>());
        ProceduralGenerator generator = Find<ProceduralGenerator>();
        Assert.Equal(spawnPoints, generator.Trees.Count + generator.Bushes.Count);
        // At least one bush still counts below Constants.WoodWaitTime, so the gathered bush's
        // regrowth timer was saved rather than reset.
        Assert.Contains(generator.Bushes, b => b.GetComponent<BaseResourceSpawnPointManager>().elapsedTime < Constants.WoodWaitTime);
        Assert.Contains(All<Building>(), b => b.buildingType == Constants.BuildingType.Stonecutter);
        Assert.Contains((Constants.BuildingType.Stonecutter, true), generator.Structures);

        // The file is deleted first so that its existence afterwards proves Quit saved it.
        File.Delete(Constants.playerDataPath);
        Game.Perform("Pause");
        Game.Frame();
        Assert.True(Game.Click("Quit"));
        Assert.True(File.Exists(Constants.playerDataPath));
    }

    /// <summary>
    /// Pause and HideControlScheme each toggle their panel. The player's HP bar faces the camera.
    /// Construction-site notes stack and expire. A refine marker follows its building and then
    /// clamps to the screen edge before disappearing.
    /// </summary>
    [Fact]
    public void HudAndPause()
    {
        NewGame();
        Transform canvas = GameObject.Find("MainCanvas").transform;
        GameObject pause = canvas.Find("PauseMenu(Clone)").gameObject, scheme = canvas.Find("ControlScheme").gameObject;
        Game.Perform("Pause");
        Assert.True(pause.activeSelf);
        Game.Perform("Pause");
        Assert.False(pause.activeSelf);
        Game.Perform("HideControlScheme");
        Assert.False(scheme.activeSelf);
        Game.Perform("HideControlScheme");
        Assert.True(scheme.activeSelf);

        // the player's world canvas (its HP bar) turns its face to the camera
        Transform bar = ThePlayer.transform.Find("PlayerCanvas");
        // A positive dot product means the bar's forward axis points from the camera toward the
        // bar, the way a world-space canvas must be oriented to be read from the camera.
        Assert.True(Vector3.Dot(bar.forward, bar.position - Find<Camera>().transform.position) > 0);

        // notifications stack, newest first, and vanish after 15 s
        foreach (ConstructionSite site in All<ConstructionSite>().Where(s => s.buildingType <= Constants.BuildingType.Stonecutter))
        {
            Visit(site.transform.position);
        }
        Assert.Equal(2, Notes.Length);
        Assert.Equal("This Construction site needs: 10 Stone, 5 Iron", Notes[0]);
        Assert.Equal("This Construction site needs: 20 Wood, 5 Iron", Notes[1]);
        // The notes were posted at slightly different times. After 14.9 s the older one has
        // expired; by 15.1 s both have.
        Game.Wait(14.9f);
        Assert.Single(Notes);
        Game.Wait(0.2f);
        Assert.Empty(Notes);

        // a refine marker follows its building on screen, then sticks to the screen's edge
        Give("Fiber", 2);
        WalkTo(GameObject.Find("WeavingMachine").transform.position);
        Game.Perform("Interact");
        OpenInventory();
        DragItem("Fiber", "input");
        // The lambda returns a Transform, which Unity's overloaded bool turns into "the icon
        // exists".
        Assert.True(Until(() => canvas.Find("RefineIcon(Clone)"), 3));
        RectTransform icon = (RectTransform)canvas.Find("RefineIcon(Clone)");
        Game.Frame();
        // While the building is in view, the icon sits horizontally within 10 of the canvas
        // centre, with y between 0 and 540.
        Assert.InRange(icon.anchoredPosition.x, -10, 10);
        Assert.InRange(icon.anchoredPosition.y, 0, 540);
        Game.Perform("Interact");
        Game.Move(new Vector2(1, 0), 2);
        // After the player walks right for 2 s the building is off screen, and the icon holds at
        // -928, 32 in from -960.
        Assert.Equal(-960 + 32, icon.anchoredPosition.x, 1);
        Game.Wait(5);
        Assert.False(icon);
    }

    /// <summary>
    /// Boarding the spawned ship loads scene 2. Its Main Menu button returns to scene 0, and its
    /// Quit button sets EngineHost.quitRequested.
    /// </summary>
    [Fact]
    public void Ending_ShipSailsToSceneTwo()
    {
        NewGame();
        Find<EndingManager>().SpawnPlayerShip();
        WalkTo(Find<PlayerShipManager>().transform.position);
        Game.Perform("Interact");
        Game.Wait(0.1f);
        Assert.Equal(2, EngineHost.activeScene);
        Assert.True(Game.Click("Main Menu"));
        Game.Frame();
        Assert.Equal(0, EngineHost.activeScene);
        EngineHost.LoadScene(2);
        Game.Frame();
        Assert.True(Game.Click("Quit"));
        Assert.True(EngineHost.quitRequested);
    }

    /// <summary>
    /// Performing with the extra true flag registers as gamepad input, which hides the system
    /// cursor and shows the VirtualMouse cursor. Dragged and hovered items then follow the virtual
    /// cursor. Performing without the flag switches back to mouse and keyboard.
    /// </summary>
    [Fact]
    public void InputDevice_GamepadShowsVirtualCursor()
    {
        NewGame();
        InputDeviceManager devices = Find<InputDeviceManager>();
        GameObject cursor = GameObject.Find("VirtualMouse").transform.Find("Cursor").gameObject;
        Give("Wood", 3);
        Game.Perform("Inventory", true);
        Game.Wait(0.1f);
        Assert.Equal(Constants.GameDevice.Gamepad, devices.CurrentGameDevice);
        Assert.False(Cursor.visible);
        Assert.True(cursor.activeSelf);

        Game.Perform("Point", false, new Vector2(100, 100));
        InventoryItem wood = Game.ItemIn("1");
        Assert.True(Game.Drag(wood.gameObject, Game.Slot("5")));
        Assert.Equal(cursor.transform.position, wood.transform.position);
        Assert.Equal(Constants.GameDevice.Gamepad, devices.CurrentGameDevice);
        // The dragged item follows the virtual cursor, not the pointer position of (100, 100) sent
        // just before.
        Assert.NotEqual(new Vector3(100, 100, 0), wood.transform.position);
        Game.Hover(wood);
        Game.Frame();
        Assert.Equal(cursor.transform.position, GameObject.Find("HoverImage").transform.position);

        Game.Perform("Inventory");
        Assert.Equal(Constants.GameDevice.MouseKeyboard, devices.CurrentGameDevice);
        Assert.True(Cursor.visible);
        Assert.False(cursor.activeSelf);
    }

    /// <summary>
    /// No AudioManager source plays before combat. A sword hit plays a swordHit and a pain clip,
    /// and a bow shot plays bowFire within one frame.
    /// </summary>
    [Fact]
    public void Sounds_PlayTheirSources()
    {
        NewGame();
        AudioSource[] sources = Find<AudioManager>().GetComponentsInChildren<AudioSource>();
        Give("Arrow", 5);
        Equip(("WoodenSword", "melee"), ("Bow", "range"));
        NativeManager native = Find<NativeManager>();
        WalkTo(() => native.transform.position);
        Assert.DoesNotContain(sources, s => s.isPlaying);
        Game.Perform("Attack");
        Game.Wait(1);
        Assert.Contains(sources, s => s.isPlaying && s.clip.name.StartsWith("swordHit"));
        Assert.Contains(sources, s => s.isPlaying && s.clip.name.StartsWith("pain"));
        Game.Wait(1);
        Game.Perform("UseRangeWeapon");
        Game.Perform("Attack");
        Game.Frame();
        Assert.True(sources.Single(s => s.clip.name == "bowFire").isPlaying);
    }
}

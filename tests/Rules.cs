/*
 * Each test starts a fresh game with NewGame and then drives the player, the input actions or
 * scene objects directly, checking HP, skill levels, inventory counts and notification texts. Mini
 * games are opened by walking to the nearest spawn point of a resource and pressing Interact.
 * Presses are timed by polling anchored UI positions frame by frame with Until, so each assertion
 * waits for a moving piece to reach a spot instead of using fixed delays.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;
using static Play;

// The rules the jobs rest on: damage, skill levels, and each gathering mini game won and missed.
public class Rules
{
    /// <summary>
    /// Armour cuts damage by a quarter: 40 becomes 30, leaving 70; 110 becomes 82.5, and 90 minus
    /// 82.5 leaves 7.5. A row with hpAfter 0 checks death instead of HP.
    /// </summary>
    [Theory]
    [InlineData(null, false, 100, 30, 70)]             // plain hit
    [InlineData("LeatherArmor", false, 100, 40, 70)]   // armour takes 25 %
    [InlineData("LeatherArmor", false, 90, 110, 7.5f)] // armour keeps a killing blow below HP
    [InlineData(null, true, 100, 150, 100)]            // the raised shield blocks it all
    [InlineData(null, false, 100, 100, 0)]             // death
    public void Damage_ArmourShieldDeath(string armour, bool shield, float hpBefore, int damage, float hpAfter)
    {
        NewGame();
        if (armour != null) ThePlayer.equip((UsableItem)Item(armour), null);
        if (shield)
        {
            ThePlayer.equip((UsableItem)Item("WoodenShield"), null);
            Game.Perform("UseShield");
        }
        ThePlayer.HP = hpBefore;
        // The native's object is passed as the source of the damage.
        ThePlayer.takeDamage(damage, Find<NativeManager>().gameObject);
        if (hpAfter > 0) Assert.Equal(hpAfter, ThePlayer.HP, 3);
        else Assert.True(!ThePlayer && Find<CorpseManager>());
    }

    [Fact]
    public void GatheringSkill_ProficientAtOne_MasterfulAtTwo()
    {
        NewGame();
        Player player = ThePlayer;
        // Five upgrades of 0.5 are made, and the level is read after each one. The expected array
        // puts Proficient at a running total of 1 and Masterful at 2.
        Constants.SkillLevel[] levels = Enumerable.Range(0, 5).Select(_ => { player.upgradeGatheringSkill(0.5f); return player.gatheringSkillLevel; }).ToArray();
        Assert.Equal(new[] { Constants.SkillLevel.Inexperienced, Constants.SkillLevel.Proficient, Constants.SkillLevel.Proficient, Constants.SkillLevel.Masterful, Constants.SkillLevel.Masterful }, levels);
        Game.Frame();
        // Only the two level changes leave a note, and the newer one comes first among the
        // notification children.
        Assert.Equal(new[] { "Gathering skill upgraded to Masterful!", "Gathering skill upgraded to Proficient!" }, Notes);
    }

    static Transform OpenMiniGame(string spawnPoint, string game)
    {
        // GameObject.Find returns only active objects, so the mini game must already be showing
        // after this Interact.
        Visit(Nearest(g => g.name == spawnPoint).transform.position);
        return GameObject.Find(game).transform;
    }

    static Vector2 At(Transform t) => ((RectTransform)t).anchoredPosition;

    [Fact]
    public void StoneMiniGame_HammerEachChiselThreeTimes()
    {
        NewGame();
        Transform game = OpenMiniGame("StoneResourceSpawnPoint(Clone)", "StoneMiniGame(Clone)");
        Transform hammer = game.Find("Hammer");
        for (int hit = 0; hit < 9; hit++)
        {
            // Last picks the newest chisel, since a new one is spawned after the earlier one is
            // finished.
            Vector2 chisel = At(game.Cast<Transform>().Last(t => t.name == "Chisel(Clone)"));
            // The offset of (960, 540) turns the chisel's anchored position into a pointer
            // position.
            Game.Perform("Point", false, chisel + new Vector2(960, 540));
            // The hammer must first move off the chisel and then come back within 15, so each
            // press lands on a fresh approach rather than on the last spot.
            Assert.True(Until(() => Vector2.Distance(At(hammer), chisel) > 25, 5));
            Assert.True(Until(() => Vector2.Distance(At(hammer), chisel) < 15, 5));
            Game.Perform("MiniGame");
            Game.Frame();
        }
        Assert.Equal(1, Count("Stone"));
        Assert.False(game);
        Assert.Equal(3, game.Cast<Transform>().Count(t => t.name == "Crack(Clone)"));
    }

    // a glancing blow, the hammer (radius 50) only partly over the chisel (radius 30), cracks it by the share it covers
    [Fact]
    public void StoneMiniGame_GlancingBlowCracksByTheOverlap()
    {
        NewGame();
        Transform game = OpenMiniGame("StoneResourceSpawnPoint(Clone)", "StoneMiniGame(Clone)");
        Transform hammer = game.Find("Hammer");
        Vector2 chisel = At(game.Find("Chisel(Clone)"));
        Game.Perform("Point", false, chisel + new Vector2(960, 540));
        // Between 67 and 78 the circles overlap, since 78 is under 50 plus 30, but the chisel is
        // never fully covered, since 67 is over 50 minus 30.
        Assert.True(Until(() => Vector2.Distance(At(hammer), chisel) is > 67 and < 78, 5));
        // a is the distance from the hammer's centre to the chord shared by the two circles, and
        // lens is their overlap area. For d = 72, a is about 47.1 and lens about 177, which covers
        // about 6.3 % of the chisel.
        float d = Vector2.Distance(At(hammer), chisel), a = (50 * 50 - 30 * 30 + d * d) / (2 * d);
        float lens = 50 * 50 * Mathf.Acos(a / 50) + 30 * 30 * Mathf.Acos((d - a) / 30) - d * Mathf.Sqrt(50 * 50 - a * a);
        Game.Perform("MiniGame");
        Game.Frame();
        // For d = 72 the expected crack height is 44 times 0.063, about 2.8.
        Assert.Equal(132f / 3 * lens / (Mathf.PI * 30 * 30), ((RectTransform)game.Find("Crack(Clone)")).sizeDelta.y, 2);
    }

    [Fact]
    public void MiningMiniGame_MissResets_ThreeOresWin()
    {
        NewGame();
        Transform game = OpenMiniGame("IronOreResourceSpawnPoint(Clone)", "MiningMiniGame(Clone)");
        Transform polygon = game.Find("Polygon");
        RectTransform Ore() => (RectTransform)game.Cast<Transform>().Last(t => t.name == "Ore(Clone)");
        bool Over(RectTransform ore) => Mathf.Abs(At(polygon).x - ore.anchoredPosition.x) < ore.rect.width / 2 - 10;
        RectTransform first = Ore();
        // The press is made while the polygon is more than a whole ore width away, so it is a
        // miss. The next line checks that a miss resets the ore to width 105.
        Assert.True(Until(() => Mathf.Abs(At(polygon).x - first.anchoredPosition.x) > first.rect.width, 2));
        Game.Perform("MiniGame");
        Game.Frame();
        Assert.Equal(105, Ore().rect.width);
        for (int hit = 0; hit < 3; hit++)
        {
            RectTransform ore = Ore();
            // Over asks for the polygon to be 10 inside the ore's edge. Each hit narrows the ore
            // by 15 (90, then 75), and the third hit wins.
            Assert.True(Until(() => Over(ore), 3));
            Game.Perform("MiniGame");
            Game.Frame();
            if (hit < 2) Assert.Equal(90 - hit * 15, Ore().rect.width);
        }
        Assert.Equal(1, Count("Iron ore"));
        Assert.False(game);
    }

    [Fact]
    public void FiberMiniGame_MissResets_ThreeSquaresWin()
    {
        NewGame();
        Transform game = OpenMiniGame("FiberResourceSpawnPoint(Clone)", "FiberMiniGame(Clone)");
        Transform line = game.Find("Line");
        Image[] squares = game.Find("Circle").Cast<Transform>().Select(t => t.GetComponent<Image>()).ToArray();
        Assert.Equal(3, squares.Length);
        // Near finds a square that is still white and lies within the given distance of the line.
        Image Near(float within) => squares.FirstOrDefault(s => s.color == Color.white && Vector2.Distance(At(line), At(s.transform)) < within);

        Assert.True(Until(() => Near(10), 3));
        Game.Perform("MiniGame");
        Assert.Single(squares, s => s.color != Color.white);
        // A press made while the line is more than 60 from every square is a miss, and a miss
        // whitens all squares again.
        Assert.True(Until(() => squares.All(s => Vector2.Distance(At(line), At(s.transform)) > 60), 3));
        Game.Perform("MiniGame");
        Assert.All(squares, s => Assert.Equal(Color.white, s.color));
        for (int hit = 0; hit < 3; hit++)
        {
            Assert.True(Until(() => Near(10), 3));
            Game.Perform("MiniGame");
        }
        Game.Frame();
        Assert.Equal(1, Count("Fiber"));
        Assert.False(game);
    }

    // a native hit by an archer (a scout) stands off and turns to face it; hit by a swordsman it charges
    [Theory]
    [InlineData(Constants.EnemyType.Ranged, 0, 0.5f)]
    [InlineData(Constants.EnemyType.Melee, 3, 5)]
    public void Natives_StandOffFromScouts(Constants.EnemyType type, float minMoved, float maxMoved)
    {
        NewGame();
        NativeManager native = Find<NativeManager>();
        GameObject enemy = Object.Instantiate(Example.Assets.Prefab("Enemy"));
        EnemyManager manager = enemy.GetComponent<EnemyManager>();
        manager.enemyType = type;
        manager.maxHP = 100;
        manager.positionToSpawn = native.transform.position + new Vector3(15, 0, 0);
        // The frame lets the new enemy run once before the native is hit.
        Game.Frame();
        Vector3 before = native.transform.position;
        native.takeDamage(5, enemy);
        Game.Wait(0.5f);
        Assert.InRange(Vector3.Distance(before, native.transform.position), minMoved, maxMoved);
    }

    // an archer closes to bow range, aims and its arrow hurts the player
    [Fact]
    public void EnemyArcher_ArrowHurtsThePlayer()
    {
        NewGame();
        WalkTo(new Vector3(60, 0, 30)); // on flat ground, out of reach of the buildings an enemy would go for
        EnemyManager archer = Object.Instantiate(Example.Assets.Prefab("Enemy")).GetComponent<EnemyManager>();
        archer.enemyType = Constants.EnemyType.Ranged;
        archer.maxHP = 100;
        archer.enemyDamage = 16;
        archer.positionToSpawn = ThePlayer.transform.position + new Vector3(0, 0, 15);
        Assert.True(Until(() => Find<ArrowManager>(), 20));
        // 16 damage takes an unarmoured player from 100 to exactly 84.
        Assert.True(Until(() => ThePlayer.HP == 84, 2));
        Assert.False(Find<ArrowManager>());
    }
}

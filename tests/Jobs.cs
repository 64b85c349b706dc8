/*
 * Plays the main menu, the generated island, movement and dashing, and gathering, each from the
 * start of a game. The tests check the save files on disk, the counts and ground textures of
 * generated objects, and positions and skills after simulated input and waiting.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// One test a job of shared/jobs.md, played from the start as a player plays it.
public class Jobs
{
    [Fact]
    public void MainMenu_NewGame_Play_Quit()
    {
        // Writes placeholder save files so that New Game can be seen to delete both. A player file
        // then lets Play load scene 1 while keeping the file.
        File.WriteAllText(Constants.playerDataPath, "{}");
        File.WriteAllText(Constants.islandDataPath, "{}");
        Game.Start();
        Game.Frame();
        Assert.True(Game.Click("New Game"));
        Game.Frame();
        Assert.Equal(1, EngineHost.activeScene);
        Assert.False(File.Exists(Constants.playerDataPath) || File.Exists(Constants.islandDataPath));

        File.WriteAllText(Constants.playerDataPath, "{}");
        Game.Start();
        Game.Frame();
        Assert.True(Game.Click("Play"));
        Game.Frame();
        Assert.Equal(1, EngineHost.activeScene);
        Assert.True(File.Exists(Constants.playerDataPath));

        Game.Start();
        Game.Frame();
        Assert.True(Game.Click("Quit"));
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void NewIsland_StandsOnItsZones()
    {
        // Each kind of spawn point is generated in the number set in Constants, together with 4
        // tents, one campfire, grass and rocks at the top level. Every spawn point stands on
        // texture 2, or on texture 0, 5 or 4 inside that texture's rectangle.
        NewGame();
        Vector3 center = centerPoint;
        ProceduralGenerator generator = Find<ProceduralGenerator>();
        Assert.Equal(Constants.numberOfTrees, generator.Trees.Count);
        Assert.Equal(Constants.numberOfBoulders, generator.Boulders.Count);
        Assert.Equal(Constants.numberOfIronStones, generator.IronStones.Count);
        Assert.Equal(Constants.numberOfCoalStones, generator.CoalStones.Count);
        Assert.Equal(Constants.numberOfCrops, generator.FiberCrops.Count);
        Assert.Equal(Constants.numberOfBushes, generator.Bushes.Count);
        Assert.Equal(Constants.numberOfAnimals, generator.Animals.Count);
        Assert.Equal(Constants.numberOfNatives, generator.Natives.Count);
        string[] names = All<Transform>().Where(t => t.parent == null).Select(t => t.name).ToArray();
        Assert.Equal(4, names.Count(n => n == "Tent(Clone)"));
        Assert.Equal(1, names.Count(n => n == "Campfire(Clone)"));
        Assert.Contains("Grass(Clone)", names);
        Assert.Contains(names, n => n.StartsWith("Rock"));

        Terrain island = All<Terrain>().Single(t => t.name == "Island");
        // Converts a world position to the alphamap cell under it and returns the first texture
        // layer weighing more than 0.5. First throws if no layer exceeds 0.5.
        int Texture(Vector3 p)
        {
            float[,,] map = island.terrainData.GetAlphamaps((int)((p.x - island.transform.position.x) / island.terrainData.size.x * island.terrainData.alphamapWidth),
                (int)((p.z - island.transform.position.z) / island.terrainData.size.z * island.terrainData.alphamapHeight), 1, 1);
            return Enumerable.Range(0, map.GetLength(2)).First(i => map[0, 0, i] > 0.5f);
        }
        foreach (GameObject point in generator.Trees.Concat(generator.Boulders).Concat(generator.IronStones).Concat(generator.CoalStones)
                     .Concat(generator.FiberCrops).Concat(generator.Bushes))
        {
            Vector3 p = point.transform.position;
            int texture = Texture(p);
            bool inZone = texture == 2
                || texture == 0 && p.x >= Constants.yellowGreenPoint.x && p.x <= Constants.greenDirtPoint.x && p.z >= Constants.yellowGreenPoint.z && p.z <= Constants.greenDirtPoint.z
                || texture == 5 && p.x >= center.x && p.x <= 197.9f && p.z >= Constants.yellowDirtPoint.z && p.z <= Constants.greenDirtPoint.z
                || texture == 4 && p.x >= Constants.yellowGreenPoint.x && p.x <= Constants.yellowDirtPoint.x && p.z >= 18 && p.z <= center.z;
            Assert.True(inZone, point.name + " at " + p + " on texture " + texture);
        }
    }

    [Fact]
    public void MoveAndDash()
    {
        // Moving right for 0.5 s covers 14 to 16 units, turns the player to face about 90 degrees,
        // and places the camera at the offset (0, 18, -14). A dash covers about 5 units. A second
        // dash right away does not move the player, but one 10 s later does. Walking left for 12 s
        // ends 160 to 170 units from the island centre.
        NewGame();
        Transform player = ThePlayer.transform;
        Vector3 start = player.position;
        Game.Move(new Vector2(1, 0), 0.5f);
        Assert.InRange(player.position.x - start.x, 14, 16);
        Assert.InRange(player.rotation.eulerAngles.y, 80, 100);
        Assert.Equal(player.position + new Vector3(0, 18, -14), Find<Camera>().transform.position);

        Vector3 before = player.position;
        Game.Perform("Dash");
        Game.Wait(0.5f);
        Assert.InRange(player.position.x - before.x, 4.5f, 5.5f);
        before = player.position;
        Game.Perform("Dash");
        Game.Wait(0.5f);
        Assert.Equal(before.x, player.position.x, 2);
        Game.Wait(10);
        Game.Perform("Dash");
        Game.Wait(0.5f);
        Assert.InRange(player.position.x - before.x, 4.5f, 5.5f);

        Game.Move(new Vector2(-1, 0), 12);
        Assert.InRange(Vector3.Distance(Constants.IslandCenterCoord, player.position), 160, 170);
    }

    [Fact]
    public void Gather_BushAtOnce_TreeByWoodMiniGame()
    {
        // A bush yields 1 Herb at once and raises the gathering skill to 0.5. Its bar shows after
        // 5 s, while another Interact gathers nothing, and hides again after 5.1 s more.
        NewGame();
        GameObject bush = Nearest(g => g.name == "HerbResourceSpawnPoint(Clone)");
        Visit(bush.transform.position);
        Assert.Equal(1, Count("Herb"));
        Assert.True(Noted("Gathered 1 Herb"));
        Assert.Equal(0.5f, ThePlayer.gatheringSkillValue);
        SpawnPointUiManager bar = bush.GetComponentInChildren<SpawnPointUiManager>();
        Game.Wait(5);
        Assert.True(bar.gameObject.activeSelf);
        Game.Perform("Interact");
        Game.Frame();
        Assert.Equal(1, Count("Herb"));
        Game.Wait(5.1f);
        Assert.False(bar.gameObject.activeSelf);

        GameObject tree = Nearest(g => g.name == "WoodResourceSpawnPoint(Clone)");
        Visit(tree.transform.position);
        RectTransform polygon = (RectTransform)GameObject.Find("WoodMiniGame(Clone)").transform.Find("Polygon");
        Assert.True(ThePlayer.playsMinigame);
        // A press followed by another 0.3 s later, made without waiting for the polygon to line
        // up, removes the cut.
        Game.Perform("MiniGame");
        RectTransform cut = (RectTransform)GameObject.Find("Cut(Clone)").transform;
        Game.Wait(0.3f);
        Game.Perform("MiniGame");
        Game.Frame();
        Assert.False(cut);
        for (int hit = 0; hit < 4; hit++)
        {
            // From the second hit on, each press waits until the polygon is within 10 vertically
            // of the cut.
            if (hit > 0) Assert.True(Until(() => Mathf.Abs(polygon.anchoredPosition.y - cut.anchoredPosition.y) < 10, 2));
            Game.Perform("MiniGame");
            // The first hit starts a new cut, which later hits line up against.
            if (hit == 0) cut = (RectTransform)GameObject.Find("Cut(Clone)").transform;
            Game.Frame();
        }
        Assert.Equal(1, Count("Wood"));
        Assert.False(GameObject.Find("WoodMiniGame(Clone)"));
        Assert.False(ThePlayer.playsMinigame);
        // After the Herb and this Wood, the gathering skill reaches Proficient.
        Assert.Equal(Constants.SkillLevel.Proficient, ThePlayer.gatheringSkillLevel);
        Assert.True(Noted("Gathering skill upgraded to Proficient!"));
    }
}

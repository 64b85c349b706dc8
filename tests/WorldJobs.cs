using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Jobs 13-16 of shared/jobs.md (trade, enemy raids, natives, animals), played from the start, then the trading rules.
public class WorldJobs
{
    // waits for the merchant ship, walks to the merchant who stepped ashore and opens his trading menu with Interact
    static void MeetMerchant()
    {
        // Waits 400 s for the ship, then up to 30 more for the merchant to step ashore.
        Game.Wait(400);
        Assert.True(Until(() => Find<MerchantManager>(), 30));
        Visit(Find<MerchantManager>().transform.position);
    }

    // walks after the target with the Move action for a while (or until at its side), stopping at its side
    static void Chase(Component target, float seconds, bool untilNear = false)
    {
        Until(() =>
        {
            // A destroyed target compares false, so the chase ends when it dies.
            if (!target) return true;
            Vector3 d = target.transform.position - ThePlayer.transform.position;
            Vector2 step = new Vector2(d.x, d.z);
            // Full stick until within 1 unit, then none. Unlike WalkTo there is no easing, so it
            // stops within about 1 unit.
            Game.Perform("Move", false, step.magnitude > 1 ? step.normalized : Vector2.zero);
            // Without untilNear it follows for the whole time, staying at the target's side.
            return untilNear && step.magnitude <= 1;
        }, seconds);
        Game.Perform("Move", false, Vector2.zero);
    }

    // meets the crew and walks ahead of it through the points, out of its reach (12-18 units), till it closes in at the last
    static void Lure(params Vector3[] route)
    {
        int next = 0;
        Assert.True(Until(() =>
        {
            EnemyManager[] crew = All<EnemyManager>();
            float near = crew.Min(e => Vector3.Distance(e.transform.position, ThePlayer.transform.position));
            // While the crew is farther than 18, the player walks towards the first member to be
            // seen; otherwise it heads for the current route point.
            Vector3 d = (near > 18 ? crew[0].transform.position : route[next]) - ThePlayer.transform.position;
            // Advances only while a later point is left, so the last point is held.
            if (near <= 18 && new Vector2(d.x, d.z).magnitude < 1 && next < route.Length - 1) next++;
            bool there = near <= 18 && new Vector2(d.x, d.z).magnitude < 1;
            // In the 12-18 band, or at the point, the player stands still, letting the crew close
            // without catching up.
            Game.Perform("Move", false, there || near is >= 12 and <= 18 ? Vector2.zero : new Vector2(d.x, d.z).normalized);
            // Done at the last point with a crew member within 6; after 120 s it fails. An empty
            // crew makes Min throw.
            return there && near < 6;
        }, 120));
    }

    // walks up to the target and swings the melee weapon, following it till the blade lands
    static void Swing(Component target)
    {
        // Gets within 1 unit, attacks, then keeps at its side for 0.75 s so a moving target stays
        // in reach.
        Chase(target, 10, true);
        Game.Perform("Attack");
        Chase(target, 0.75f);
    }

    // swings at the target until it falls, drinking a potion (if any) when hurt and raising the shield (if any)
    static void Kill(Component target, Func<bool> alive)
    {
        // At most 30 swings. It heals below 60 HP only while a potion is held.
        for (int swing = 0; swing < 30 && alive(); swing++)
        {
            if (ThePlayer.HP < 60 && Count("Potion") > 0) Game.Perform("Heal");
            Game.Perform("UseShield");
            Swing(target);
            Chase(target, 1);
        }
        Assert.False(alive());
    }

    // the hide mini game: finds a run of pieces from start (bottom left) to goal (top right), going up or right,
    // whose shapes fit, and clicks each piece until it turns its openings towards the run
    static void SkinHide(HideMiniGame game)
    {
        SquareHide[] pieces = game.GetComponentsInChildren<SquareHide>();
        // Pieces come in row-major order of the grid's fixed column count, with row 0 at the top.
        int cols = game.GetComponent<GridLayoutGroup>().constraintCount, rows = pieces.Length / cols;
        SquareHide At((int r, int c) p) => pieces[p.r * cols + p.c];
        var path = new List<(int r, int c)>();
        // Depth-first with backtracking. The piece at 'at' must be Straight if it continues in
        // line from 'from' to 'next', else Turn; path holds the pieces between start and goal.
        bool Route((int r, int c) from, (int r, int c) at)
        {
            if (At(at).hideMiniGamePieceType == Constants.HideMiniGamePieceType.Goal) return true;
            foreach ((int r, int c) next in new[] { (at.r - 1, at.c), (at.r, at.c + 1) })
            {
                // Only up and right are tried, so the run never doubles back.
                if (next.r < 0 || next.c >= cols) continue;
                bool straight = from.r == next.r || from.c == next.c;
                if (At(at).hideMiniGamePieceType != (straight ? Constants.HideMiniGamePieceType.Straight : Constants.HideMiniGamePieceType.Turn)) continue;
                path.Add(at);
                if (Route(at, next)) return true;
                path.RemoveAt(path.Count - 1);
            }
            return false;
        }
        (int r, int c) start = (rows - 1, 0);
        // The start piece is not in the path. The search tries going up from it first, then right.
        Assert.True(Route(start, (start.r - 1, 0)) || Route(start, (start.r, 1)));
        List<Button> buttons = All<Button>().Where(b => b.name == "HidePiece(Clone)").ToList();
        for (int i = 0; i < path.Count; i++)
        {
            (int r, int c) from = i == 0 ? start : path[i - 1], at = path[i], to = i + 1 < path.Count ? path[i + 1] : (0, cols - 1);
            // The side of the piece that faces neighbour n.
            bool Opens((int r, int c) n, SquareHide p) => n.r < at.r ? p.top : n.r > at.r ? p.bottom : n.c < at.c ? p.left : p.right;
            SquareHide piece = At(at);
            // At most four clicks, each waited out 0.3 s so the piece settles before it is checked
            // again.
            for (int turn = 0; turn < 4 && !(Opens(from, piece) && Opens(to, piece)); turn++)
            {
                Assert.True(Game.Click("HidePiece", null, buttons.IndexOf(piece.GetComponent<Button>()) + 1));
                Game.Wait(0.3f);
            }
        }
    }

    /// <summary>
    /// Single throws unless exactly one row names the item.
    /// </summary>
    static T Offer<T>(string item) where T : MonoBehaviour =>
        All<T>().Single(o => o.GetComponentsInChildren<TMP_Text>().Any(t => t.name == "Name" && t.text == item));
    static string Price<T>(string item) where T : MonoBehaviour => Offer<T>(item).transform.Find("Price").GetComponent<TMP_Text>().text;

    [Fact]
    public void Trade_MerchantDocks_BuyAndSell()
    {
        NewGame(3);
        ThePlayer.money = 100;
        Give("Wood", 5);
        MeetMerchant();
        Assert.True(Find<MerchantShipManager>().docked);
        Assert.True(Find<TradingMenuManager>().TradingMenuObject.activeSelf);

        ScriptableObjectsConstants constants = Find<ScriptableObjectsConstants>();
        Assert.Equal(constants.ItemPrices.Count, All<BuyOfferManager>().Length);
        foreach ((Item item, int price) in constants.ItemPrices)
        {
            // The buy price is the base plus a truncated 20 %: Wood is 6 + (int)1.2 = 7.
            Assert.Equal((price + (int)(price * 0.2f)).ToString(), Price<BuyOfferManager>(item.name));
            Assert.InRange(Offer<BuyOfferManager>(item.name).count, 10, 40);
        }

        int stock = Offer<BuyOfferManager>("Wood").count;
        // Typing 2 and pressing plus makes 3, and 3 × 7 = 21. That leaves money at 79 and Wood at
        // 5 + 3 = 8.
        Assert.True(Game.Type("Wood", "2"));
        Assert.True(Game.Click("+", "Wood"));
        Assert.Equal("21", Price<BuyOfferManager>("Wood"));
        Assert.True(Game.Click("Buy", "Wood"));
        Game.Frame();
        Assert.Equal(100 - 21, ThePlayer.money);
        Assert.Equal(8, Count("Wood"));
        Assert.Equal(stock - 3, Offer<BuyOfferManager>("Wood").count);
        Assert.True(Noted("bought 3 of Wood"));

        Assert.True(Game.Click("Sell"));
        Game.Frame();
        Assert.True(Game.Type("Wood", "3"));
        // Typing 3 and pressing minus makes 2, sold at 6 each: money becomes 79 + 12 and Wood 6.
        Assert.True(Game.Click("-", "Wood"));
        Assert.True(Game.Click("Sell", "Wood"));
        Game.Frame();
        Assert.Equal(79 + 12, ThePlayer.money);
        Assert.Equal(6, Count("Wood"));

        // after his stay the merchant is gone and the ship turns round, upright, and sails off
        Transform ship = Find<MerchantShipManager>().transform;
        Game.Wait(300);
        Assert.Null(Find<MerchantManager>());
        // Upright within about 8 degrees, since cos 8.1° ≈ 0.99.
        Assert.True((ship.rotation * Vector3.up).y > 0.99f);
        float away = Vector3.Distance(ship.position, Constants.IslandCenterCoord);
        // The ship's distance from the centre must grow within a second.
        Game.Wait(1);
        Assert.True(Vector3.Distance(ship.position, Constants.IslandCenterCoord) > away);
    }

    [Fact]
    public void EnemyRaid_LandsCrew_WrecksBuildings_DropsLoot()
    {
        NewGame(3);
        Give("Wood", 20);
        Give("Iron", 5);
        Give("Potion", 5);
        GameObject site = GameObject.Find("Sawmill construction site");
        // Interacting at the site with the given Wood and Iron builds the sawmill and hides the
        // site.
        Visit(site.transform.position);
        Assert.False(site.activeSelf);
        Equip(("IronSword", "melee"), ("IronArmor", "armor"), ("IronShield", "shield"));

        Game.Wait(500);
        ShipManager ship = Find<ShipManager>();
        Assert.True(Until(() => Find<EnemyManager>(), 30));
        Assert.Contains(GameObject.Find("MainCanvas").transform.Cast<Transform>(), t => t.name == "AttackIcon(Clone)");
        EnemyManager[] crew = All<EnemyManager>();
        Assert.Equal(ship.enemyCount, crew.Length);
        Assert.True(crew.Length > 1);
        // 30 % of the crew are archers, rounded by Math.Round, which sends halves to even: a crew
        // of 5 gives 2, and 15 gives 4.
        Assert.Equal((int)Math.Round(crew.Length * 0.3f), crew.Count(e => e.enemyType == Constants.EnemyType.Ranged));
        // Raiders are tougher than the 100 HP, 16-damage archer made by hand.
        Assert.All(crew, e => Assert.True(e.maxHP > 100 && e.enemyDamage > 16));

        // lead the crew past the buildings to the south of the sawmill and slip away: they wreck it, then the next one
        Lure(new Vector3(40, 0, 45), new Vector3(0, 0, 29));
        WalkTo(new Vector3(150, 0, 170));
        // The site comes back once the sawmill is wrecked.
        Assert.True(Until(() => site.activeSelf, 60));
        Assert.True(Until(() => All<Building>().Length < 3, 60));

        // they attack the player in range; a killed one drops money (and maybe loot) with notifications
        EnemyManager enemy = crew.First(e => e && e.enemyType == Constants.EnemyType.Melee);
        Chase(enemy, 10, true);
        Assert.True(Until(() => ThePlayer.HP < 100, 6));
        Kill(enemy, () => enemy);
        // Takes the third word of "Enemy dropeed N money". The sum matches the player's money only
        // because a new game starts with none.
        int[] money = Notes.Where(n => n.StartsWith("Enemy dropeed") && n.EndsWith(" money")).Select(n => int.Parse(n.Split(' ')[2])).ToArray();
        Assert.NotEmpty(money);
        Assert.Equal(money.Sum(), ThePlayer.money);
    }

    [Fact]
    public void Natives_Wander_FightBack_WalkHome_Heal()
    {
        NewGame(3);
        Equip(("WoodenSword", "melee"));
        NativeManager native = Find<NativeManager>();
        // The home zone is an x-z box built from the zone corners, with height ignored.
        bool Home() => native.transform.position.x >= native.ZonebotLeft.x && native.transform.position.x <= native.ZonebotRight.x
            && native.transform.position.z >= native.ZonebotLeft.z && native.transform.position.z <= native.ZoneTopLeft.z;
        Vector3 start = native.transform.position;
        Game.Wait(10);
        Assert.True(Vector3.Distance(start, native.transform.position) > 1);
        Assert.True(Home());

        Chase(native, 10, true);
        Game.Perform("Attack");
        Game.Wait(1);
        // One wooden sword hit leaves the native at 80.
        Assert.Equal(80, native.HP);
        Assert.True(Until(() => ThePlayer.HP < 100, 10));

        // run off across the island: it gives chase, gives up and walks back to its zone, where it heals
        Vector3 away = Constants.IslandCenterCoord - native.transform.position;
        // Eight seconds of full stick towards the island centre.
        Game.Move(new Vector2(away.x, away.z).normalized, 8);
        Assert.True(Until(() => !Home(), 30));
        Assert.True(Until(Home, 60));
        Assert.True(Until(() => native.HP == native.maxHP, 20));
    }

    [Fact]
    public void Animals_Wander_TurnAtTheEdge_Flee_SkinnedAndReplaced()
    {
        NewGame(4);
        Equip(("WoodenSword", "melee"));
        // the coast trigger the animals must not leave: a box of the capsule's radius round the island centre
        Transform coast = Find<EnemyAndMerchantSpawnManager>().transform;
        // Taking the larger of |dx| and |dz| from the coast centre makes a square box, with 2
        // units of margin past the capsule radius.
        float edge = coast.GetComponent<CapsuleCollider>().radius + 2;
        float Out(AnimalManager a) => Mathf.Max(Mathf.Abs(a.transform.position.x - coast.position.x), Mathf.Abs(a.transform.position.z - coast.position.z));
        // Only animals inside the box are watched.
        AnimalManager[] animals = All<AnimalManager>().Where(a => Out(a) < edge).ToArray();
        Vector3[] start = animals.Select(a => a.transform.position).ToArray();
        float farthest = 0;
        // 450 one-second samples of the farthest any watched animal got.
        for (int second = 0; second < 450; second++)
        {
            Game.Wait(1);
            farthest = Mathf.Max(farthest, animals.Max(Out));
        }
        Assert.All(animals.Zip(start), a => Assert.True(Vector3.Distance(a.First.transform.position, a.Second) > 1));
        // The animals reach the edge, within 1 unit, but never pass it.
        Assert.InRange(farthest, edge - 1, edge + 1);

        // hit, it flees; killed, its hide spot shows and the hide mini game skins it; a new animal comes later
        AnimalManager animal = animals.OrderBy(a => Vector3.Distance(a.transform.position, ThePlayer.transform.position)).First();
        // Swings until the first blow lands, at most five times; that blow leaves 30.
        for (int swing = 0; swing < 5 && animal.HP == animal.maxHP; swing++) Swing(animal);
        Assert.Equal(30, animal.HP);
        Game.Wait(1.5f);
        // It has fled more than 8 units in 1.5 s.
        Assert.True(Vector3.Distance(animal.transform.position, ThePlayer.transform.position) > 8);
        Kill(animal, () => animal.HP > 0);
        GameObject spot = animal.transform.Find("HideSpot").gameObject;
        Assert.True(spot.activeSelf && spot.GetComponent<BaseResourceSpawnPointManager>());
        Game.Frame();
        Game.Perform("Interact");
        Game.Frame();
        SkinHide(Find<HideMiniGame>());
        Assert.True(Until(() => !animal, 3));
        Assert.Equal(1, Count("Hide"));
        Assert.True(Noted("Gathered 1 Hide"));
        Assert.Null(Find<HideMiniGame>());
        int count = All<AnimalManager>().Length;
        // No new animal appears a second before hideWaitTime, and one appears within 2 s after.
        Game.Wait(Constants.hideWaitTime - 1);
        Assert.Equal(count, All<AnimalManager>().Length);
        Assert.True(Until(() => All<AnimalManager>().Length == count + 1, 2));
    }

    // ---- trading rules ----

    [Theory]
    [InlineData(21, "3", "21", 3)]
    [InlineData(20, "3", "21", 0)]
    [InlineData(1000, "41", "287", 0)]
    [InlineData(100, "0", "Incorrect amount", 0)]
    public void Buying_OnlyWhatIsAffordableAndInStock(int money, string amount, string shows, int bought)
    {
        NewGame(5);
        ThePlayer.money = money;
        MeetMerchant();
        BuyOfferManager wood = Offer<BuyOfferManager>("Wood");
        int stock = wood.count;
        Assert.True(Game.Type("Wood", amount));
        Game.Frame();
        Assert.Equal(shows, Price<BuyOfferManager>("Wood"));
        Assert.Equal(bought > 0, Game.FindButton("Buy", "Wood").enabled);
        Game.Click("Buy", "Wood");
        Game.Frame();
        Assert.Equal(money - 7 * bought, ThePlayer.money);
        Assert.Equal(bought, Count("Wood"));
        Assert.Equal(stock - bought, wood.count);
    }

    [Theory]
    [InlineData("5", "30", 5)]
    [InlineData("6", "36", 0)]
    [InlineData("-1", "Incorrect amount", 0)]
    public void Selling_OnlyWhatIsHeld(string amount, string shows, int sold)
    {
        NewGame(5);
        Give("Wood", 5);
        MeetMerchant();
        Assert.True(Game.Click("Sell"));
        Game.Frame();
        Assert.True(Game.Type("Wood", amount));
        Game.Frame();
        Assert.Equal(shows, Price<SellingOfferManager>("Wood"));
        Assert.Equal(sold > 0, Game.FindButton("Sell", "Wood").enabled);
        Game.Click("Sell", "Wood");
        Game.Frame();
        Assert.Equal(6 * sold, ThePlayer.money);
        Assert.Equal(5 - sold, Count("Wood"));
    }

    [Fact]
    public void Selling_ARowRefilledWithAnotherItem_PaysThatItemsPrice()
    {
        NewGame(5);
        Give("Wood", 2);
        Give("Stone", 3);
        MeetMerchant();
        Assert.True(Game.Click("Sell"));
        Game.Frame();
        Assert.True(Game.Type("Wood", "2"));
        Assert.True(Game.Click("Sell", "Wood"));
        Game.Frame();
        Assert.Equal(12, ThePlayer.money);

        // back to the Sell tab: the sold-out row now offers Stone, starting again at 1 Stone for its price
        Assert.True(Game.Click("Buy"));
        Assert.True(Game.Click("Sell"));
        Game.Frame();
        Assert.Equal("4", Price<SellingOfferManager>("Stone"));
        Assert.True(Game.Click("+", "Stone"));
        Assert.Equal("8", Price<SellingOfferManager>("Stone"));
        Assert.True(Game.Click("Sell", "Stone"));
        Game.Frame();
        Assert.Equal(1, Count("Stone"));
        Assert.Equal(12 + 2 * 4, ThePlayer.money);
    }
}

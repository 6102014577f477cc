/*
 * Drives the game end to end through Program.Start, which takes key=value settings, and
 * Program.Run, which takes button names, key names with a count, bare counts and mouse moves. The
 * tests then check scene objects found by name, tag and child path, and the strings that Run
 * returns. Each test begins with a fresh Program.Start, and most go through StartGame, which pins
 * seed 1 and presses Play. Parallel runs are turned off for the assembly because SceneManager,
 * Cursor and Application hold static state that the tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// The fixed seed goes first in the list, so a caller's own seed, as in the seed=2 test, comes
    /// after it. The controller is looked up only after Play has loaded the game.
    /// </summary>
    private static GameController StartGame(params string[] settings)
    {
        Program.Start(settings.Prepend("seed=1").ToArray());
        Program.Run("Play");
        return Game();
    }

    /// <summary>
    /// Looks the controller up again on every call instead of caching it, so after Retry it returns
    /// the new scene's controller, which J10 relies on in its NotSame check.
    /// </summary>
    private static GameController Game()
    {
        return GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    /// <summary>
    /// Index 0 is the door toward the previous room and 1 the door toward the next, as J3's pairing
    /// checks show. A destroyed door compares false through Unity's object-to-bool conversion.
    /// </summary>
    private static GameObject Door(int room, int door)
    {
        return GameObject.Find("Room_" + room).GetComponent<Room>().Doors[door];
    }

    /// <summary>
    /// Reads the material of wall_4 inside the room's mesh, which J2 and J3 compare by reference
    /// against the room's Wall or Window texture.
    /// </summary>
    private static Material Wall4(int room)
    {
        return GameObject.Find("Room_" + room).transform.Find("TheRoom_mesh").Find("wall_4").GetComponent<Renderer>().material;
    }

    /// <summary>
    /// Puts the player distance units on the -z side of the target and resets the rotation, so the
    /// player faces +z straight at it. A target at z 10 with distance 1.5 puts the player at z 8.5.
    /// In the XMarker test, 1.5 lights the station's X and 3 does not.
    /// </summary>
    private static void StandBefore(GameObject target, float distance)
    {
        Game().Player.transform.position = target.transform.position + new Vector3(0, 0, -distance);
        Game().Player.transform.rotation = Quaternion.identity;
    }

    private static void DestroyChargers(GameController game)
    {
        // Iterates a copy because pressing E removes the station from MonsterRechargePoints, as J6
        // shows when the second station becomes index 0, so the loop is unaffected by the list
        // shrinking.
        foreach (var station in game.MonsterRechargePoints.ToList())
        {
            StandBefore(station, 1.5f);
            Program.Run("E");
        }
    }

    /// <summary>
    /// Checks done before each single step, so it may run no steps at all. After frames steps it
    /// simply returns without failing, which leaves the next assertion to catch a timeout.
    /// </summary>
    private static void RunUntil(Func<bool> done, int frames = 2000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Program.Run("1");
        }
    }

    /// <summary>
    /// The cursor is locked first so the assertion shows that Start unlocks it. Quit only sets
    /// QuitRequested and leaves the menu usable, so Play still loads Game.
    /// </summary>
    [Fact]
    public void J1_TitleScreenShowsPanelsPlaysAndQuits()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Assert.Equal("MainMenu panel=none", Program.Start());
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal("MainMenu panel=controls", Program.Run("Controls"));
        Program.Run("Quit");
        Assert.True(Application.QuitRequested);
        Program.Run("Play");
        Assert.Equal("Game", SceneManager.ActiveScene);
    }

    /// <summary>
    /// Each panel button opens its own panel, replaces the other one, and closes its own panel when
    /// pressed again. The second Start resets the panel to none before the reverse order is
    /// checked.
    /// </summary>
    [Fact]
    public void PanelButtonsToggleTheirOwnPanelAndHideTheOther()
    {
        Program.Start();
        Program.Run("Controls");
        Assert.Equal("MainMenu panel=credits", Program.Run("Credits"));
        Assert.Equal("MainMenu panel=controls", Program.Run("Controls"));
        Assert.Equal("MainMenu panel=none", Program.Run("Controls"));
        Program.Start();
        Program.Run("Credits");
        Program.Run("Controls");
        Assert.Equal("MainMenu panel=credits", Program.Run("Credits"));
    }

    /// <summary>
    /// With default settings there are five rooms placed at the matching RoomsLocations, three life
    /// icons, two charger icons and two stations. Each station's parent is a Spawn_ slot whose
    /// grandparent is the room, and none of them sits in Room_0.
    /// </summary>
    [Fact]
    public void J2_GameSetupBuildsDressedRoomsIconsAndStations()
    {
        var game = StartGame();
        Assert.Equal(5, game.Rooms.Count);
        for (int i = 0; i < 5; i++)
        {
            var room = game.Rooms[i].GetComponent<Room>();
            Assert.Equal("Room_" + i, room.name);
            Assert.Equal(game.RoomsLocations[i].transform.position.x, room.transform.position.x);
            Assert.NotNull(room.textures.Floor);
            Assert.Same(room.textures.Door, room.Doors[1].GetComponent<Renderer>().material);
            Assert.Same(room.textures.Floor, room.transform.Find("TheRoom_mesh").Find("Ground").GetComponent<Renderer>().material);
            Assert.Same(room.textures.Wall, Wall4(i));
        }
        Assert.Equal(3, game.Lives.Count(icon => icon.activeInHierarchy));
        Assert.Equal(2, game.Chargers.Count(icon => icon.activeInHierarchy));
        Assert.Equal(2, game.MonsterRechargePoints.Count);
        foreach (var station in game.MonsterRechargePoints)
        {
            Assert.StartsWith("Spawn_", station.transform.parent.name);
            Assert.NotEqual("Room_0", station.transform.parent.parent.parent.name);
        }
    }

    /// <summary>
    /// RoomCount=8 gives Room_0 to Room_8, hence the inclusive loop. Before the 60 counts, door 1
    /// colliders are 20 wide in rooms 0 to 4 and 64 wide beyond; afterwards Room_0's door 1 is a
    /// width 1 trigger. Room i's door 1 and room i+1's door 0 teleport to each other, and the outer
    /// doors of the first and last rooms are gone. Room_0's wall_4 shows the Window texture while
    /// Room_1 keeps Wall.
    /// </summary>
    [Fact]
    public void J3_DoorsReachByRoomOrderPairUpAndUnpairedOnesTurnIntoWindows()
    {
        StartGame("RoomCount=8");
        for (int i = 0; i <= 8; i++)
        {
            Assert.Equal(i <= 4 ? 20 : 64, Door(i, 1).GetComponent<BoxCollider>().size.x);
        }
        Program.Run("60");
        for (int i = 0; i < 8; i++)
        {
            Assert.Same(Door(i + 1, 0), Door(i, 1).GetComponent<Teleport>().TeleportTarget);
            Assert.Same(Door(i, 1), Door(i + 1, 0).GetComponent<Teleport>().TeleportTarget);
        }
        var door = Door(0, 1).GetComponent<BoxCollider>();
        Assert.True(door.isTrigger);
        Assert.Equal(1, door.size.x);
        Assert.False(Door(0, 0));
        Assert.False(Door(8, 1));
        Assert.Same(GameObject.Find("Room_0").GetComponent<Room>().textures.Window, Wall4(0));
        Assert.Same(GameObject.Find("Room_1").GetComponent<Room>().textures.Wall, Wall4(1));
    }

    /// <summary>
    /// D 45 turns the player to face +x, as J5 checks, so W walks into Room_1. The player lands
    /// between x 25.5 and 30 facing +x. No monster appears with MonsterSpawnStartChance=2, whereas
    /// the tests using 0 get one.
    /// </summary>
    [Fact]
    public void J4_WalkingThroughADoorMovesAndTurnsThePlayerIntoTheNextRoom()
    {
        var game = StartGame("MonsterSpawnStartChance=2");
        Program.Run("D 45");
        Program.Run("W 40");
        Assert.Equal("Room_1", game.ActiveRoom.name);
        Assert.Equal("Room_0", game.PreviousRoom.name);
        Assert.InRange(game.Player.transform.position.x, 25.5f, 30);
        Assert.Equal(1, game.Player.transform.forward.x, 3);
        Assert.True(Door(1, 0).GetComponent<Teleport>().CanTeleport);
        Assert.False(game.Monster);
    }

    /// <summary>
    /// With seed 2 and chance 0, a monster appears in Room_1 between x 25.9 and 34.1. Walking back
    /// into Room_0 destroys it and places a new one between x -5 and 5.
    /// </summary>
    [Fact]
    public void MonsterSpawnsOnRoomChangeByChanceAndTheOldOneGoes()
    {
        var game = StartGame("seed=2", "MonsterSpawnStartChance=0");
        Program.Run("D 45");
        Program.Run("W 30");
        var first = game.Monster;
        Assert.InRange(first.transform.position.x, 25.9f, 34.1f);
        Program.Run("W 8");
        Program.Run("S 15");
        Assert.Equal("Room_0", game.ActiveRoom.name);
        Assert.False(first);
        Assert.InRange(game.Monster.transform.position.x, -5, 5);
    }

    /// <summary>
    /// Space right after Play leaves the player below height 2, while Space after 30 counts and
    /// walking lifts it above 1. W 10 moves the player 1.5 along z, D turns rather than strafes,
    /// and the cursor stays locked.
    /// </summary>
    [Fact]
    public void J5_DoomLikeWalksTurnsAndJumpsOnlyFromTheGround()
    {
        var game = StartGame();
        Program.Run("Space 10");
        Assert.True(game.Player.transform.position.y < 2);
        Program.Run("30");
        Program.Run("W 10");
        Assert.Equal(1.5f, game.Player.transform.position.z, 2);
        Program.Run("D 45");
        Assert.Equal(1, game.Player.transform.forward.x, 3);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Program.Run("Space 20");
        Assert.True(game.Player.transform.position.y > 1);
    }

    /// <summary>
    /// With DoomLike=false, D strafes 1.5 along x. The mouse move 5,-100 turns the body by π/18, or
    /// 10 degrees, so forward.x is sin 10°, about 0.174. Its -100 pitch ends at 45 degrees down, so
    /// the camera's forward.y is -sin 45°, about -0.707.
    /// </summary>
    [Fact]
    public void J5_FreeLookStrafesAndTheMouseTurnsAndPitchesWithinTheLimit()
    {
        var game = StartGame("DoomLike=false");
        Program.Run("30");
        Program.Run("D 10");
        Assert.Equal(1.5f, game.Player.transform.position.x, 2);
        Program.Run("mouse:5,-100");
        Assert.Equal(MathF.Sin(MathF.PI / 18), game.Player.transform.forward.x, 3);
        Assert.Equal(-MathF.Sin(MathF.PI / 4), GameObject.Find("Camera").transform.forward.y, 3);
    }

    /// <summary>
    /// Console output is captured so the sound of the first E shows as a [sound] line. The first
    /// station leaves an Explosion in its slot, one station left and spawn chance 0.6, with charger
    /// icon 1 at alpha 0.25 and no monster. The second starts the rampage: a monster at walking
    /// speed 15, charger icon 0 hidden, battery bar 0 and the warning shown, and spawn chance 0.
    /// </summary>
    [Fact]
    public void J6_EDestroysChargersAndTheLastStartsTheRampage()
    {
        var game = StartGame();
        Program.Run("30");
        var output = new StringWriter();
        Console.SetOut(output);
        var first = game.MonsterRechargePoints[0];
        var slot = first.transform.parent;
        StandBefore(first, 1.5f);
        Program.Run("E");
        Assert.Contains("[sound]", output.ToString());
        Assert.False(first);
        Assert.NotNull(slot.Find("Explosion"));
        Assert.Equal(1, game.MonsterRechargePointsLeft);
        Assert.Equal(0.6f, game.MonsterSpawnChance, 3);
        Assert.Equal(0.25f, game.Chargers[1].GetComponent<Image>().color.a);
        Assert.False(game.Monster);

        StandBefore(game.MonsterRechargePoints[0], 1.5f);
        Program.Run("E");
        Assert.Equal(0, game.MonsterRechargePointsLeft);
        Assert.Equal(15, game.Monster.GetComponent<BotController>().WalkingSpeed);
        Assert.False(game.Chargers[0].activeInHierarchy);
        Assert.True(game.BatteryBars[0].activeInHierarchy);
        Assert.True(game.WarningText.activeSelf);
        Assert.Equal(0, game.MonsterSpawnChance);
    }

    /// <summary>
    /// The X child shows only while the player is 1.5 away and facing the station. Turning 180
    /// degrees or standing 3 away hides it again after one count.
    /// </summary>
    [Fact]
    public void XMarkerShowsOnlyWhileAStationIsLookedAtInRange()
    {
        var game = StartGame();
        Program.Run("30");
        var station = game.MonsterRechargePoints[0];
        var marker = station.transform.Find("X").gameObject;
        StandBefore(station, 1.5f);
        Program.Run("1");
        Assert.True(marker.activeSelf);
        game.Player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Program.Run("1");
        Assert.False(marker.activeSelf);
        StandBefore(station, 3);
        Program.Run("1");
        Assert.False(marker.activeSelf);
    }

    /// <summary>
    /// With MonsterStartCharge=20 and MonsterRampageSpeed=0, the warning is gone after 150 counts.
    /// Sixty counts after the charge reaches zero, the monster's audio volume is below 1; Win then
    /// loads, and its Menu button returns to the main menu.
    /// </summary>
    [Fact]
    public void J7_DischargeToZeroWinsTheGame()
    {
        var game = StartGame("MonsterStartCharge=20", "MonsterRampageSpeed=0");
        Program.Run("30");
        DestroyChargers(game);
        var audio = game.Monster.GetComponent<BotController>().Audio;
        Program.Run("150");
        Assert.False(game.WarningText.activeSelf);
        RunUntil(() => game.MonsterCharge == 0);
        Program.Run("60");
        Assert.True(audio.volume < 1);
        RunUntil(() => SceneManager.ActiveScene != "Game");
        Assert.Equal("Win", SceneManager.ActiveScene);
        Assert.Equal("MainMenu panel=none", Program.Run("Menu"));
    }

    /// <summary>
    /// With the monster destroyed, bar 0 goes out as the charge drops from 66 to 65, bar 1 from 33
    /// to 32 and bar 2 from 1 to 0. A further 200 counts still reach Win.
    /// </summary>
    [Fact]
    public void BatteryBarsGoOutBelow66And33AndAtZeroAndWinsWithoutTheMonster()
    {
        var game = StartGame("MonsterRampageSpeed=0");
        Program.Run("30");
        DestroyChargers(game);
        GameObject.Destroy(game.Monster);
        foreach (var (charge, bar) in new[] { (66, 0), (33, 1), (1, 2) })
        {
            RunUntil(() => game.MonsterCharge == charge);
            Assert.True(game.BatteryBars[bar].activeSelf);
            RunUntil(() => game.MonsterCharge == charge - 1);
            Assert.False(game.BatteryBars[bar].activeSelf);
        }
        Assert.Equal("Win", Program.Run("200"));
    }

    /// <summary>
    /// The monster moves toward -x within five counts. Its hit leaves two lives, dims icon 2 to
    /// alpha 0.25 and sends the player back to Room_0 at x 0. One count later the monster is gone
    /// while the scene stays Game.
    /// </summary>
    [Fact]
    public void J8_TheMonsterChasesAndAHitCostsALife()
    {
        var game = StartGame("MonsterSpawnStartChance=0");
        Program.Run("D 45");
        Program.Run("W 30");
        var monster = game.Monster;
        float x = monster.transform.position.x;
        Program.Run("5");
        Assert.True(monster.transform.position.x < x);
        RunUntil(() => game.ProtagLives < 3);
        Assert.Equal(2, game.ProtagLives);
        Assert.Equal(0.25f, game.Lives[2].GetComponent<Image>().color.a);
        Assert.Equal("Room_0", game.ActiveRoom.name);
        Assert.Equal(0, game.Player.transform.position.x);
        Program.Run("1");
        Assert.False(game.Monster);
        Assert.Equal("Game", SceneManager.ActiveScene);
    }

    /// <summary>
    /// After both stations are destroyed, a hit leaves a monster in Room_0 between x -4 and 4,
    /// moving at rampage speed 15.
    /// </summary>
    [Fact]
    public void AHitAfterTheChargersAreGoneBringsAMonsterIntoRoom0()
    {
        var game = StartGame();
        Program.Run("30");
        DestroyChargers(game);
        RunUntil(() => game.ProtagLives < 3);
        Assert.Equal("Room_0", game.ActiveRoom.name);
        Assert.InRange(game.Monster.transform.position.x, -4, 4);
        Assert.Equal(15, game.Monster.GetComponent<BotController>().WalkingSpeed);
    }

    /// <summary>
    /// The tutorial shows at start and any key, here A, hides it; Escape loads MainMenu.
    /// </summary>
    [Fact]
    public void J9_AnyKeyHidesTheTutorialAndEscapeLeavesTheGame()
    {
        var game = StartGame();
        Assert.True(game.Tutorial.activeSelf);
        Program.Run("A");
        Assert.False(game.Tutorial.activeSelf);
        Program.Run("Escape");
        Assert.Equal("MainMenu", SceneManager.ActiveScene);
    }

    /// <summary>
    /// With one life, the first hit loads Lose with the cursor unlocked. Retry builds a new
    /// controller that keeps the one-life setting and starts with no active room.
    /// </summary>
    [Fact]
    public void J10_TheLastLifeLostLoadsLoseWhichRetriesAndQuits()
    {
        var game = StartGame("MonsterSpawnStartChance=0", "ProtagStartLives=1");
        Program.Run("D 45");
        Program.Run("W 30");
        RunUntil(() => SceneManager.ActiveScene != "Game");
        Assert.Equal("Lose", SceneManager.ActiveScene);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Program.Run("Quit");
        Assert.True(Application.QuitRequested);
        Program.Run("Retry");
        Assert.NotSame(game, Game());
        Assert.Equal(1, Game().ProtagLives);
        Assert.Null(Game().ActiveRoom);
    }

    /// <summary>
    /// Instantiates 50 extra rooms from the prefab. The two stations spawned in one room never
    /// share a slot, and across all rooms the first station's slot names come to exactly two.
    /// </summary>
    [Fact]
    public void StationsUseEverySlotOfARoomAndNeverShareOne()
    {
        var game = StartGame();
        var slots = new HashSet<string>();
        for (int i = 0; i < 50; i++)
        {
            var room = UnityEngine.Object.Instantiate(game.RoomPrefab).GetComponent<Room>();
            var first = room.SpawnMonsterRechargeBase();
            slots.Add(first.transform.parent.name);
            Assert.NotSame(first.transform.parent, room.SpawnMonsterRechargeBase().transform.parent);
        }
        Assert.Equal(2, slots.Count);
    }
}

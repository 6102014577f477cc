/*
 * A console driver for scenes assembled in code: Main prints what Start returns, passes each typed
 * line to Run and prints the status it returns, until input ends or a quit is requested. Start
 * keeps the arguments in Settings, seeds the random generator, registers a builder under each
 * scene name and loads MainMenu. BuildGame later reads Settings through Apply, so Start has to run
 * before the Game scene is built. Run turns a line into held keys, mouse axes, a frame count and
 * messages to the UI object, runs the frames, then releases the input. Status reports the menu
 * panels, a bare scene name, or a line of Game state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The engine's part: the four scenes built in code, as their scene files would hold them, and
// frames run from typed input, one status line after each input line.
public static class Program
{
    private static string[] Settings;

    public static void Main(string[] args)
    {
        Console.WriteLine(Start(args));
        string line;
        // QuitRequested is tested before ReadLine, so no further line is read once a frame has
        // called Application.Quit; ReadLine gives null when input ends.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    // seed=N, or NAME=VALUE for a field of the Game scene's GameController or PlayerController.
    public static string Start(params string[] args)
    {
        Settings = args;
        Application.QuitRequested = false;
        Input.Release();
        foreach (var arg in args)
        {
            // int.Parse throws on a seed that is not a whole number; the same argument also
            // reaches Apply, which sets a field named seed only where one exists.
            if (arg.StartsWith("seed="))
            {
                UnityEngine.Random.InitState(int.Parse(arg.Substring(5)));
            }
        }
        SceneManager.Register("MainMenu", BuildMainMenu);
        SceneManager.Register("Game", BuildGame);
        SceneManager.Register("Win", BuildGameOver);
        SceneManager.Register("Lose", BuildGameOver);
        SceneManager.LoadScene("MainMenu");
        // With zero frames the loop in Engine.Run is skipped, but its tail still calls
        // SceneManager.EndFrame and then the Start methods of new behaviours, so the menu is set
        // up before its first status.
        Engine.Run(0);
        return Status();
    }

    // Key names are held, mouse:DX,DY sets the mouse axes, a number of frames is run (1 if none),
    // and any other word is a button clicked on the UI object.
    public static string Run(string line)
    {
        // A line without a number runs one frame; with several numbers the last wins, so "W 5 20"
        // holds W for 20 frames.
        int frames = 1;
        foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // Numbers are tested first because Enum.TryParse also accepts numeric text: "3" would
            // otherwise become KeyCode.W, the fourth member.
            if (int.TryParse(word, out int count))
            {
                frames = count;
            }
            else if (word.StartsWith("mouse:"))
            {
                // For "mouse:5,-2.5" MouseX is 5 and MouseY is -2.5 for every frame of this line;
                // text without a comma makes axes[1] throw.
                string[] axes = word.Substring(6).Split(',');
                Input.MouseX = float.Parse(axes[0], CultureInfo.InvariantCulture);
                Input.MouseY = float.Parse(axes[1], CultureInfo.InvariantCulture);
            }
            else if (Enum.TryParse(word, out KeyCode key))
            {
                Input.Held.Add(key);
            }
            else
            {
                // Each scene builder makes a GameObject named UI; the word is called as a method
                // on its behaviours, and SendMessage logs a word that none of them has.
                GameObject.Find("UI").SendMessage(word);
            }
        }
        // Keys stay held through all the frames; Release also empties the previous-frame set, so a
        // key named on the next line counts as newly pressed for GetKeyDown in its first frame.
        Engine.Run(frames);
        Input.Release();
        return Status();
    }

    public static string Status()
    {
        string scene = SceneManager.ActiveScene;
        if (scene == "MainMenu")
        {
            // GameObject.Find matches only objects active in the hierarchy, so a hidden panel
            // reads as absent; if both are shown, controls is reported.
            string panel = GameObject.Find("ControlsPanel") ? "controls" : GameObject.Find("CreditsPanel") ? "credits" : "none";
            return $"{scene} panel={panel}";
        }
        if (scene != "Game")
        {
            return scene;
        }
        var game = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        var player = game.Player.transform;
        // Degrees with 0 along +z and 90 along +x: Atan2 gives -180 to 180, and adding 360 before
        // % 360 maps it into 0 to 360, so forward (-1, 0, 0) gives -90 and then 270.
        float heading = (MathF.Atan2(player.forward.x, player.forward.z) * 180 / MathF.PI + 360) % 360;
        string room = game.ActiveRoom ? game.ActiveRoom.name : "none";
        string monster = game.Monster ? game.Monster.transform.position.ToString() : "none";
        return FormattableString.Invariant($"Game t={Time.time:F2} pos={player.position} heading={heading:F0} rooms={game.Rooms.Count} room={room} lives={game.ProtagLives} chargers={game.MonsterRechargePointsLeft} charge={game.MonsterCharge} monster={monster} tutorial={game.Tutorial.activeSelf} warning={game.WarningText.activeSelf} X={(bool)GameObject.Find("X")}");
    }

    private static void BuildMainMenu()
    {
        var ui = new GameObject("UI");
        var title = ui.AddComponent<TitleScreenManager>();
        title.ControlsPanel = Child(ui, "ControlsPanel");
        title.CreditsPanel = Child(ui, "CreditsPanel");
    }

    private static void BuildGameOver()
    {
        new GameObject("UI").AddComponent<GameOverManager>();
    }

    private static void BuildGame()
    {
        // Prefabs stay under an inactive holder, so that they take no part in the scene.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // A 1 by 1 trigger box reaching from the base up 0.5, so it raises trigger messages rather
        // than collisions and Physics.Fall never sets a body down on it.
        var roomba = Child(prefabs, "Roomba");
        roomba.AddComponent<BotController>().Audio = roomba.AddComponent<AudioSource>();
        var reach = roomba.AddComponent<BoxCollider>();
        reach.isTrigger = true;
        reach.center = new Vector3(0, .25f, 0);
        reach.size = new Vector3(1, .5f, 1);

        var station = Child(prefabs, "ChargingStation");
        station.tag = "Charger";
        station.AddComponent<BoxCollider>();
        Child(station, "X").SetActive(false);

        var roomPrefab = Child(prefabs, "Room");
        var room = roomPrefab.AddComponent<Room>();
        room.Roomba = roomba;
        room.RoombaChargingStation = station;
        room.DoorCount = 2;
        var mesh = Child(roomPrefab, "TheRoom_mesh");
        var ground = Child(mesh, "Ground", new Vector3(0, -.5f, 0));
        ground.AddComponent<Renderer>();
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        for (int i = 1; i <= 4; i++)
        {
            Child(mesh, "wall_" + i).AddComponent<Renderer>();
        }
        // Door 0 receives; door 1 turns about, so that the reach along its local -x points at the next room.
        var doors = Child(roomPrefab, "Doors");
        for (int i = 0; i < 2; i++)
        {
            var door = Child(doors, "Door_" + i, new Vector3(i == 0 ? -5 : 5, .5f, 0));
            door.transform.localRotation = Quaternion.Euler(0, 180 * i, 0);
            door.tag = "Door";
            door.AddComponent<BoxCollider>();
            door.AddComponent<Renderer>();
            door.AddComponent<Teleport>();
            room.Doors.Add(door);
        }
        var spawns = Child(roomPrefab, "Spawns");
        room.BaseSpawns.Add(Child(spawns, "Spawn_0", new Vector3(0, .5f, 3)));
        room.BaseSpawns.Add(Child(spawns, "Spawn_1", new Vector3(0, .5f, -3)));

        var gameController = new GameObject("GameController") { tag = "GameController" };
        var game = gameController.AddComponent<GameController>();
        game.RoomPrefab = roomPrefab;
        game.ExplosionPrefab = Child(prefabs, "Explosion");
        game.Confetti = Child(prefabs, "Confetti");
        game.HitByRoombaNoise = new AudioClip { name = "HitByRoomba" };
        game.VictorySound = new AudioClip { name = "Victory" };
        // Door 1 reaches 20 up to room order 4 and 64 beyond, so each room starts where the last one's reach ends.
        float x = 0;
        // Worked through, the nine locations lie at x 0, 30, 60, 90, 120, 150, 224, 298 and 372:
        // steps of 30 after indexes 0 to 4, then 74.
        for (int i = 0; i < 9; i++)
        {
            game.RoomsLocations.Add(Child(null, "RoomLocation_" + i, new Vector3(x, 0, 0)));
            x += i <= 4 ? 30 : 74;
        }

        var ui = new GameObject("UI");
        game.Canvas = ui.AddComponent<Canvas>();
        // Icons builds every icon hidden; the battery bars are then switched on, but their Battery
        // panel is hidden, so they stay out of the hierarchy until it is activated.
        game.Lives = Icons(ui, "Lives", 9);
        game.Chargers = Icons(ui, "Chargers", 8);
        game.BatteryBars = Icons(ui, "Battery", 3);
        game.BatteryBars.ForEach(bar => bar.SetActive(true));
        game.BatteryBars[0].transform.parent.gameObject.SetActive(false);
        game.Tutorial = Child(ui, "Tutorial");
        game.WarningText = Child(ui, "WarningText");
        game.WarningText.SetActive(false);
        game.ConfettiSpawn = Child(ui, "ConfettiSpawn");

        var player = new GameObject("Player") { tag = "Player" };
        // Physics.Fall moves every active Rigidbody and reads its BoxCollider, so the player needs
        // both; with the default size 1 its bottom starts at y 1.5.
        player.transform.position = new Vector3(0, 2, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        var controller = player.AddComponent<PlayerController>();
        controller.AudioSource = player.AddComponent<AudioSource>();
        controller.AudioClips = new[] { new AudioClip { name = "Smash" }, new AudioClip { name = "Crunch" } };
        controller.JumpForce = 40;
        Child(player, "Camera", new Vector3(0, .4f, 0));

        // Apply runs last so command-line values replace those set above, for example JumpForce=55
        // over 40; every setting is tried on both objects.
        Apply(game);
        Apply(controller);
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        var child = new GameObject(name);
        // Passing false keeps the local values and a null parent leaves the object at the top
        // level; localPosition is set afterwards, so it is always an offset from the parent.
        child.transform.SetParent(parent?.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    private static List<GameObject> Icons(GameObject ui, string name, int count)
    {
        var panel = Child(ui, name);
        var icons = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            var icon = Child(panel, $"{name}_{i}");
            icon.AddComponent<Image>();
            icon.SetActive(false);
            icons.Add(icon);
        }
        return icons;
    }

    // Sets the inspector fields named on the command line.
    private static void Apply(object target)
    {
        // GetField finds only public instance fields with the exact name; Split with a limit of 2
        // keeps any further '=' in the value, and Convert.ChangeType turns the text into the
        // field's type, such as "55.5" into a float with a dot decimal mark.
        foreach (var setting in Settings)
        {
            string[] pair = setting.Split('=', 2);
            var field = target.GetType().GetField(pair[0]);
            if (field != null)
            {
                field.SetValue(target, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }
}

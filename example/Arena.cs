// The start: does the engine's part for the game's scripts and no more. It builds the scenes in
// code, runs frames and turns typed commands into the menu's button presses and the players' input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Holds the scene's key objects in statics. Start fills the prefabs, BuildMenuScene sets menu and
/// joining, BuildCanvasScene sets game, and Command and State read them back.
/// </summary>
public static class Arena
{
    static GameObject playerPrefab, freezePrefab, vodooPrefab;
    static PlayerInputManager joining;
    /// <summary>
    /// These fields are typed as engine objects. Once the menu's object is destroyed, menu != null
    /// is false through Object's overloaded equality, even though the field still holds the
    /// reference.
    /// </summary>
    public static StartMenuControl menu;
    public static GameManager game;

    public static void Main(string[] args)
    {
        // The optional first argument is the random seed, parsed as an int. Commands are then read
        // until ReadLine returns null at the end of input.
        Start(args.Length > 0 ? int.Parse(args[0]) : 1);
        Console.WriteLine(State());
        for (string line; (line = Console.ReadLine()) != null;) Console.WriteLine(Command(line));
    }

    // From an empty engine: the prefabs, the menu scene and its first frame.
    public static void Start(int seed = 1)
    {
        // The order matters. Reset clears registered scenes, so the canvas scene is registered
        // after it. Prefabs come before the menu scene because the join manager takes
        // playerPrefab. The closing Frame runs the new scene's Start methods.
        Engine.Reset();
        Random.InitState(seed);
        Engine.RegisterScene("Canvas_Scene", BuildCanvasScene);
        BuildPrefabs();
        BuildMenuScene();
        Engine.Frame();
    }

    static GameObject Make(string name, Transform parent = null, bool prefab = false)
    {
        // Prefab objects stay out of the running scene and wake no components; only their
        // Instantiate clones run.
        var o = new GameObject(name, prefab);
        o.transform.parent = parent;
        return o;
    }

    static void BuildPrefabs()
    {
        var fired = Make("FiredBubble", null, true);
        fired.layer = 6;
        // Each collider counts as a circle as wide as its object's world x scale, so a fired
        // bubble's hit circle is 0.3 across.
        fired.transform.localScale = Vector3.one * 0.3f;
        fired.AddComponent<Bubble>();
        fired.AddComponent<Rigidbody2D>();
        fired.AddComponent<Collider2D>();
        fired.AddComponent<Bounding>();
        var pop = Make("Pop", null, true);
        pop.AddComponent<ParticleSystem>();
        freezePrefab = PowerUp<Freeze>();
        vodooPrefab = PowerUp<Vodoo>();

        playerPrefab = Make("Player", null, true);
        playerPrefab.AddComponent<Rigidbody2D>();
        playerPrefab.AddComponent<PlayerInput>();
        var movement = playerPrefab.AddComponent<MovementController>();
        playerPrefab.AddComponent<PlayersControl>();
        playerPrefab.AddComponent<PlayerInfo>();
        playerPrefab.AddComponent<Bounding>();
        playerPrefab.AddComponent<Animator>();
        var animation = playerPrefab.AddComponent<AnimationController>();
        // The bubble is a child of the player prefab, so each joined player gets its own copy.
        // References to it set below are remapped to that copy when the prefab is cloned.
        var bubble = Make("Bubble", playerPrefab.transform, true);
        bubble.tag = "Player";
        bubble.layer = 7;
        var playerBubble = bubble.AddComponent<PlayerBubble>();
        // SetField looks only at fields declared on the component's own type, so these names must
        // match its private fields exactly.
        Engine.SetField(playerBubble, "bubbleTransform", bubble.transform);
        Engine.SetField(playerBubble, "popParticles", pop);
        playerBubble.controlA = animation;
        bubble.AddComponent<MeshRenderer>();
        bubble.AddComponent<Collider2D>();
        movement.aimPointer = Make("AimPointer", playerPrefab.transform, true);
        movement.controller = animation;
        Engine.SetField(movement, "fireBubble", fired);
    }

    static GameObject PowerUp<T>() where T : PowerUpBase, new()
    {
        var o = Make(typeof(T).Name, null, true);
        o.AddComponent<BoxCollider2D>();
        o.AddComponent<MeshRenderer>();
        var powerUp = o.AddComponent<T>();
        powerUp.minLifeTime = 5;
        powerUp.maxLifeTime = 10;
        powerUp.activeTime = 3;
        return o;
    }

    public static void BuildMenuScene()
    {
        // From z -10 over the origin, this camera sees x from about -6.67 to 6.67 and y from -5 to
        // 5, so all four spawn points below are in view.
        Make("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var manager = Make("InputManager");
        joining = manager.AddComponent<PlayerInputManager>();
        joining.playerPrefab = playerPrefab;
        manager.AddComponent<InputManager>().spawnPoints = new[] { (-4, 3), (4, 3), (-4, -3), (4, -3) }.Select(p =>
        {
            var point = Make("SpawnPoint").transform;
            point.position = new Vector3(p.Item1, p.Item2);
            return point;
        }).ToArray();
        var panel = Make("Panel");
        // State reports this position for the menu; 320, 240 is the centre of the stub camera's
        // 640 x 480 screen.
        panel.transform.position = new Vector3(320, 240);
        menu = Make("Canvas").AddComponent<StartMenuControl>();
        menu.menu = panel.transform;
        menu.inputManager = manager;
    }

    /// <summary>
    /// The engine runs this when Canvas_Scene loads, after the unkept root objects are destroyed;
    /// it replaces game.
    /// </summary>
    public static void BuildCanvasScene()
    {
        Make("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var timer = Make("Timer");
        timer.tag = "Score";
        timer.AddComponent<TMP_Text>();
        var table = Make("ScoreTable");
        // The table starts hidden, and State lists its columns only while it is active.
        table.SetActive(false);
        game = Make("GameManager").AddComponent<GameManager>();
        game.scoreTable = table;
        // Column i, its Bar and its Text share index i across scoreColumns, scoreBars and
        // scoreText.
        game.scoreColumns = Enumerable.Range(0, 4).Select(i => Make("Column " + i, table.transform)).ToArray();
        game.scoreBars = game.scoreColumns.Select(column =>
        {
            var bar = Make("Bar", column.transform);
            bar.AddComponent<RectTransform>().sizeDelta = new Vector2(40, 0);
            return bar;
        }).ToArray();
        game.scoreText = game.scoreColumns.Select(column => Make("Text", column.transform).AddComponent<TMP_Text>().gameObject).ToArray();
        var spawner = game.gameObject.AddComponent<PowerUpSpawner>();
        spawner.powerUpPrefab.Add(freezePrefab);
        spawner.powerUpPrefab.Add(vodooPrefab);
    }

    // Runs one typed command, then a frame (wait runs its own), and gives the state, or one line
    // saying what could not be done.
    public static string Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the command is parsed as an invariant-culture float. A non-number
        // becomes NaN, which makes valid false; "aim 0 1 -0.5" gives 0, 1 and -0.5.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        var valid = numbers.Length > 0 && !numbers.Any(float.IsNaN);
        // A player is looked up only when the first number is whole, so "move 1.5 0 1" leaves
        // player null.
        var player = valid && numbers[0] == (int)numbers[0] ? PlayerInput.GetPlayerByIndex((int)numbers[0]) : null;
        // Cases are tried in order. The "No player" case therefore only catches move, aim and
        // shoot lines that failed their own case, had valid numbers and named no existing player.
        switch (words.FirstOrDefault())
        {
            case "ShowCredits" or "CreditsBack" or "StartScroll" or "Startback" or "StartGame" when words.Length == 1 && menu != null:
                menu.gameObject.SendMessage(words[0]);
                break;
            case "join" when words.Length == 2 && words[1] is "mouse" or "pad":
                joining.Join(words[1] == "mouse" ? new Mouse() : new InputDevice());
                break;
            case "move" or "aim" when words.Length == 4 && valid && player != null:
                var stick = new Vector2(numbers[1], numbers[2]);
                // A zero stick is sent as a cancel, so "move 0 0 0" cancels player 0's movement.
                player.Trigger(words[0] == "move" ? "Movement" : "Aim", stick, stick.magnitude == 0);
                break;
            case "mouse" when words.Length == 3 && valid:
                Input.mousePosition = new Vector3(numbers[0], numbers[1]);
                break;
            case "shoot" when words.Length == 2 && player != null:
                player.Trigger("Shoot", 1f);
                // A mouse click is pressed and released in one command, while a pad only gets the
                // press.
                if (player.device is Mouse) player.Trigger("Shoot", 0f, true);
                break;
            case "wait" when words.Length == 2 && valid && numbers[0] >= 0:
                // This runs round(seconds / 0.02) frames and returns without the usual extra
                // frame. "wait 1" runs 50 frames, while "wait 0.01" rounds 0.5 to 0 under
                // Math.Round's default banker's rounding, so no frame runs.
                Engine.Run(numbers[0]);
                return State();
            case "move" or "aim" or "shoot" when valid && player == null:
                // valid guarantees numbers were given, so words[1] exists; "shoot 3" with no
                // player 3 answers "No player 3".
                return "No player " + words[1];
            default:
                // An empty line also lands here, since FirstOrDefault then gives null.
                return "Can't do: " + line;
        }
        Engine.Frame();
        return State();
    }

    public static string State()
    {
        var text = new StringBuilder($"time {Time.time:0.00}");
        if (menu != null) text.Append($", panel at {(Vector2)menu.menu.position}");
        foreach (var input in Object.FindObjectsOfType<PlayerInput>().OrderBy(p => p.playerIndex))
        {
            // Risk is the material float _Risk, which reads 0 until something sets it.
            var bubble = input.GetComponentInChildren<PlayerBubble>();
            text.Append($"\nplayer {input.playerIndex} ({(input.device is Mouse ? "mouse" : "pad")}) at {(Vector2)input.transform.position}")
                .Append($", size {bubble.transform.localScale.x:0.##}, points {input.GetComponent<PlayerInfo>().GetPoints():0.##}")
                .Append($", {(bubble.isAlive ? "alive" : "dead")}, risk {bubble.GetComponent<Renderer>().material.GetFloat("_Risk"):0.##}");
        }
        foreach (var bubble in Object.FindObjectsOfType<Bubble>())
            text.Append($"\nbubble at {(Vector2)bubble.transform.position}, velocity {bubble.GetComponent<Rigidbody2D>().velocity}");
        foreach (var powerUp in Object.FindObjectsOfType<PowerUpBase>())
            text.Append($"\n{powerUp.GetType().Name} at {(Vector2)powerUp.transform.position}");
        var score = GameObject.FindGameObjectWithTag("Score");
        if (score != null) text.Append($"\nScore: {score.GetComponent<TMP_Text>().text}");
        // The loop condition also covers a missing game and a hidden table, so nothing is listed
        // before the canvas scene; hidden columns are skipped.
        for (int i = 0; game != null && game.scoreTable.activeSelf && i < game.scoreColumns.Length; i++)
            if (game.scoreColumns[i].activeSelf)
                text.Append($"\ncolumn {i}: {game.scoreText[i].GetComponent<TMP_Text>().text}, bar {game.scoreBars[i].GetComponent<RectTransform>().sizeDelta.y:0.##}");
        return text.ToString();
    }
}

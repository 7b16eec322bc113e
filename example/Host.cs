// The host's part, in place of the engine's player: builds each level in code as the engine would
// load it from its scene file (the art is blank placeholders), runs the frames and feeds taps,
// holds, tilt and app pauses read from standard input, one command a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Launches level 0, then handles one line of standard input at a time until the input ends or
    /// a command's frames make Engine.quit true. When the input simply ends, Application.Quit still
    /// runs, so OnApplicationQuit is broadcast and PlayerPrefs are written to their file.
    /// </summary>
    public static void Main()
    {
        Launch();
        string line;
        // Engine.quit is tested before reading, so a command whose frames set it ends the loop
        // without waiting for one more line.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
        // This skips a second Quit when the game itself already quit, and with it a second
        // OnApplicationQuit broadcast and a second save.
        if (!Engine.quit)
        {
            Application.Quit();
        }
    }

    public static void Launch()
    {
        // Engine.Launch and a later Application.LoadLevel look up these builders by level number.
        // Load calls the builder and only then sends Awake to every new behaviour, so every field
        // a builder assigns is set before any Awake runs. A level number with no builder makes the
        // dictionary lookup throw.
        Engine.levels[0] = BuildMenu;
        // Levels 1 and 2 share one builder and differ only in whether the music stops at game
        // over.
        Engine.levels[1] = () => BuildRoad(false);
        Engine.levels[2] = () => BuildRoad(true);
        Engine.Launch(0);
        // One frame right away runs Start and a first Update, so the first printout shows the
        // state after startup, not before it.
        Engine.Frame();
        Print();
    }

    public static void Command(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless. A blank line has no first word,
        // so FirstOrDefault gives null, which lands on default.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            // A known command with the wrong word count also falls to default, as "tap" alone
            // does. After the tap, 0.1 s is run: 0.1 / 0.02 = 5 frames, so the click's effects
            // show in the printout.
            case "tap" when words.Length == 2:
                Tap(words[1]);
                Run(0.1f);
                break;
            // Presses, runs frames for the given seconds, then releases; the release is skipped
            // for an object with no IPointerUpHandler. A seconds word that is not a number makes
            // float.Parse throw, and nothing in Command catches it.
            case "hold" when words.Length == 3:
                GameObject held = Find(words[1]);
                // The ?. covers a name that Find doesn't return, as well as an object with nothing
                // to press.
                if (held?.GetComponent<IPointerDownHandler>() == null)
                {
                    Console.WriteLine(words[1] + " can't be held");
                    break;
                }
                held.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
                Run(Number(words[2]));
                held.GetComponent<IPointerUpHandler>()?.OnPointerUp(new PointerEventData());
                break;
            case "tilt" when words.Length == 2:
                // Only x is set; y and z go back to 0 with each tilt.
                Input.acceleration = new Vector3(Number(words[1]), 0, 0);
                break;
            case "wait" when words.Length == 2:
                Run(Number(words[1]));
                break;
            case "pause":
                // Pause and resume send the message to every active object but run no frames; the
                // next tap, hold or wait runs them.
                Engine.Broadcast("OnApplicationPause", true);
                break;
            case "resume":
                Engine.Broadcast("OnApplicationPause", false);
                break;
            // Default returns before Print, so the usage text is not followed by a state dump.
            default:
                Console.WriteLine("commands: tap NAME, hold NAME SECONDS, tilt X, wait SECONDS, pause, resume");
                return;
        }
        Print();
    }

    /// <summary>
    /// The invariant culture reads a dot as the decimal point whatever the machine's locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Runs whole frames of Time.deltaTime (0.02 s): 1.5 s gives 75 frames, while 0.01 s gives 0.5,
    /// which Math.Round takes to the even 0, so no frame runs. Zero or negative seconds also run
    /// none, and a frame that sets Engine.quit stops the loop early.
    /// </summary>
    static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Engine.quit; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>An active object of that name that no CanvasGroup above it keeps from taps.</summary>
    static GameObject Find(string name) =>
        Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !Above(g, group => !group.blocksRaycasts));

    /// <summary>
    /// Walks from the object itself up through its parents and answers true at the first
    /// CanvasGroup that passes the test. A group on the object counts as much as one on any
    /// ancestor.
    /// </summary>
    static bool Above(GameObject g, Func<CanvasGroup, bool> test)
    {
        for (Transform t = g.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && test(group)) return true;
        }
        return false;
    }

    /// <summary>
    /// A Button wins over a Toggle on the same object. Flipping isOn goes through the Toggle's
    /// setter, which sends onValueChanged as a real tap would. A name Find can't return, a widget
    /// that is not interactable, or an object with neither gets the message instead.
    /// </summary>
    static void Tap(string name)
    {
        GameObject target = Find(name);
        Button button = target?.GetComponent<Button>();
        Toggle toggle = target?.GetComponent<Toggle>();
        if (button != null && button.interactable)
        {
            button.onClick.Invoke();
        }
        else if (toggle != null && toggle.interactable)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            Console.WriteLine(name + " can't be tapped");
        }
    }

    /// <summary>
    /// The level, where the car and the road blocks are and how many cars are ahead, then each Text,
    /// Toggle and Image with a picture that is active and not on a hidden panel.
    /// </summary>
    static void Print()
    {
        // Engine.Load sets loadedLevel before it runs the builder.
        Console.WriteLine("level " + Application.loadedLevel);
        // AsPrefab took the car prefabs out of the scene, so only a copy that Instantiate put
        // there is found. On the menu there is none, and the road line is skipped.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            Vector3 at = player.transform.position;
            // Engine.Objects holds inactive objects as well, so inactive blocks and cars are
            // listed and counted too; the z values come in scene order.
            var blocks = Engine.Objects.Where(g => g.GetComponent<GroundBlock>() != null).Select(g => g.transform.position.z);
            // Only cars whose z is strictly greater than the player's count; a car level with the
            // player is not ahead.
            int ahead = Engine.Objects.Count(g => g.tag == "Car" && g.transform.position.z > at.z);
            Console.WriteLine($"  {player.name} at {at}, road blocks at z {string.Join(", ", blocks)}, {ahead} cars ahead");
        }
        // An object is left out if it is inactive in the hierarchy or if a CanvasGroup with alpha
        // 0 sits on it or above it, so the GameOver labels stay out while that panel's alpha is 0.
        // Each object prints at most one line: a Text first, then a Toggle, then an Image that has
        // a sprite. An Image with no sprite prints nothing.
        foreach (GameObject g in Engine.Objects.Where(g => g.activeInHierarchy && !Above(g, group => group.alpha == 0)))
        {
            if (g.GetComponent<Text>() != null)
            {
                Console.WriteLine($"  {g.name}: {g.GetComponent<Text>().text}");
            }
            else if (g.GetComponent<Toggle>() is Toggle toggle)
            {
                Console.WriteLine($"  {g.name}: {(toggle.isOn ? "on" : "off")}");
            }
            else if (g.GetComponent<Image>()?.sprite != null)
            {
                Texture2D picture = g.GetComponent<Image>().sprite.texture;
                Console.WriteLine($"  {g.name}: picture {picture.width}x{picture.height}");
            }
        }
    }

    /// <summary>
    /// The parent is set before the local position, so x, y and z are relative to the parent; with
    /// a null parent they are world coordinates.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Click(string name, Transform parent, Action click)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// The Toggle's new value is dropped. The changed action runs on every change, whether a tap or
    /// a script sets isOn, and the stub Toggle starts on.
    /// </summary>
    static Toggle Switch(string name, Transform parent, Action changed)
    {
        Toggle toggle = Make(name, parent).AddComponent<Toggle>();
        toggle.onValueChanged.AddListener(on => changed());
        return toggle;
    }

    static void BuildMenu()
    {
        // Every field the Menu uses is assigned here, before Engine.Load sends Awake.
        Transform canvas = Make("Canvas").transform;
        Menu menu = Make("Menu").AddComponent<Menu>();
        menu.thisgame = "example";
        menu.coinText = Label("Coins", canvas);
        menu.resultCode = Label("PlayGames", canvas);
        menu.soundButton = Switch("Sound", canvas, menu.SoundToggleButtonEvent);
        menu.musicButton = Switch("Music", canvas, menu.MusicToggleButtonEvent);
        // The button is made with no listener because its label must first exist as its child; the
        // listener added next passes that label.
        Button controlType = Click("ControlType", canvas, null);
        Text controlLabel = Label("ControlLabel", controlType.transform, "BUTTONS");
        controlType.onClick.AddListener(() => menu.ControlTypeButtonEvent(controlLabel));
        menu.controlTypeLabel = controlLabel.gameObject;
        // The menu passes 0 for Car and 1 for MuscleCar, the order of playerPrefabs in BuildRoad.
        Click("Car", canvas, () => menu.SelectVehicleButtonEvent(0));
        menu.muscleButton = Click("MuscleCar", canvas, () => menu.SelectVehicleButtonEvent(1));
        // Play and SnowyDay pass the level numbers registered in Launch, 1 and 2.
        Click("Play", canvas, () => menu.PlayGame(1));
        menu.snowButton = Click("SnowyDay", canvas, () => menu.PlayGame(2));
        menu.lockButton = Click("LockSnowyDay", canvas, menu.UnlockSnowyDay);
        menu.lockButton_muscle = Click("LockMuscleCar", canvas, menu.UnlockMuscleCar);
        Click("RewardedAd", canvas, menu.ShowRewardedAd);
        menu.rateRewarded = Click("RateRewarded", canvas, menu.Rate_Rewarded);
        Click("Rate", canvas, menu.RateGame);
        Click("Leaderboards", canvas, menu.OpenLeaderboards);
        Click("Exit", canvas, menu.ExitButtonEvent);
        menu.adImage = Make("AdImage", canvas).AddComponent<Image>();
        Click("AdAccept", menu.adImage.transform, menu.AcceptJsonAd);
        Click("AdReject", menu.adImage.transform, menu.RejectJsonAd);
        // While AdImage is inactive, its AdAccept and AdReject children are not active in the
        // hierarchy. Find can't tap them and Print skips them until AdImage is activated.
        menu.adImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Levels 1 and 2; level 1's music is kept across scenes, level 2's stops at game over. Lanes are 5 apart; the car starts between the middle lanes, clear of traffic,
    /// with its side triggers reaching the close-pass zones of cars in those lanes.
    /// </summary>
    static void BuildRoad(bool musicStopsOnGameOver)
    {
        GameObject controller = Make("GamePlay");
        // GameSettings comes before GamePlay in the object's component list, and Engine sends
        // Awake and Start in list order, so GameSettings gets each first.
        controller.AddComponent<GameSettings>();
        GamePlay play = controller.AddComponent<GamePlay>();

        GameObject ground = Make("GroundBlock");
        // The stub Renderer's bounds use this size, 30 wide and 200 long, in place of a mesh.
        ground.AddComponent<Renderer>().size = new Vector3(30, 1, 200);
        ground.AddComponent<GroundBlock>().randomEnvironment = true;
        Make("AsphaltBlock", ground.transform).AddComponent<Renderer>().size = new Vector3(20, 1, 10);
        // Both prefabs leave the scene here, so trees and lamps appear only as copies.
        GameObject[] roadside = { Make("Tree").AsPrefab(), Make("Lamp").AsPrefab() };
        // Six places, at x −12 and 12 crossed with z −60, 0 and 60, relative to the ground block;
        // only the three at x 12 may stay empty.
        foreach (float x in new[] { -12f, 12f })
        {
            foreach (float z in new[] { -60f, 0f, 60f })
            {
                EnvironmentPosition place = Make("Roadside", ground.transform, x, 0, z).AddComponent<EnvironmentPosition>();
                place.objectPrefabs = roadside;
                place.canBeEmpty = x > 0;
            }
        }
        play.groundBlockObject = ground;
        // Lane0 to Lane3 sit at x −7.5, −2.5, 2.5 and 7.5 and have no parent.
        play.lanes = new[] { -7.5f, -2.5f, 2.5f, 7.5f }.Select((x, i) => Make("Lane" + i, null, x).transform).ToArray();
        play.playerPrefabs = new[] { Player("Car"), Player("MuscleCar") };
        play.carPrefabs = new[] { Traffic("Sedan"), Traffic("Van") };

        // The MainCamera tag is what the stub's Camera.main looks up, and BaseController.Init
        // reads Camera.main.
        GameObject cam = Make("MainCamera", null, 0, 3, -6);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Animation>();
        GameObject music = Make("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicManager>().stopOnGameOver = musicStopsOnGameOver;

        // The in-game panel keeps the CanvasGroup defaults, alpha 1 and blocking raycasts, so its
        // controls are printed and tappable.
        play.ingamePanel = Make("InGame").AddComponent<CanvasGroup>();
        Transform ingame = play.ingamePanel.transform;
        play.scoreLabel = Label("Score", ingame, "0");
        play.speedLabel = Label("Speed", ingame);
        play.leftText = Label("LeftText", ingame);
        play.rightText = Label("RightText", ingame);
        // BaseController.Init finds these four with GameObject.Find by exactly these names, so
        // renaming one breaks that lookup.
        foreach (string name in new[] { "Up", "Down", "Left", "Right" })
        {
            Make(name, ingame).AddComponent<ControlButton>();
        }
        Click("Pause", ingame, () => play.SetPaused(true));
        Click("Resume", ingame, () => play.SetPaused(false));

        // Alpha 0 keeps the panel's children out of Print, and blocksRaycasts false keeps Find
        // from returning them. Restart and Exit can't be tapped until blocksRaycasts is set true.
        play.gameoverPanel = Make("GameOver").AddComponent<CanvasGroup>();
        play.gameoverPanel.alpha = 0;
        play.gameoverPanel.blocksRaycasts = false;
        Transform gameover = play.gameoverPanel.transform;
        play.scoreResult = Label("ScoreResult", gameover);
        play.coinResult = Label("CoinResult", gameover);
        play.f_newBest = Label("NewBest", gameover);
        Click("Restart", gameover, play.RestartGame);
        Click("Exit", gameover, play.ExitGame);
    }

    /// <summary>
    /// The AudioSource on the car's root is the one that GetComponent&lt;AudioSource&gt; on the car
    /// returns. The crash sound sits on a child, so that call never picks it up.
    /// </summary>
    static GameObject Player(string name)
    {
        GameObject car = Make(name);
        car.tag = "Player";
        CarController controller = car.AddComponent<CarController>();
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        car.AddComponent<AudioSource>();
        controller.steeringWheel = Make("SteeringWheel", car.transform);
        controller.crashSound = Make("CrashSound", car.transform).AddComponent<AudioSource>();
        // Side triggers are 1 wide at x ±1.5. For a car at x 0 and traffic at 2.5, the right
        // trigger meets the 4-wide Makas zone, since |1.5 − 2.5| = 1 < (1 + 4) / 2 = 2.5. The
        // bodies miss, since |0 − 2.5| = 2.5 is not below (2 + 2) / 2 = 2, so no OnCollisionEnter
        // is sent while y and z also overlap.
        Trigger("SideRight", car, 1.5f, 1, "sag").AddComponent<MakasDetector>();
        Trigger("SideLeft", car, -1.5f, 1, "sol").AddComponent<MakasDetectorSol>();
        return car.AsPrefab();
    }

    /// <summary>
    /// The Car tag is what Print counts, and Instantiate's copy keeps the tag.
    /// </summary>
    static GameObject Traffic(string name)
    {
        GameObject car = Make(name);
        car.tag = "Car";
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        Trigger("Makas", car, 0, 4, "makas").AddComponent<AudioSource>();
        return car.AsPrefab();
    }

    /// <summary>
    /// x is relative to the car, because Make sets the parent first; the height and depth match the
    /// car body's 1.5 by 4.
    /// </summary>
    static GameObject Trigger(string name, GameObject car, float x, float width, string tag)
    {
        GameObject trigger = Make(name, car.transform, x);
        trigger.tag = tag;
        BoxCollider box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(width, 1.5f, 4);
        return trigger;
    }
}

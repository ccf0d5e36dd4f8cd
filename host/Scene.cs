/*
 * The host's scene, built in code on the engine stand-in as Unity would load it: tagged objects,
 * UI objects shared by field name, panels with their scripts, prefab templates under an inactive
 * holder, buttons wired as their names say. It also runs the player's commands and says what a
 * player would see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds the whole scene as static state. Start must run before UI, Run or Describe, because they
/// read the ui dictionary that Build fills.
/// </summary>
public static class Scene
{
    // Each line: a parent, then the UI objects that sit in it. Those in no line are roots.
    static readonly string[] Layout =
    {
        "canvasUI tapToPlayButton tapToPlayImage bestScoreText scoreText coinText boost1 boost2 boost3 boost4 ballsButton optionsButton soundOnButton soundOffButton graphicsLevelButton creditsButton userConsentButton restorePurchasesButton removeAdsButton getMoreCoinsButton restartButton shareButton giftButton",
        "creditsView closeCreditsButton twitterButton linkButton",
        "userConsentCanvas closeConsentButton continueConsentButton",
        "shopView showViewScrollView get200CoinsPriceText get500CoinsPriceText get1000CoinsPriceText watchVideoButton buy200Button buy500Button buy1000Button closeShopButton",
        "giftCanvas giftCanvasChild",
        "giftCanvasChild gift ball getButton continueButton useButton closeGiftButton whiteView",
        "ballsGrid ballsPanelScrollView closeBallsGridButton"
    };

    /// <summary>
    /// The x positions the host counts as lanes 0 to 6, left to right. Lane maps any x to the index
    /// of the nearest one: for example, x 1.0 is 0.3 from 1.3 and 1.0 from 0.0, so it is lane 4.
    /// </summary>
    static readonly float[] lanes = { -3.9f, -2.6f, -1.3f, 0.0f, 1.3f, 2.6f, 3.9f };

    /// <summary>
    /// UI objects by name, filled lazily by UI. Build also adds two extra keys that point at
    /// objects already made.
    /// </summary>
    static Dictionary<string, GameObject> ui;

    public static void Start(string dataFolder, RuntimePlatform platform, int seed)
    {
        // Seeding before Engine.Start means any UnityEngine.Random draw made while the scene
        // starts already uses the seed.
        UnityEngine.Random.InitState(seed);
        // Build is handed to the engine to make the objects, and one frame is then run before
        // Program prints the first description.
        Engine.Start(Build, dataFolder, platform);
        Engine.Frame();
    }

    /// <summary>
    /// Gets or makes the UI object of a name. A new one gets a RectTransform and is parented to the
    /// first name of the first Layout line that lists it after that first slot; the parent is made
    /// the same way, by recursion. A name in no line becomes a root. For example, UI("gift") makes
    /// giftCanvasChild, which makes giftCanvas, a root.
    /// </summary>
    public static GameObject UI(string name)
    {
        if (!ui.TryGetValue(name, out GameObject go))
        {
            go = ui[name] = new GameObject(name);
            go.AddComponent<RectTransform>();
            // Skip(1) leaves out the parent slot, so a parent is never matched as its own child.
            string line = Layout.FirstOrDefault(l => l.Split(' ').Skip(1).Contains(name));
            go.transform.parent = line == null ? null : UI(line.Split(' ')[0]).transform;
        }
        return go;
    }

    static Component Add(GameObject go, Type type)
    {
        // Reuses a component of that type already on the object, so wiring a button or filling a
        // field twice still leaves one component.
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    static GameObject Make(string name, string tag, Transform parent, params Type[] types)
    {
        // The tag is set before the object is parented and before the listed components are added,
        // in their order.
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        Array.ForEach(types, type => go.AddComponent(type));
        return go;
    }

    static AudioSource Sound(GameObject go, string clip)
    {
        // Each call adds another AudioSource, so one object can hold several, each with its own
        // clip that carries only a name.
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    static void Build()
    {
        // A fresh dictionary for each build, so names made by an earlier build are never reused.
        ui = new Dictionary<string, GameObject>();

        // Prefab templates: under an inactive holder they never run, and their copies do.
        Transform prefabs = Make("prefabs", "Untagged", null).transform;
        prefabs.gameObject.SetActive(false);
        GameObject boost = Make("boost", "Boost", prefabs, typeof(Renderer), typeof(Collider));
        GameObject coin = Make("coin", "Untagged", prefabs, typeof(Collider), typeof(CoinManager));
        GameObject groundRow = Make("groundRow", "Untagged", prefabs, typeof(Renderer), typeof(GroundManager));
        // The row template refers to the boost and coin templates directly. These are GameObject
        // fields, which the inspector pass below skips, so they must be set here.
        groundRow.GetComponent<GroundManager>().boost = boost;
        groundRow.GetComponent<GroundManager>().coin = coin;
        GameObject obstacle = Make("obstacle", "Obstacle", prefabs, typeof(Renderer), typeof(Collider), typeof(ObstacleManager));
        BallCell ballCell = Make("ballCell", "Untagged", prefabs, typeof(Image), typeof(Button), typeof(BallCell)).GetComponent<BallCell>();
        ballCell.GetComponent<Button>().onClick.AddListener(ballCell.BallSelected);

        // The scene's objects; the scripts that GameController.Start calls into start before it.
        Make("swipeManager", "Untagged", null, typeof(SwipeManager));
        GameObject music = Make("musicPlayer", "MusicPlayer", null, typeof(MusicPlayer), typeof(AudioHighPassFilter));
        // The music plays on awake, silent until MusicPlayer sets its volume up.
        AudioSource musicSource = Sound(music, "music");
        musicSource.volume = 0;
        musicSource.playOnAwake = true;
        GameObject effects = Make("soundEffectsManager", "SoundEffectsManager", null, typeof(SoundEffectsManager));
        Sound(effects, "boost");
        Sound(effects, "boom");
        Sound(effects, "menu");
        Make("purchaser", "Purchaser", null, typeof(Purchaser));
        Make("adMob", "AdMob", null, typeof(AdMobManager));
        Make("vcam", "VCam", null, typeof(Cinemachine.CinemachineVirtualCamera), typeof(Cinemachine.CinemachineBasicMultiChannelPerlin), typeof(CameraController));
        Make("mainCamera", "MainCamera", null, typeof(MainCameraController), typeof(UnityEngine.Rendering.PostProcessing.PostProcessLayer), typeof(UnityEngine.Rendering.PostProcessing.PostProcessVolume));
        PlayerManager player = Make("player", "Player", null, typeof(PlayerManager), typeof(Rigidbody), typeof(Collider), typeof(Renderer)).GetComponent<PlayerManager>();
        // The ball starts at x 0, which is lanes[3], the middle lane.
        player.transform.position = new Vector3(0, 0.5f, 0);
        player.initialVelocity = player.minVelocity = 12;
        player.velocityStep = 3;
        player.maxVelocity = 30;

        // Each script is put on the panel object that Layout names as a parent, only if that panel
        // does not carry one already.
        CreditsController credits = (CreditsController)Add(UI("creditsView"), typeof(CreditsController));
        UserConsentController consent = (UserConsentController)Add(UI("userConsentCanvas"), typeof(UserConsentController));
        ShopManager shop = (ShopManager)Add(UI("shopView"), typeof(ShopManager));
        GiftCanvasController gift = (GiftCanvasController)Add(UI("giftCanvas"), typeof(GiftCanvasController));
        // The gift's ball and gift are GameObject fields, so they too are set by hand. The ball
        // gets a Renderer because Describe reads its material.
        gift.ball = UI("ball");
        gift.ball.AddComponent<Renderer>();
        gift.gift = UI("gift");
        BallsGrid grid = (BallsGrid)Add(UI("ballsGrid"), typeof(BallsGrid));
        grid.ballCell = ballCell;
        // Six balls, indexed 1 to 6, each with a sprite and a material named ball1 to ball6.
        grid.balls = Enumerable.Range(1, 6).Select(i => new Ball { image = new Sprite { name = "ball" + i }, material = new Material { name = "ball" + i }, index = i }).ToArray();

        GameObject controller = Make("gameController", "GameController", null, typeof(GameController));
        Sound(controller, "coin");
        GameController game = controller.GetComponent<GameController>();
        game.groundRow = groundRow;
        game.lowTerrain = Make("lowTerrain", "Untagged", prefabs, typeof(TerrainManager));
        game.mediumTerrain = Make("mediumTerrain", "Untagged", prefabs, typeof(TerrainManager));
        game.highTerrain = Make("highTerrain", "Untagged", prefabs, typeof(TerrainManager));
        game.obstacle = obstacle;
        game.shield = Make("shield", "Untagged", prefabs, typeof(Renderer));
        // These three are made as active roots, not templates, so they stand in the scene itself;
        // Describe lists highScorePlane.
        game.highScorePlane = Make("highScorePlane", "Untagged", null, typeof(Renderer));
        game.groundToRemove = Make("groundToRemove", "Untagged", null, typeof(Renderer));
        game.terrainToRemove = Make("terrainToRemove", "Untagged", null, typeof(Renderer));
        // These two names point at objects that already exist, so a Component field named
        // graphicsLevelImage gets the button's own object and one named showView gets the shop
        // panel. They must be in ui before the inspector pass runs.
        ui["graphicsLevelImage"] = UI("graphicsLevelButton");
        ui["showView"] = UI("shopView");

        // Each key names a button object; UI makes it under its Layout parent if it does not exist
        // yet.
        Dictionary<string, UnityAction> clicks = new Dictionary<string, UnityAction>
        {
            ["tapToPlayButton"] = game.startGame,
            ["ballsButton"] = game.OpenBallsGrid,
            ["optionsButton"] = game.ToggleMenu,
            ["soundOnButton"] = game.DisableSound,
            ["soundOffButton"] = game.EnableSound,
            ["graphicsLevelButton"] = game.SwitchGraphicsLevel,
            ["creditsButton"] = game.OpenCredits,
            ["userConsentButton"] = game.ShowUserConsentPopup,
            ["restorePurchasesButton"] = game.RestorePurchasesButtonTapped,
            ["removeAdsButton"] = game.RemoveAdsButtonTapped,
            ["getMoreCoinsButton"] = game.ShowShop,
            ["restartButton"] = game.RestartGame,
            ["shareButton"] = game.Share,
            ["giftButton"] = game.ShowGiftCanvas,
            ["closeBallsGridButton"] = game.CloseBallsGrid,
            ["closeGiftButton"] = game.HideGiftCanvas,
            ["closeCreditsButton"] = credits.CloseButtonTapped,
            ["twitterButton"] = credits.TwitterButtonTapped,
            ["linkButton"] = credits.LinkTapped,
            ["closeConsentButton"] = consent.CloseButtonTapped,
            ["continueConsentButton"] = consent.ContinueButtonTapped,
            ["watchVideoButton"] = shop.WatchVideo,
            ["buy200Button"] = shop.Buy200Coins,
            ["buy500Button"] = shop.Buy500Coins,
            ["buy1000Button"] = shop.Buy1000Coins,
            ["closeShopButton"] = shop.CloseShop,
            ["getButton"] = gift.GetButtonTapped,
            ["continueButton"] = gift.ContinueButtonTapped,
            ["useButton"] = gift.UseButtonTapped
        };
        // Add gives each button a single Button, and each click adds one listener to it.
        foreach (KeyValuePair<string, UnityAction> click in clicks)
        {
            ((Button)Add(UI(click.Key), typeof(Button))).onClick.AddListener(click.Value);
        }

        // The inspector: every empty field of a scene object or asset type that Unity serializes.
        foreach (MonoBehaviour script in Engine.Objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList())
        {
            // Only public instance fields are looked at, and the list of scripts is fixed by
            // ToList before the loop.
            foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // Skipped: fields already set, by Build or by the script's own initializer; fields
                // marked HideInInspector; and every GameObject field, which keeps what Build gave
                // it or stays null.
                if (field.GetValue(script) != null || field.IsDefined(typeof(HideInInspector)) || field.FieldType == typeof(GameObject))
                {
                    continue;
                }
                if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    // A Component field is filled from the UI object named like the field. For
                    // example, a Text field named scoreText puts a Text on the scoreText object,
                    // and Describe later reads that Text.
                    field.SetValue(script, Add(UI(field.Name), field.FieldType));
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                {
                    // Any other engine object type, such as a sprite or a material, is made fresh
                    // with its parameterless constructor and named after the field.
                    UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
                    asset.name = field.Name;
                    field.SetValue(script, asset);
                }
            }
        }

        // What starts hidden or clear.
        foreach (string name in new[] { "creditsView", "userConsentCanvas", "shopView", "giftCanvas", "ballsGrid", "ball", "continueButton", "useButton", "giftButton" })
        {
            // This runs after the inspector pass, which may have made some of these objects. The
            // ball and the two gift buttons sit inside giftCanvas but are hidden themselves too,
            // so they stay hidden when the canvas is shown.
            UI(name).SetActive(false);
        }
        foreach (string name in new[] { "boostView", "obstacleView", "whiteView" })
        {
            // This relies on the inspector pass having put a CanvasGroup on each of these objects.
            // An alpha of 0 keeps them out of the shown list in Describe.
            UI(name).GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    // Runs one command of the player; says what went wrong, or nothing.
    public static string Run(string line)
    {
        // Extra spaces are dropped, so an empty line has no first word and falls to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // Seconds become frames by rounding, with a decimal point whatever the locale. If
                // frameTime were 0.02, "wait 1" would run 50 frames; a time under half a frame, or
                // below zero, runs none.
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.frameTime); i > 0; i--)
                {
                    Engine.Frame();
                }
                return null;
            case "key":
                // An unknown key name throws ArgumentException, which Program prints after a
                // question mark.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                return null;
            // Press at the centre, move, release, one frame each, so SwipeManager sees the press
            // and the release in separate frames. The move is half the screen width, which meets
            // its default minimum of 100 at widths of 200 or more. Any other direction falls to
            // the help text.
            case "swipe" when words.Length > 1 && (words[1] == "left" || words[1] == "right"):
                // Integer division: with an odd width the centre is rounded down.
                Vector3 center = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                Vector3 end = center + new Vector3(words[1] == "left" ? -Screen.width / 2 : Screen.width / 2, 0, 0);
                Input.SetMouse(true, center);
                Engine.Frame();
                Input.SetMouse(true, end);
                Engine.Frame();
                Input.SetMouse(false, end);
                Engine.Frame();
                return null;
            case "click":
                // Matches active objects of that name that carry a Button. The optional N picks
                // the Nth match, counted from 1 in Engine.Objects order.
                List<Button> buttons = Engine.Objects.Where(o => o.name == words[1] && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).Where(b => b != null).ToList();
                int index = words.Length > 2 ? int.Parse(words[2]) - 1 : 0;
                // Refused when nothing matches, when several match and no N is given, or when N is
                // past the end. For example, with two matches, "click ballCell" asks for a number
                // from 1 to 2.
                if (buttons.Count == 0 || (buttons.Count > 1 && words.Length < 3) || index >= buttons.Count)
                {
                    return $"{buttons.Count} active buttons named {words[1]}" + (buttons.Count > 1 ? ": add which one, 1 to " + buttons.Count : "");
                }
                try
                {
                    buttons[index].onClick.Invoke();
                }
                catch (Exception e)
                {
                    // As Unity's event system does.
                    Debug.LogException(e);
                }
                // One frame after the click lets the scripts react before Program prints the
                // description.
                Engine.Frame();
                return null;
            case "pause":
                // Pauses and resumes at once, with no frame in between.
                Engine.Pause(true);
                Engine.Pause(false);
                return null;
            default:
                return "commands: wait SECONDS, key NAME, swipe left|right, click NAME [N], pause";
        }
    }

    // What a player would see now.
    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        // Only objects active in the hierarchy count as seen.
        List<GameObject> shown = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        // Listed: objects with a Button that are not ball cells, and any object whose CanvasGroup
        // alpha is above 0. && binds tighter than ||, so a ball cell with a visible CanvasGroup is
        // still listed.
        text.AppendLine("shown: " + string.Join(" ", shown.Where(o => o.GetComponent<Button>() != null && o.GetComponent<BallCell>() == null || o.GetComponent<CanvasGroup>()?.alpha > 0).Select(o => o.name)));
        List<BallCell> cells = shown.Select(o => o.GetComponent<BallCell>()).Where(c => c != null).ToList();
        if (cells.Count > 0)
        {
            // A cell counts as white only when its Image colour has a red value of exactly 1; any
            // other value reads as gray.
            text.AppendLine("ball cells: " + string.Join(", ", cells.Select(c => c.ballIndex + (c.GetComponent<Image>().color.r == 1 ? " white" : " gray"))));
        }
        foreach (string name in new[] { "scoreText", "coinText", "bestScoreText" })
        {
            if (UI(name).activeInHierarchy)
            {
                // Read from a Text if the object has one, otherwise from its TextMeshProUGUI.
                text.Append(name + ": " + (UI(name).GetComponent<Text>()?.text ?? UI(name).GetComponent<TextMeshProUGUI>().text) + "  ");
            }
        }
        if (UI("shopView").activeInHierarchy)
        {
            text.Append("prices: " + string.Join(", ", new[] { "get200CoinsPriceText", "get500CoinsPriceText", "get1000CoinsPriceText" }.Select(n => UI(n).GetComponent<Text>().text)) + "  ");
        }
        if (UI("graphicsLevelButton").activeInHierarchy)
        {
            // The sprite's name, or nothing when the button has no sprite.
            text.Append("graphics: " + UI("graphicsLevelButton").GetComponent<Image>().sprite?.name + "  ");
        }
        // Lives are one plus each active boost icon; with boost1 and boost2 shown, that gives 3.
        text.AppendLine("lives: " + (1 + new[] { "boost1", "boost2", "boost3", "boost4" }.Count(b => UI(b).activeInHierarchy)));
        PlayerManager player = GameObject.FindWithTag("Player").GetComponent<PlayerManager>();
        Vector3 position = player.transform.position;
        if (UI("ball").activeInHierarchy)
        {
            text.AppendLine("gift: " + UI("ball").GetComponent<Renderer>().material.name);
        }
        // The banner state comes from the latest BannerView made; before any banner exists it
        // reads hidden.
        text.AppendLine($"ball: {player.GetComponent<Renderer>().material.name}, lane {Lane(position.x)}, z {position.z:0.0}, speed {player.currentZVelocity:0.0}; banner {(BannerView.Latest?.Shown == true ? "shown" : "hidden")}");
        // Obstacles, boosts and coins within 40 units ahead of the ball, plus the highScorePlane
        // at any distance ahead, nearest first. Anything above y 5 is called a falling block. With
        // the ball at z 10, an obstacle at z 45 is listed, one at z 55 is not, and the plane at z
        // 300 is.
        IEnumerable<string> ahead = shown
            .Where(o => ((o.tag == "Obstacle" || o.tag == "Boost" || o.GetComponent<CoinManager>() != null) && o.transform.position.z < position.z + 40 || o.name == "highScorePlane") && o.transform.position.z > position.z)
            .OrderBy(o => o.transform.position.z)
            .Select(o => o.name == "highScorePlane" ? $"best score z {o.transform.position.z:0}" : $"{(o.GetComponent<CoinManager>() != null ? "coin" : o.transform.position.y > 5 ? "falling block" : o.tag.ToLower())} lane {Lane(o.transform.position.x)} z {o.transform.position.z:0}");
        // At most the ten nearest entries are printed.
        text.Append("ahead: " + string.Join(", ", ahead.Take(10)));
        return text.ToString();
    }

    static int Lane(float x)
    {
        // An x past either end maps to lane 0 or 6. On an exact tie, OrderBy keeps array order, so
        // the left lane wins.
        return Array.IndexOf(lanes, lanes.OrderBy(l => Math.Abs(l - x)).First());
    }
}

// The start, not part of the game: does the engine's part for the game's scripts. It registers the scenes and
// builds each one in code as its scene file would (objects, tags, layers, serialized fields, buttons wired to
// the script methods they stand for), runs frames and reads typed commands: tap, click LABEL, wait SECONDS,
// show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Everything is static: Start builds a fresh world and registers the scenes, and each Command then
/// acts on that world and advances it by whole frames counted at 0.02 seconds each.
/// </summary>
public static class Host
{
    /// <summary>
    /// One AudioClip per name for the whole run, so every scene asking for the same name gets the
    /// same instance. AudioManager.PlayMusic leaves music running only when it is given the clip
    /// already playing, and this sharing lets that check match across scenes.
    /// </summary>
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && Command(line)) { }
    }

    public static void Start()
    {
        Engine.Reset();
        Scene("Intro", () => Obj("IntroManager").AddComponent<IntroManager>().Set("sound", Clip("intro")));
        Scene("Credits", () => Obj("Credits").AddComponent<CreditsManager>());
        Scene("Menu", Menu);
        Scene("Selection", Selection);
        Scene("Settings", Settings);
        Scene("Store", Store);
        Scene("End", () => Obj("End").AddComponent<CreditsManager>());
        Scene("Level1", () => Level(1));
        Scene("Level2", () => Level(2));
        SceneManager.LoadScene("Intro");
        // Engine.Frame loads a pending scene at the end of the frame, after its scripts' messages.
        // The new scene's scripts get Start on the next frame, because Start is sent only at the
        // beginning of a frame.
        Engine.Frame();
    }

    // Runs one typed command; false when the game is to end.
    public static bool Command(string line)
    {
        // The line splits into at most two parts, so a label with spaces stays whole: "click 1
        // flying cat" gives the command click and the argument "1 flying cat".
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        float seconds;
        switch (words[0])
        {
            case "tap":
                Engine.Tap();
                // Scripts see the tap only during the first of the five frames that 0.1 seconds
                // makes.
                Run(0.1f);
                break;
            case "click":
                // Finds the first active object, in creation order, whose Button is interactable
                // and whose own Text equals the argument exactly. Btn puts both on one object with
                // the label as text. Buttons under a hidden box, disabled buttons and templates
                // taken out by Engine.Prefab cannot be clicked.
                Button button = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>())
                    .FirstOrDefault(b => b != null && b.interactable && b.GetComponent<Text>()?.text == argument);
                if (button == null)
                {
                    Console.WriteLine("no button \"" + argument + "\" to click here");
                    break;
                }
                // A listener that throws is printed instead of ending the session, and the frames
                // still run.
                try { button.onClick.Invoke(); }
                catch (Exception e) { Console.WriteLine("[exception] " + e); }
                Run(0.1f);
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same on any machine; wait 1 runs 50
                // frames.
                if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Run(seconds);
                else Console.WriteLine("wait SECONDS");
                break;
            case "show":
                Console.WriteLine("in " + SceneManager.GetActiveScene().name + ":");
                foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null && o.activeSelf).ToList())
                {
                    Show(go.transform, "  ");
                }
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Console.WriteLine("commands: tap, click LABEL, wait SECONDS, show, quit");
                break;
        }
        // Also returns false after any other command once Engine.QuitRequested has been set during
        // the frames it ran.
        return !Engine.QuitRequested;
    }

    static void Run(float seconds)
    {
        // The frame count is the seconds over 0.02, rounded: 0.1 gives 5, 1 gives 50, and anything
        // under half a frame gives none. The loop stops early once quitting is requested.
        for (int i = (int)Math.Round(seconds / 0.02f); i > 0 && !Engine.QuitRequested; i--) Engine.Frame();
    }

    /// <summary>
    /// Prints one line per object: its name, its text, whether it is a button and enabled, its
    /// image's sprite name, and its world position for objects with a SpriteRenderer (the level
    /// pieces from Box). Inactive children are left out.
    /// </summary>
    static void Show(Transform t, string indent)
    {
        GameObject go = t.gameObject;
        string line = indent + go.name;
        Text text = go.GetComponent<Text>();
        if (text != null) line += " \"" + text.text + "\"";
        Button button = go.GetComponent<Button>();
        if (button != null) line += button.interactable ? " [button]" : " [button, disabled]";
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
        if (go.GetComponent<SpriteRenderer>() != null)
        {
            line += string.Format(CultureInfo.InvariantCulture, " at ({0:0.00}, {1:0.00})", t.position.x, t.position.y);
        }
        Console.WriteLine(line);
        foreach (Transform child in t.children.Where(c => c.gameObject.activeSelf).ToList()) Show(child, indent + "  ");
    }

    static void Scene(string name, Action build)
    {
        Engine.AddScene(name, () => { Console.WriteLine("scene: " + name); build(); });
    }

    static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    // Sets a serialized field, as a scene file would.
    static T Set<T>(this T target, string field, object value)
    {
        // The field is looked up on T, the static type of the target, public or private. A name
        // that T does not declare makes GetField return null and the call throw. Returning the
        // target lets several fields be set in one chain.
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    static AudioClip Clip(string name)
    {
        AudioClip clip;
        if (!clips.TryGetValue(name, out clip)) clips[name] = clip = new AudioClip(name);
        return clip;
    }

    static GameObject Label(string name, GameObject parent, string text)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Text>().text = text;
        return go;
    }

    static Button Btn(string label, GameObject parent, params UnityAction[] calls)
    {
        Button button = Label(label, parent, label).AddComponent<Button>();
        // Listeners run in the order given, so the tutorial's OK button calls OkButtonClick and
        // then play.TogglePause.
        foreach (UnityAction call in calls) button.onClick.AddListener(call);
        return button;
    }

    static MenuManager Manager(GameObject confirmation)
    {
        // The MenuManager sits on an object tagged SceneManager. Its confirmation is null in Menu,
        // which has no confirmation box.
        return Obj("SceneManager", null, "SceneManager").AddComponent<MenuManager>()
            .Set("mainMenuMusic", Clip("menu")).Set("clickSound", Clip("click")).Set("confirmation", confirmation);
    }

    static void Counters()
    {
        Label("LivesCounter", null, "").AddComponent<LivesCounterController>();
        Label("FlyingCatsCounter", null, "").AddComponent<FlyingCatsCounterController>();
    }

    static void Menu()
    {
        MenuManager menu = Manager(null);
        Btn("Play", null, menu.GoToSelection);
        Btn("Settings", null, menu.GoToSettings);
        Btn("Store", null, menu.GoToStore);
        Btn("Quit", null, menu.Quit);
        Counters();
    }

    static void Settings()
    {
        // The box is made before the manager so it can be passed in, and its Yes and No buttons
        // are its children, so hiding the box hides them.
        GameObject box = Label("Confirmation", null, "Reset all progress?");
        MenuManager menu = Manager(box);
        Btn("Yes", box, menu.DropProfile);
        Btn("No", box, menu.ToggleConfirmation);
        // The box is hidden while the scene is still being built, so no Awake or OnEnable has
        // reached its scripts. Engine.Load wakes only active roots, so they stay unawoken until
        // the box is shown.
        box.SetActive(false);
        Btn("Reset", null, menu.ToggleConfirmation);
        Button sound = Btn("Sound", null);
        sound.gameObject.AddComponent<Image>();
        sound.onClick.AddListener(sound.gameObject.AddComponent<VolumeToggleButton>()
            .Set("musicOnSprite", new Sprite("sound-on")).Set("musicOffSprite", new Sprite("sound-off")).ToggleVolumen);
        Btn("Back", null, menu.GoToMainMenu);
    }

    static void Store()
    {
        GameObject box = Label("Confirmation", null, "Thank you for your purchase!");
        MenuManager menu = Manager(box);
        Btn("OK", box, menu.ToggleConfirmation);
        box.SetActive(false);
        Purchaser purchaser = Obj("Purchaser").AddComponent<Purchaser>();
        Btn("1 flying cat", null, purchaser.BuySinglePack);
        Btn("5 flying cats", null, purchaser.BuyFivePack);
        Btn("10 flying cats", null, purchaser.BuyTenPack);
        Btn("Unlimited lives", null, purchaser.BuyUnlimitedLives).gameObject.AddComponent<UnlimitedLivesButtonStore>();
        Btn("Restore", null, purchaser.RestorePurchases);
        Btn("Back", null, menu.GoToMainMenu);
        Counters();
    }

    static void Selection()
    {
        GameObject modal = Obj("PremiumFeatures");
        modal.AddComponent<PremiumFeaturesDialog>();
        Label("NextLifeIn", modal, "").AddComponent<LivesTimeCounterController>();
        SelectionManager selection = Obj("SceneManager", null, "SceneManager").AddComponent<SelectionManager>()
            .Set("premiumFeaturesModal", modal).Set("mainMenuMusic", Clip("menu")).Set("clickSound", Clip("click"));
        GameObject item = Label("Level", null, "");
        item.AddComponent<Button>().onClick.AddListener(item.AddComponent<LevelButtonController>().GoToStage);
        // Prefab recurses, so the three Star children become templates too. When the item is
        // copied, Engine.Clone points the stars array at the copy's own Star children.
        item.AddComponent<StarsContainerController>().Set("stars", new[] { Obj("Star", item), Obj("Star", item), Obj("Star", item) });
        Engine.Prefab(item);
        Obj("Board").AddComponent<LevelBoard>().Set("levelItem", item).Set("scenesNumber", 2);
        Btn("Lives", null, selection.ToggleLivesModal);
        Btn("Store", null, selection.GoToStore);
        Btn("Back", null, selection.GoToMainMenu);
        Counters();
    }

    static GameObject Box(string name, int layer, float x, float y, float width, float height, bool trigger = false)
    {
        GameObject go = Obj(name, null, "Untagged", layer);
        go.transform.position = new Vector3(x, y);
        go.AddComponent<SpriteRenderer>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return go;
    }

    static Transform Emitter(string name)
    {
        GameObject go = Obj(name);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<EmitterDestroy>();
        Engine.Prefab(go);
        return go.transform;
    }

    // Both levels: the cat meets a wall first, turns, runs past a star, jumps the spikes (a star above them),
    // is thrown up by a spring (a star on its arc) and reaches the fish; moving spikes stand behind the wall.
    static void Level(int number)
    {
        GameObject canvas = Obj("Canvas");
        GameObject time = Label("Time", canvas, "");
        GameObject dialog = Obj("FinishDialog");
        FinishDialogController finish = dialog.AddComponent<FinishDialogController>()
            .Set("starCountText", Label("StarCount", dialog, "").transform).Set("confetti", Obj("Confetti", dialog).transform);
        Btn("Retry", dialog, finish.RetryAction);
        Btn("Next", dialog, finish.NextAction);
        Engine.Prefab(dialog);
        // PlayManager is given the dialog template's transform, not a live copy.
        PlayManager play = Obj("PlayManager", null, "PlayManager").AddComponent<PlayManager>()
            .Set("timeText", time.transform).Set("canvas", canvas.transform).Set("finishDialog", dialog.transform)
            .Set("gameMusic", Clip("game")).Set("clickSound", Clip("click"));

        // Centred at x 20 with width 60, the ground spans x -10 to 50. With centre -0.5 and height
        // 1, its top is at y 0.
        Box("Ground", 9, 20, -0.5f, 60, 1);
        // The wall spans x -4 to -3 and y 0 to 4, standing on the ground just left of the cat's
        // start.
        Box("Wall", 10, -3.5f, 2, 1, 4);
        Box("MovingSpikes", 11, -7, 1, 1, 0.5f, true).AddComponent<SpinnerSpikesController>().Set("isVertical", true);
        Box("Star", 13, 3, 0.5f, 0.5f, 0.5f, true);
        Box("Spikes", 11, 8, 0.25f, 1, 0.5f, true);
        Box("Star", 13, 8.5f, 4.2f, 0.5f, 0.5f, true);
        // Only level 2 adds the flying fish, at x 12, between the spikes and the spring.
        if (number == 2) Box("FlyingFish", 15, 12, 0.5f, 1, 1, true);
        GameObject spring = Box("Spring", 0, 15, -0.25f, 2, 0.5f);
        spring.AddComponent<Animator>();
        spring.AddComponent<SpringController>().Set("jumpForce", 12f);
        Box("Star", 13, 19.5f, 7.5f, 0.5f, 0.5f, true);
        Box("Fish", 14, 30, 0.5f, 1, 1, true);

        GameObject cat = Box("Cat", 0, 0, 0, 1, 1);
        cat.tag = "Player";
        // Raising the unit box by 0.5 puts the cat's position at its feet: at y 0 the box spans 0
        // to 1 and rests on the ground's top.
        cat.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
        cat.AddComponent<Rigidbody2D>();
        cat.AddComponent<Animator>();
        cat.AddComponent<PlayerSound>().Set("jumpSound", Clip("jump")).Set("starSound", Clip("star")).Set("fishSound", Clip("fish"))
            .Set("springSound", Clip("spring")).Set("deadSound", Clip("dead")).Set("finishSound", Clip("finish"));
        // The three emitters are templates outside the scene; RunningDust is a live child of the
        // cat.
        cat.AddComponent<Player>().Set("onSelfDestroyEmitter", Emitter("DeathBurst")).Set("onOtherDestroyEmitter", Emitter("PickupBurst"))
            .Set("onLandDustEmitter", Emitter("LandingDust")).Set("runningDustEmitter", Obj("RunningDust", cat).AddComponent<ParticleSystem>());

        GameObject view = Obj("Camera", null, "MainCamera");
        view.AddComponent<Camera>();
        view.AddComponent<CameraController>().Set("target", cat.transform);
        view.AddComponent<RandomShake>();
        GameObject background = Obj("Background");
        background.AddComponent<SpriteRenderer>();
        background.AddComponent<BackgroundController>().Set("target", cat.transform);

        GameObject pauseMenu = Obj("PauseMenu", canvas);
        var pauseSprite = new Sprite("pause");
        Button pause = Btn("Pause", canvas);
        pause.gameObject.AddComponent<Image>().sprite = pauseSprite;
        PauseButton pauseButton = pause.gameObject.AddComponent<PauseButton>()
            .Set("pauseSprite", pauseSprite).Set("playSprite", new Sprite("play")).Set("pauseMenu", pauseMenu);
        pause.onClick.AddListener(pauseButton.TogglePause);
        Btn("Resume", pauseMenu, pauseButton.TogglePause);
        Btn("Retry", pauseMenu, play.Restart);
        Btn("Menu", pauseMenu, play.GoToMenu);
        Button flying = Btn("Flying cat", canvas);
        flying.gameObject.AddComponent<Animator>();
        flying.onClick.AddListener(flying.gameObject.AddComponent<InvokeFlyingCatButton>().UseFlyingCat);

        if (number == 1)
        {
            GameObject box = Label("Tutorial", canvas, "");
            Btn("OK", box, box.AddComponent<TutorialOkButton>().OkButtonClick, play.TogglePause);
            box.SetActive(false);
            TutorialManager tutorial = Obj("TutorialManager").AddComponent<TutorialManager>().Set("dialogBox", box.transform);
            // These are the x positions of the five trigger columns, given to trigger1 through
            // trigger5 in this order; a sixth entry would need a trigger6 field, or Set throws.
            float[] at = { 0, -1.35f, -2.75f, 12.75f, 26.25f };
            for (int i = 0; i < at.Length; i++)
            {
                GameObject trigger = Obj("TutorialTrigger");
                // Centred at y 5 and 10 high, each column spans y 0 to 10, with its 0.3 width
                // centred on its x.
                trigger.transform.position = new Vector3(at[i], 5);
                BoxCollider2D area = trigger.AddComponent<BoxCollider2D>();
                area.size = new Vector2(0.3f, 10);
                area.isTrigger = true;
                tutorial.Set("trigger" + (i + 1), trigger.AddComponent<TutorialTrigger>());
            }
        }
    }
}

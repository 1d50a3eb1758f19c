// The start: plays Unity's part for the game's scripts. It builds each scene's objects with the inspector's
// values, runs the frames through the engine stand-in, and reads what a player does, a line at a time:
// a button's handler with its argument ("SelectCar 3"), a slider moved ("ChangeVolume 0.5"), "Escape",
// "press Left" / "release Left", "wait 2" (seconds). After each line it prints what changed on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CnControls;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Seconds per simulated frame: "wait 2" steps about 60 frames, and every line then runs one
    /// more Step.
    /// </summary>
    public const float FrameLength = 1f / 30;
    // The handlers that the scenes' buttons call; TestUnlock and UnlockCars are no button's.
    const string buttons = "LoadMenu ToDo DoThis LdLevel SelectCar BuyOption SelectColor SelectGameMode ExitApp ShareApp Rate "
        + "SwitchMusic SetSound SwitchCameraLevel SwitchCameraView SwitchShadows openLadaSedan unlockLadaSedan CheckoutXAVTORALLY AdCNT "
        + "AddScores DriftTaskDoneAction MenuActions StringToDo DoString ResetCar PauseMenu tutorialPause tutorialResume";
    // The menu's sliders: the handler each calls, and its highest value.
    static readonly Dictionary<string, (string handler, int max)> sliders = new Dictionary<string, (string, int)>
    {
        // Keyed by the slider's object name, which is also the word typed; BuildMenu uses max as
        // maxValue, and the slider clamps the typed value, though the handler still gets the typed
        // text.
        ["GraphicsSlider"] = ("SwitchShadows", 5), ["ChangeVolume"] = ("SwitchMusic", 1), ["SoundSlider"] = ("SetSound", 1),
        ["ChangeCamera"] = ("SwitchCameraLevel", 3), ["ChangeView"] = ("SwitchCameraView", 1),
    };
    // Their buttons call openLadaSedan, not SelectCar.
    static readonly int[] ladaCars = { 2, 5, 14 };
    /// <summary>
    /// Also the names that press and release pass to CnInputManager.
    /// </summary>
    static readonly string[] controls = { "Left", "Right", "Throttle", "Brake", "Clutch", "Handbrake" };

    /// <summary>
    /// The current scene's MainMenuScript or GameScript, replaced by each Build; Click invokes
    /// handlers on it.
    /// </summary>
    public MonoBehaviour script;
    readonly TextWriter output;
    readonly GameObject[] carPrefabs;
    /// <summary>
    /// Kept across loads: Build puts its object back after the scene is cleared, so its ad count
    /// carries on.
    /// </summary>
    ADScript ads;
    /// <summary>
    /// Last printed text of each screen entry; Show prints only what differs from it.
    /// </summary>
    Dictionary<string, string> shown = new Dictionary<string, string>();

    public Host(TextWriter output)
    {
        // Keeps float.Parse("0.5") and printed numbers on a dot whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        this.output = Engine.output = output;
        // Prefabs Car0..Car16, one per car number; they are made before the Clear below, which
        // drops them from the scene, so Find and Show never see them.
        carPrefabs = Enumerable.Range(0, 17).Select(i => new GameObject("Car" + i) { tag = "CarGO" }).ToArray();
        foreach (var prefab in carPrefabs)
            prefab.AddComponent<Car>();
        Engine.scene.Clear();
        // Engine's statics outlive a Host, so each new one (one per test) resets them.
        Engine.later.Clear();
        Engine.quit = false;
        // Scene 0 is the menu and 1 to 25 the levels; LoadLevel logs any other index.
        Engine.sceneCount = 26;
        Engine.buildScene = Build;
        // LoadLevel only records the index: Step's first frame builds the menu on the empty scene,
        // and its second runs the menu's Start.
        Application.LoadLevel(0);
        Step();
        Show();
    }

    public static void Main()
    {
        var host = new Host(Console.Out);
        string line;
        // Piped input is echoed so the transcript shows each line above the changes it made.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
                Console.WriteLine(line);
            host.Send(line);
        }
    }

    public void Send(string line)
    {
        // Only the first two words count; arg is null when none is typed.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : null;
        try
        {
            if (words.Length == 0)
                return;
            if (words[0] == "wait")
                for (float waited = 0; waited < float.Parse(arg); waited += FrameLength)
                    Step();
            else if (words[0] == "Escape")
                Input.keysUp.Add(KeyCode.Escape);
            else if (words[0] == "press")
                CnInputManager.Press(arg);
            else if (words[0] == "release")
                CnInputManager.Release(arg);
            else
                Click(words[0], arg);
            // One frame after every line lets Update react and runs any load it asked for before
            // the screen is printed.
            Step();
        }
        catch (Exception e)
        {
            // Reflection wraps a handler's exception; the inner one is logged, and the screen is
            // still printed.
            e = e is TargetInvocationException ? e.InnerException : e;
            Debug.Log(e.GetType().Name + ": " + e.Message);
        }
        Show();
    }

    void Click(string handler, string arg)
    {
        // Find sees only active objects, so a hidden slider's name falls through to the handler
        // lookup.
        var slider = GameObject.Find(handler)?.GetComponent<Slider>();
        if (slider && sliders.ContainsKey(handler))
        {
            slider.value = float.Parse(arg);
            handler = sliders[handler].handler;
        }
        var method = script.GetType().GetMethod(handler);
        if (method == null || !buttons.Split(' ').Contains(handler))
            Debug.Log("No button calls " + handler + " here");
        else if (!Usable(handler, arg))
            Debug.Log("The button for " + handler + " " + arg + " is not usable");
        else
            method.Invoke(script, method.GetParameters().Select(p => Convert.ChangeType(arg, p.ParameterType)).ToArray());
    }

    // A button that is not usable can't be pressed.
    bool Usable(string handler, string arg)
    {
        int number = int.TryParse(arg, out var parsed) ? parsed : 0;
        if (script is MainMenuScript menu)
        {
            if (handler == "SelectCar")
                return !ladaCars.Contains(number) && menu.carButtons[number].interactable;
            if (handler == "openLadaSedan")
                return ladaCars.Contains(number);
            if (handler == "unlockLadaSedan")
                return menu.unlockLada.enabled;
            if (handler == "SelectColor")
                return menu.colorButtons[number].interactable;
            // Levels start at 1 and buttons at 0: LdLevel 10 in drift mode (GameMode 1) checks
            // DriftLevel10, at index 9.
            if (handler == "LdLevel")
                return (PlayerPrefs.GetInt("GameMode") == 1 ? menu.driftLevelButtons : menu.levelButtons)[number - 1].interactable;
            return true;
        }
        var game = script as GameScript;
        // In a level only the Next and Resume arguments are checked, whatever the handler; Next
        // must also be visible.
        if (arg == "Next")
            return game.nextLvl.interactable && game.nextLvl.gameObject.activeSelf;
        if (arg == "Resume")
            return game.resumeLVL.interactable;
        return true;
    }

    /// <summary>
    /// A frame ending in a load builds the new scene but runs none of it, so frames go on until one
    /// ends without a load.
    /// </summary>
    void Step()
    {
        while (Engine.Frame(FrameLength))
        {
        }
    }

    void Build(int level)
    {
        // Keeps only saved-pref entries, so the new scene's objects all print as new while
        // unchanged prefs don't repeat.
        shown = shown.Where(entry => entry.Key.StartsWith("saved ")).ToDictionary(entry => entry.Key, entry => entry.Value);
        if (ads)
            Engine.scene.Add(ads.gameObject);
        else
            ads = new GameObject("ADScript").AddComponent<ADScript>();
        Application.loadedLevelName = level == 0 ? "MainMenu" : "Level" + level;
        if (level == 0)
            BuildMenu();
        else
            BuildLevel(level);
    }

    /// <summary>
    /// Fills the menu script's fields as the inspector would: the state before the menu's Start,
    /// which the tests show it changes from the saved prefs.
    /// </summary>
    void BuildMenu()
    {
        var menu = new GameObject("MainMenu").AddComponent<MainMenuScript>();
        script = menu;
        menu.loading = Make<Canvas>("Loading", false);
        menu.unlockLada = Make<Canvas>("UnlockLada", false);
        menu.rateCanvas = Make<Canvas>("RateCanvas", false);
        menu.sureString = Make<Text>("SureString");
        // One button per car prefab, each also carrying the lock Text and the selection Image;
        // both fields share one array.
        menu.carButtons = menu.carsButtons = Many<Button>("Car", 0, carPrefabs.Length);
        menu.carUnlockText = menu.carButtons.Select(button => button.gameObject.AddComponent<Text>()).ToArray();
        menu.selectedCarImage = menu.carButtons.Select(button => button.gameObject.AddComponent<Image>()).ToArray();
        menu.levelButtons = Many<Button>("Level", 1, 25);
        menu.driftLevelButtons = Many<Button>("DriftLevel", 1, 10);
        menu.colorButtons = Many<Button>("Color", 0, 8);
        menu.selectedColorImage = menu.colorButtons.Select(button => button.gameObject.AddComponent<Image>()).ToArray();
        // Colours 0 to 3 start usable, with colour 0 marked.
        for (int i = 0; i < menu.colorButtons.Length; i++)
        {
            menu.colorButtons[i].interactable = i < 4;
            menu.selectedColorImage[i].enabled = i == 0;
        }
        for (int i = 0; i < menu.carButtons.Length; i++)
        {
            menu.carButtons[i].interactable = false;
            menu.carUnlockText[i].text = "Locked";
            menu.selectedCarImage[i].enabled = false;
        }
        menu.priceOfAll = Make<Text>("PriceOfAll");
        menu.priceOfCars = Make<Text>("PriceOfCars");
        menu.priceOfLevels = Make<Text>("PriceOfLevels");
        menu.priceOfColors = Make<Text>("PriceOfColors");
        foreach (var slider in sliders)
            Make<Slider>(slider.Key).maxValue = slider.Value.max;
        Make<AudioSource>("Music").gameObject.AddComponent<MusicScript>();
    }

    /// <summary>
    /// Every level gets the same goals and timers; the number only switches the tutorial (1), the
    /// drift car to open (2), the car to open (3) and the rate prompt (4).
    /// </summary>
    void BuildLevel(int level)
    {
        var game = new GameObject("GameScript").AddComponent<GameScript>();
        script = game;
        game.tasksToWin = 3;
        game.totalTasks = 5;
        game.scoresToWin = 300;
        game.tasksTime = 2;
        game.driftLevelTime = 30;
        game.tutorial = level == 1;
        game.rate = level == 4;
        game.openCar = level == 3;
        // An index into OwnedCars: winning level 3 turns "10000000000000000" into
        // "10010000000000000".
        game.carToOpen = 3;
        game.openDriftCar = level == 2;
        game.driftCarToOpen = 4;
        game.carPrefab = carPrefabs;
        game.startPosition = new GameObject("StartPosition").transform;
        game.startPosition.position = new Vector3(0, 0.5f, 0);
        game.pauseCanvas = Make<Canvas>("PauseCanvas", false);
        game.rateCanvas = Make<Canvas>("RateCanvas", false);
        game.tasksCanvas = Make<Canvas>("TasksCanvas", false);
        game.loadingCanvas = Make<Canvas>("Loading", false);
        game.checkGarage = Make<Canvas>("CheckGarage", false);
        game.restartLvl = Make<Button>("Restart");
        game.resumeLVL = Make<Button>("Resume");
        game.nextLvl = Make<Button>("Next");
        game.nextLvl.interactable = false;
        game.levelText = Make<Text>("LevelText");
        game.progressText = Make<Text>("ProgressText");
        game.sureText = Make<Text>("SureText");
        game.tempScore = Make<Text>("TaskScore");
        game.pressedButton = new Color(1, 0.5f, 0);
        game.freeButton = new Color(1, 1, 1);
        foreach (var control in controls)
            Make<Image>(control);
        Make<Text>("SlideScoresGO").text = "Slide scores";
        new GameObject("DriftScores").AddComponent<DriftScoreScript>().gameScript = game;
        new GameObject("Camera").AddComponent<SmoothFollow>();
    }

    /// <summary>
    /// A new GameObject joins Engine.scene at once, so the order of Make calls is the order Show
    /// lists objects in.
    /// </summary>
    static T Make<T>(string name, bool enabled = true) where T : Behaviour, new()
    {
        var component = new GameObject(name).AddComponent<T>();
        component.enabled = enabled;
        return component;
    }

    static T[] Many<T>(string name, int first, int count) where T : Behaviour, new()
    {
        return Enumerable.Range(first, count).Select(i => Make<T>(name + i)).ToArray();
    }

    /// <summary>
    /// Builds the whole screen, prints the entries that are new or changed since the last Show,
    /// then keeps it; an entry that vanishes prints nothing.
    /// </summary>
    void Show()
    {
        var screen = new Dictionary<string, string>
        {
            ["Level loaded"] = Application.loadedLevel + " " + Application.loadedLevelName,
            ["Time scale"] = Time.timeScale.ToString(),
            ["Sound volume"] = AudioListener.volume.ToString(),
            ["Quality level"] = QualitySettings.level.ToString(),
        };
        foreach (var gameObject in Engine.scene)
        {
            var parts = gameObject.components.Select(Describe).Where(part => part != null).ToList();
            if (!gameObject.activeSelf)
                parts.Insert(0, "hidden");
            if (parts.Count > 0)
                screen[gameObject.name] = string.Join(", ", parts);
        }
        foreach (var saved in PlayerPrefs.saved)
            screen["saved " + saved.Key] = saved.Value.ToString();
        foreach (var entry in screen)
            if (!shown.TryGetValue(entry.Key, out var before) || before != entry.Value)
                output.WriteLine("  " + entry.Key + ": " + entry.Value);
        shown = screen;
    }

    /// <summary>
    /// Null for components the screen ignores, such as scripts and the bare Transform; the car and
    /// camera report their place and turn.
    /// </summary>
    static string Describe(Component component)
    {
        switch (component)
        {
            case Canvas canvas: return canvas.enabled ? "shown" : "hidden";
            case Button button: return button.interactable ? "usable" : "not usable";
            case Text text: return text.enabled ? "\"" + text.text + "\"" : "text hidden";
            case Image image: return image.enabled ? "image " + image.color : "image off";
            case Slider slider: return "slider at " + slider.value;
            case AudioSource music: return "music volume " + music.volume;
            case Car _:
            case SmoothFollow _: return "at " + component.transform.position + " turned " + component.transform.rotation.eulerAngles;
            default: return null;
        }
    }
}

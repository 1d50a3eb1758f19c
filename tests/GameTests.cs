/*
 * Drives the game through Host with typed lines and checks the saved PlayerPrefs, the current
 * scene script's fields and the printed screen. Engine, PlayerPrefs, OpenIAB and the event hooks
 * are static, so parallel runs are disabled and each test's constructor clears them before the
 * Host is made. Prefs or a store set before the first Play imitate a phone that has played or
 * bought before.
 */
using System.IO;
using System.Linq;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is a phone with nothing saved and no store (nor a menu of an earlier test listening to it); it starts the game through the host and types lines.
public class GameTests
{
    /// <summary>
    /// Takes everything the Host prints, Debug.Log lines with their "&gt; " included, so tests can
    /// look for logged calls such as an ad or an opened page.
    /// </summary>
    readonly StringWriter screen = new StringWriter();
    Host host;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        OpenIAB.store = null;
        OpenIAB.payable.Clear();
        OpenIABEventManager.billingSupportedEvent = null;
        OpenIABEventManager.queryInventorySucceededEvent = null;
        OpenIABEventManager.purchaseSucceededEvent = null;
    }

    void Play(params string[] lines)
    {
        // The Host, and with it the menu's Start, comes at the first Play, after anything a test
        // saved or put in the store; Play() with no lines only starts the game.
        host ??= new Host(screen);
        foreach (var line in lines)
            host.Send(line);
    }

    /// <summary>
    /// These cast the current scene script; after a level load Menu no longer works, so a test that
    /// needs the old menu keeps it in a local first.
    /// </summary>
    MainMenuScript Menu { get { return (MainMenuScript)host.script; } }
    GameScript Game { get { return (GameScript)host.script; } }
    /// <summary>
    /// The stored value as text; a key never saved throws.
    /// </summary>
    static string Saved(string key) { return PlayerPrefs.saved[key].ToString(); }
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    [Fact]
    public void FirstRunSavesAndShowsTheDefaults()
    {
        Play();
        // A fresh start saves every setting: OwnedCars has one digit per car (17), OpenedLevels
        // one per level (25), OpenedDriftLevels one per drift level (10), each with only the first
        // open.
        Assert.Equal("ALL=0 CameraLevel=2 CameraView=1 CARS=0 COLORS=0 GameMode=0 LEVELS=0 OpenedDriftLevels=1000000000 "
            + "OpenedLevels=1000000000000000000000000 OwnedCars=10000000000000000 SelectedCar=0 SelectedColor=0 Shadows=1 Sound=1 Volume=0.9",
            string.Join(" ", PlayerPrefs.saved.Select(pref => pref.Key + "=" + pref.Value)));
        Assert.True(Menu.carButtons[0].interactable && !Menu.carUnlockText[0].enabled && Menu.selectedCarImage[0].enabled);
        Assert.True(!Menu.carButtons[1].interactable && Menu.carUnlockText[1].enabled);
        Assert.True(Menu.levelButtons[0].interactable && !Menu.levelButtons[1].interactable && !Menu.driftLevelButtons[1].interactable);
        Assert.Equal(0.9f, Find<Slider>("ChangeVolume").value);
        Assert.Equal(2, Find<Slider>("ChangeCamera").value);
    }

    [Fact]
    public void LaterStartRestoresAndPadsShortSavedStrings()
    {
        // Short strings are padded with 0s to full length: "1001" gains thirteen 0s, so car 3 is
        // owned and selectable.
        PlayerPrefs.SetString("OwnedCars", "1001");
        PlayerPrefs.SetString("OpenedLevels", "11");
        PlayerPrefs.SetString("OpenedDriftLevels", "1");
        PlayerPrefs.SetInt("SelectedCar", 3);
        PlayerPrefs.SetInt("Shadows", 2);
        PlayerPrefs.SetFloat("Volume", 0.4f);
        Play();
        Assert.Equal("10010000000000000", Saved("OwnedCars"));
        Assert.Equal("1100000000000000000000000", Saved("OpenedLevels"));
        Assert.Equal("1000000000", Saved("OpenedDriftLevels"));
        Assert.True(Menu.carButtons[3].interactable && !Menu.carUnlockText[3].enabled && Menu.selectedCarImage[3].enabled);
        Assert.True(Menu.levelButtons[1].interactable && !Menu.levelButtons[2].interactable);
        Assert.Equal(2, Find<Slider>("GraphicsSlider").value);
        Assert.Equal(0.4f, Find<AudioSource>("Music").volume);
    }

    [Fact]
    public void LaterStartUnlocksPacksBoughtBefore()
    {
        // An ALL pack saved before opens everything at the next start and removes ads: three AdCNT
        // clicks, the third of which would show an ad, show none.
        PlayerPrefs.SetInt("ALL", 3);
        Play("AdCNT", "AdCNT", "AdCNT");
        Assert.True(Menu.carButtons.All(button => button.interactable) && Menu.colorButtons.All(button => button.interactable));
        Assert.True(Menu.levelButtons.All(button => button.interactable) && Menu.driftLevelButtons.All(button => button.interactable));
        Assert.DoesNotContain("Interstitial ad shown", screen.ToString());
    }

    [Fact]
    public void StoreOfATestShowsPricesRestoresOwnedPacksAndSellsOne()
    {
        // The store holds a cars purchase and four prices, and only the levels SKU can be paid;
        // "wait 0.1" lets the store events queued in Engine.later arrive.
        OpenIAB.store = new Inventory { purchases = { new Purchase { Sku = "cars" } } };
        foreach (var sku in new[] { "all", "cars", "levels", "colors" })
            OpenIAB.store.details[sku] = new SkuDetails { Price = sku + " $1" };
        OpenIAB.payable.Add("levels");
        Play("wait 0.1");
        Assert.Equal("all $1", Menu.priceOfAll.text);
        Assert.Equal("colors $1", Menu.priceOfColors.text);
        Assert.True(Menu.carButtons[16].interactable);
        Assert.False(Menu.levelButtons[24].interactable);
        // BuyOption 3 buys levels, opening every gymkhana and drift level; BuyOption 4 asks for
        // colours, which cannot be paid, so no colour opens.
        Play("BuyOption 3", "BuyOption 4");
        Assert.True(Menu.levelButtons[24].interactable && Menu.driftLevelButtons[9].interactable);
        Assert.False(Menu.colorButtons[7].interactable);
        Assert.Equal("1", Saved("LEVELS"));
    }

    [Fact]
    public void WithoutAStoreNothingIsBought()
    {
        // With no store, init, queries and purchases only log, so no pack is saved, nothing opens
        // and no price is shown.
        Play("BuyOption 1", "BuyOption 2", "BuyOption 3", "BuyOption 4", "wait 0.1");
        Assert.Equal("0", Saved("ALL"));
        Assert.False(Menu.carButtons[1].interactable || Menu.colorButtons[7].interactable || Menu.levelButtons[1].interactable);
        Assert.Equal("", Menu.priceOfAll.text);
    }

    [Fact]
    public void TestUnlockIsNoButtonsButATestMayCallIt()
    {
        // Typed, these two are refused as no button's, so nothing opens; called from code,
        // TestUnlock(2) opens all seventeen cars.
        Play("TestUnlock 1", "UnlockCars");
        Assert.Equal("0", Saved("ALL"));
        Assert.False(Menu.carButtons[1].interactable);
        Menu.TestUnlock(2);
        Assert.True(Menu.carButtons[1].interactable);
        Assert.Equal("11111111111111111", Saved("OwnedCars"));
    }

    [Fact]
    public void ChoosingCarColourAndModeIsSavedAndMarked()
    {
        PlayerPrefs.SetString("OwnedCars", "11");
        // Car 4 is not owned and colour 6 is closed, so the last two clicks are refused and the
        // selection stays at car 1, colour 3.
        Play("SelectCar 1", "SelectColor 3", "SelectGameMode 1", "SelectCar 4", "SelectColor 6");
        Assert.True(Menu.selectedCarImage[1].enabled && !Menu.selectedCarImage[0].enabled);
        Assert.True(Menu.selectedColorImage[3].enabled && !Menu.selectedColorImage[0].enabled);
        Assert.Equal("1 3 1", Saved("SelectedCar") + " " + Saved("SelectedColor") + " " + Saved("GameMode"));
    }

    [Fact]
    public void LdLevelShowsLoadingCountsAnAdAndLoadsTheLevel()
    {
        // Level 2 is locked, so the first line is refused; the menu is kept before level 1 loads,
        // by which time its Loading canvas has been shown and the load counted once for ads.
        Play("LdLevel 2");
        var menu = Menu;
        Play("LdLevel 1");
        Assert.True(menu.loading.enabled);
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(1, Object.FindObjectOfType<ADScript>().count);
    }

    [Fact]
    public void SharingUnlocksTheThreeFreeCars()
    {
        // A share car's button only shows the unlock canvas; unlockLadaSedan owns cars 2, 5 and 14
        // at once, putting 1s at positions 0, 2, 5 and 14, and the next openLadaSedan selects its
        // car.
        Play("openLadaSedan 5");
        Assert.True(Menu.unlockLada.enabled);
        Assert.Equal("0", Saved("SelectedCar"));
        Play("unlockLadaSedan", "openLadaSedan 14");
        Assert.Equal("10100100000000100", Saved("OwnedCars"));
        Assert.Equal("14", Saved("SelectedCar"));
        Assert.Contains("starts setAction", screen.ToString());
    }

    [Fact]
    public void ShareAppStartsTheShareIntent()
    {
        Play("ShareApp");
        Assert.Contains("currentActivity starts setAction(android.content.Intent.ACTION_SEND) setType(text/plain) "
            + "putExtra(android.content.Intent.EXTRA_SUBJECT, SUBJECT) putExtra(android.content.Intent.EXTRA_TEXT, Check out X-Avto Drift", screen.ToString());
    }

    [Fact]
    public void RateNowLaterOrNever()
    {
        // Rate 3 marks the game rated without opening anything; after Rate 2 and Rate 1,
        // GamesToRate is 4 and the store page has been opened.
        Play("Rate 3");
        Assert.Equal("1", Saved("Rated"));
        Assert.DoesNotContain("> Opened", screen.ToString());
        Play("Rate 2", "Rate 1");
        Assert.Equal("4", Saved("GamesToRate"));
        Assert.Contains("> Opened market://details?id=com.Cyrevan.XavtoDrift", screen.ToString());
    }

    [Fact]
    public void SettingsAreAppliedAndSaved()
    {
        // Each slider line moves the slider and calls its handler: the music takes 0.5, sound 0
        // mutes the listener, quality is set to 3, and each setting is saved.
        Play("ChangeVolume 0.5", "SoundSlider 0", "ChangeCamera 1", "ChangeView 0", "GraphicsSlider 3");
        Assert.Equal(0.5f, Find<AudioSource>("Music").volume);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(3, QualitySettings.level);
        Assert.Equal("0.5 0 1 0 3", Saved("Volume") + " " + Saved("Sound") + " " + Saved("CameraLevel") + " " + Saved("CameraView") + " " + Saved("Shadows"));
    }

    [Fact]
    public void ExitAsksThenQuits()
    {
        Play("DoThis", "ToDo Exit");
        Assert.Equal("Exit", Menu.sureString.text);
        Assert.False(Engine.quit);
        Play("DoThis");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ExitAppQuits()
    {
        Play("ExitApp");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void CheckoutOpensXAvtoRallysPage()
    {
        Play("CheckoutXAVTORALLY");
        Assert.Contains("> Opened https://play.google.com/store/apps/details?id=com.Cyrevan.XAvtoRally", screen.ToString());
    }

    [Fact]
    public void EveryThirdCountShowsAnAd()
    {
        Play("AdCNT", "AdCNT");
        Assert.DoesNotContain("Interstitial ad shown", screen.ToString());
        Play("AdCNT");
        Assert.Contains("Interstitial ad shown", screen.ToString());
    }

    [Fact]
    public void LoadMenuRecordsTheMenuName()
    {
        Play("LoadMenu Settings");
        Assert.Equal("Settings", Menu.menuString);
    }

    [Fact]
    public void LevelStartSpawnsTheCarFollowedAtTheSavedCamera()
    {
        PlayerPrefs.SetString("OwnedCars", "11");
        PlayerPrefs.SetString("OpenedLevels", "111");
        // Car 1 is cloned at the start position, and the camera at the default level 2 with view 0
        // snaps 6 behind and 2.5 above it; the gymkhana text shows tasksToWin 3 and totalTasks 5,
        // and muting carries into the level.
        Play("SelectCar 1", "ChangeView 0", "SoundSlider 0", "LdLevel 2");
        var car = GameObject.FindGameObjectWithTag("CarGO");
        Assert.Equal("Car1(Clone)", car.name);
        Assert.Equal("(0.0, 0.5, 0.0)", car.transform.position.ToString());
        Assert.Equal("(0.0, 3.0, -6.0)", Object.FindObjectOfType<SmoothFollow>().transform.position.ToString());
        Assert.Equal("Level2", Game.levelText.text);
        Assert.Equal("Done 0 of 3 goal is 5", Game.progressText.text);
        Assert.False(GameObject.Find("SlideScoresGO"));
        Assert.True(Game.nextLvl.interactable);
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void DriftLevelStartShowsScoresAndHidesNextPastLevelNine()
    {
        // A saved LEVELS pack opens every drift level, so drift level 10 loads; its text shows the
        // scoresToWin goal of 300, and Next is hidden.
        PlayerPrefs.SetInt("LEVELS", 1);
        Play("SelectGameMode 1", "LdLevel 10");
        Assert.Equal("Scores: 0\n Goal: 300", Game.progressText.text);
        Assert.True(GameObject.Find("SlideScoresGO"));
        Assert.False(Game.nextLvl.gameObject.activeSelf);
    }

    [Fact]
    public void GymkhanaTasksWinTheLevelAndOpenItsCar()
    {
        PlayerPrefs.SetString("OpenedLevels", "111");
        // The first task shows the tasks canvas as 1 of totalTasks 5 for tasksTime 2 s; the third
        // reaches tasksToWin 3, pauses the game and owns car 3; exiting then shows level 4 open
        // but not 5.
        Play("LdLevel 3", "AddScores");
        Assert.True(Game.tasksCanvas.enabled);
        Assert.Equal("1/5", Game.tempScore.text);
        Play("wait 2.5");
        Assert.False(Game.tasksCanvas.enabled);
        Play("AddScores", "AddScores");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Game.pauseCanvas.enabled && Game.checkGarage.enabled && Game.nextLvl.interactable);
        Assert.Equal("10010000000000000", Saved("OwnedCars"));
        Play("StringToDo Exit", "DoString");
        Assert.True(Menu.levelButtons[3].interactable && !Menu.levelButtons[4].interactable && Menu.carButtons[3].interactable);
    }

    [Fact]
    public void ALevelIsWonOnceAndOpensOnlyItsNextLevel()
    {
        PlayerPrefs.SetString("OpenedLevels", "11");
        // The fourth AddScores, after Resume, does not win again: only level 3 (index 2) is
        // opened, and the game keeps running.
        Play("LdLevel 2", "AddScores", "AddScores", "AddScores", "MenuActions Resume", "AddScores");
        Assert.Equal("1110000000000000000000000", Saved("OpenedLevels"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(Game.pauseCanvas.enabled);
    }

    [Fact]
    public void AnOwnedCarIsNotOpenedAgain()
    {
        PlayerPrefs.SetString("OpenedLevels", "111");
        PlayerPrefs.SetString("OwnedCars", "10010000000000000");
        // Car 3 is already owned, so winning shows no garage prompt and leaves OwnedCars as it
        // was.
        Play("LdLevel 3", "AddScores", "AddScores", "AddScores");
        Assert.False(Game.checkGarage.enabled);
        Assert.Equal("10010000000000000", Saved("OwnedCars"));
    }

    [Fact]
    public void ARatingLevelShowsTheRateCanvas()
    {
        PlayerPrefs.SetString("OpenedLevels", "1111");
        // Level 4 is the rating level: its win shows the rate canvas in place of the pause canvas.
        Play("LdLevel 4", "AddScores", "AddScores", "AddScores");
        Assert.True(Game.rateCanvas.enabled);
        Assert.False(Game.pauseCanvas.enabled);
    }

    [Fact]
    public void DriftStageOverItsGoalOpensTheNextLevelAndCar()
    {
        PlayerPrefs.SetString("OpenedDriftLevels", "11");
        // The three scoring lines reach the 300 goal; the stage still ends only when driftTimer
        // passes driftLevelTime 30, after the 29 s wait but within the next 1.5 s, then opens
        // drift level 3 (index 2) and drift car 4 (index 4).
        Play("SelectGameMode 1", "LdLevel 2", "AddScores", "DriftTaskDoneAction", "AddScores");
        Assert.Equal("Scores: 300\n Goal: 300", Game.progressText.text);
        Play("wait 29");
        Assert.Equal(1, Time.timeScale);
        Play("wait 1.5");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Game.pauseCanvas.enabled && Game.checkGarage.enabled && Game.nextLvl.interactable && !Game.resumeLVL.interactable);
        Assert.Equal("1110000000", Saved("OpenedDriftLevels"));
        Assert.Equal("10001000000000000", Saved("OwnedCars"));
    }

    [Fact]
    public void DriftStageUnderItsGoalOpensNothing()
    {
        PlayerPrefs.SetString("OpenedDriftLevels", "11");
        // One AddScores stays under the goal, so the stage's end after 30 s pauses the game but
        // opens nothing.
        Play("SelectGameMode 1", "LdLevel 2", "AddScores", "wait 31");
        Assert.True(Game.pauseCanvas.enabled);
        Assert.False(Game.nextLvl.interactable || Game.checkGarage.enabled);
        Assert.Equal("1100000000", Saved("OpenedDriftLevels"));
        Assert.Equal("10000000000000000", Saved("OwnedCars"));
    }

    [Fact]
    public void OnScreenControlsColourTheirKeys()
    {
        Play("LdLevel 1");
        // Each control's image takes pressedButton while held and freeButton once released, read
        // after the frame that follows each line.
        foreach (var key in new[] { "Left", "Right", "Throttle", "Brake", "Clutch", "Handbrake" })
        {
            Play("press " + key);
            Assert.Equal(Game.pressedButton, Find<Image>(key).color);
            Play("release " + key);
            Assert.Equal(Game.freeButton, Find<Image>(key).color);
        }
    }

    [Fact]
    public void BackKeyOrPauseMenuPausesAndResumeGoesOn()
    {
        PlayerPrefs.SetString("OpenedLevels", "11");
        // Escape reaches the game as a key-up in the frame after the line.
        Play("LdLevel 2", "Escape");
        Assert.True(Game.pause && Game.pauseCanvas.enabled);
        Assert.Equal(0, Time.timeScale);
        Play("MenuActions Resume");
        Assert.Equal(1, Time.timeScale);
        Play("PauseMenu");
        Assert.True(Game.pauseCanvas.enabled);
    }

    [Fact]
    public void ConfirmedStringsRestartGoOnOrExit()
    {
        PlayerPrefs.SetString("OpenedLevels", "1111");
        // In level 3, with level 4 open, the restart and Next both confirm and load; with LdLevel
        // that makes three counted loads.
        Play("LdLevel 3", "StringToDo Restart");
        Assert.Equal("Really Restart?", Game.sureText.text);
        Play("DoString", "StringToDo Next", "DoString");
        Assert.Equal(4, Application.loadedLevel);
        Assert.Equal(3, Object.FindObjectOfType<ADScript>().count);
        // From level 4 the confirm lines end on the menu, scene 0.
        Play("StringToDo Next", "DoString", "StringToDo Exit", "DoString");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void ResetCarPutsItBackOnItsWheels()
    {
        Play("LdLevel 1");
        var car = Object.FindObjectOfType<Car>().transform;
        // The car is tipped over; ResetCar lifts it by dropHeight 1, from 0.5 to 1.5, and keeps
        // only its 90° heading.
        car.rotation = Quaternion.Euler(80, 90, 30);
        Play("ResetCar");
        Assert.Equal("(0.0, 1.5, 0.0)", car.position.ToString());
        Assert.Equal("(0.0, 90.0, 0.0)", car.rotation.eulerAngles.ToString());
    }

    [Fact]
    public void TutorialStartsPausedAndIsResumedAndPaused()
    {
        // Level 1 is the tutorial: it starts paused, with time scale 0.
        Play("LdLevel 1");
        Assert.Equal(0, Time.timeScale);
        Play("tutorialResume");
        Assert.Equal(1, Time.timeScale);
        Play("tutorialPause");
        Assert.Equal(0, Time.timeScale);
    }
}

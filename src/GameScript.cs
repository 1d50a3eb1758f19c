/*
 * Runs one level of a driving game: Start restores saved car, mode, unlock and camera settings
 * from PlayerPrefs, spawns or finds the car and binds the on-screen controls. In task mode,
 * AddScores counts completed tasks and, on reaching the goal, pauses the game, saves the level
 * unlock and may grant a car. In drift mode, AddDriftScores accumulates points and EndDriftStage
 * decides the win and saves the unlock. Unlocks and owned cars are stored as strings of '0' and
 * '1', one character per entry, which are parsed into bool arrays and rebuilt after each change.
 * Menu buttons use a two-step confirm (StringToDo, then DoString) to exit, restart or load the
 * next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScript : MonoBehaviour
{
    public SmoothFollow cameraScript;

    /// <summary>
    /// Tasks completed so far; AddScores compares it with tasksToWin, while totalTasks is only
    /// displayed.
    /// </summary>
    public int tasks;
    public int tasksToWin;
    public int scoresToWin;
    public int totalTasks;
    public int scores;
    public float driftTimer;
    public float driftLevelTime;
    int selectedCar;
    public int cameraLevel;
    public int cameraView;
    public GameObject[] carPrefab;
    public Transform startPosition;
    public GameObject car;
    public bool pause;
    public bool gymkhanaWin;
    public bool driftWin;
    public Canvas pauseCanvas;
    public Canvas rateCanvas;
    public Button restartLvl;
    public Button resumeLVL;
    public Button nextLvl;
    public string toDo;
    public Text levelText;
    public Text progressText;
    public Text sureText;
    public int loadedLevelNum;
    public int levelToOpen;
    /// <summary>
    /// Unlock flags parsed from the "OpenedLevels" string, indexed by scene number; a true entry at
    /// the current scene index means this level has already been won.
    /// </summary>
    bool[] openedLevels;
    bool[] openedDriftLevels;
    string tempString;
    string levelsString;
    string driftLevelString;
    string carsString;
    bool[] ownedCars;
    public bool openCar;
    public bool openDriftCar;
    public int carToOpen;
    public int driftCarToOpen;

    /// <summary>
    /// Seconds the tasks panel has been shown; reset by AddScores and checked in Update against
    /// tasksTime.
    /// </summary>
    float timer;
    public Text tempScore;
    public float tasksTime;
    bool tasksPanel;
    public Canvas tasksCanvas;
    public Canvas loadingCanvas;
    public Canvas checkGarage;

    Image leftKey;
    Image rightKey;
    Image throttleKey;
    Image brakeKey;
    Image clutchKey;
    Image handbrakeKey;

    public Color pressedButton;
    public Color freeButton;

    Light lightGO;
    bool shadows;
    int tempInt;
    public bool rate;
    int soundValue;

    public int gameMode;
    public bool gameModeScores;
    public DriftScoreScript driftScript;
    public GameObject driftScoresGO;

    //Tutorial
    public bool tutorial;
    //Tutorial

    ADScript advertismentScript;

    void Start()
    {

        loadedLevelNum = Application.loadedLevel;



        // An absent key is written with 0 so later scenes read the same default; the value indexes
        // carPrefab.
        if (!PlayerPrefs.HasKey("SelectedCar"))
        {
            PlayerPrefs.SetInt("SelectedCar", 0);
            selectedCar = 0;
        }
        else if (PlayerPrefs.HasKey("SelectedCar"))
        {
            selectedCar = PlayerPrefs.GetInt("SelectedCar");
        }


        if (!PlayerPrefs.HasKey("GameMode"))
        {
            PlayerPrefs.SetInt("GameMode", 0);
            gameMode = 0;
        }
        else if (PlayerPrefs.HasKey("GameMode"))
        {
            gameMode = PlayerPrefs.GetInt("GameMode");
            // A mode value of 1 switches every scoring path in this class to drift points instead
            // of task counts.
            if (gameMode == 1) { gameModeScores = true; }
            else { gameModeScores = false; }
        }


        //OpenedLevels
        if (!gameModeScores)
        {
            if (!PlayerPrefs.HasKey("OpenedLevels"))
            {
                // A fresh save starts with 25 entries and only the first unlocked.
                PlayerPrefs.SetString("OpenedLevels", "1000000000000000000000000");
                openedLevels = new bool[25];
                openedLevels[0] = true;

            }
            else if (PlayerPrefs.HasKey("OpenedLevels"))
            {

                levelsString = string.Empty;
                levelsString = PlayerPrefs.GetString("OpenedLevels");
                openedLevels = new bool[levelsString.Length];
                for (int i = 0; i < levelsString.Length; i++)
                {
                    // Any character other than '0' counts as unlocked, so "1010" gives {true,
                    // false, true, false}.
                    if (levelsString[i] == '0')
                    {
                        openedLevels[i] = false;
                    }
                    else
                    {
                        openedLevels[i] = true;
                    }
                }

                // When this scene's entry is already true, the level counts as won, so AddScores
                // will not repeat the win sequence and the next-level button stays usable.
                if (loadedLevelNum < 25 && openedLevels[loadedLevelNum] == true)
                {
                    gymkhanaWin = true;
                    nextLvl.interactable = true;
                }

            }
        }
        if (gameModeScores)
        {
            if (!PlayerPrefs.HasKey("OpenedDriftLevels"))
            {
                PlayerPrefs.SetString("OpenedDriftLevels", "1000000000");
                openedDriftLevels = new bool[10];
                openedDriftLevels[0] = true;

            }
            else if (PlayerPrefs.HasKey("OpenedDriftLevels"))
            {

                driftLevelString = string.Empty;
                driftLevelString = PlayerPrefs.GetString("OpenedDriftLevels");
                openedDriftLevels = new bool[driftLevelString.Length];
                for (int i = 0; i < driftLevelString.Length; i++)
                {
                    if (driftLevelString[i] == '0')
                    {
                        openedDriftLevels[i] = false;
                    }
                    else
                    {
                        openedDriftLevels[i] = true;
                    }
                }
            }
            if (gameModeScores)
            {
                print(driftLevelString);
                // Only ten drift levels are tracked, so scene indices above 9 have no next drift
                // level and the button is hidden.
                if (loadedLevelNum > 9)
                {
                    nextLvl.gameObject.SetActive(false);
                }
                else if (openedDriftLevels[loadedLevelNum] == true)
                {
                    driftWin = true;
                    nextLvl.interactable = true;
                }
            }
        }

        // A car tagged CarGO already in the scene is reused; otherwise the saved car prefab is
        // spawned at the start point.
        car = GameObject.FindGameObjectWithTag("CarGO");//находим машину
        if (!car)
        {
            car = Instantiate(carPrefab[selectedCar], startPosition.position, startPosition.rotation) as GameObject;

        }

        levelText.text = Application.loadedLevelName;
        //If Drift game mode is on
        if (gameModeScores)
        {
            driftScoresGO = GameObject.Find("SlideScoresGO");
            driftScript = GameObject.Find("DriftScores").GetComponent<DriftScoreScript>();
            progressText.text = "Scores: " + 0 + "\n Goal: " + scoresToWin;
            driftScoresGO.SetActive(true);
        }
        else
        {
            driftScoresGO = GameObject.Find("SlideScoresGO");
            if (driftScoresGO)
            {
                driftScoresGO.SetActive(false);
            }
            progressText.text = "Done " + tasks + " of " + tasksToWin + " goal is " + totalTasks;
        }

        // Runs after the car is found or spawned, so the car is already in the scene when
        // GetTarget is called.
        cameraScript = FindObjectOfType(typeof(SmoothFollow)) as SmoothFollow;
        cameraScript.GetTarget();
    

        if (!PlayerPrefs.HasKey("CameraLevel"))//есть сохраненный уровень bumperView
        {
            PlayerPrefs.SetInt("CameraLevel", 0);//если нет, то ставим ноль (Default)
            cameraLevel = 0;
        }
        else if (PlayerPrefs.HasKey("CameraLevel"))
        {
            cameraLevel = PlayerPrefs.GetInt("CameraLevel");
        }

        if (!PlayerPrefs.HasKey("CameraView"))//есть сохраненный вид камера анимация
        {
            PlayerPrefs.SetInt("CameraView", 0);//если нет, то ставим ноль (Default)
            cameraView = 0;
        }
        else if (PlayerPrefs.HasKey("CameraView"))
        {
            cameraView = PlayerPrefs.GetInt("CameraView");
        }

        cameraScript.SetLevel(cameraLevel);//устанавливаем сохраненную камеру bumperView
        cameraScript.SetView(cameraView);//устанавливаем сохраненный вид камера анимация
        // Time.timeScale is static and survives scene loads, so a scene loaded from a paused menu
        // would otherwise start frozen.
        Time.timeScale = 1;

        // GetInt returns 0 for a missing key, so audio stays muted until a "Sound" value has been
        // saved.
        soundValue = PlayerPrefs.GetInt("Sound");
        AudioListener.volume = soundValue;


        leftKey = GameObject.Find("Left").GetComponent<Image>();
        rightKey = GameObject.Find("Right").GetComponent<Image>();
        throttleKey = GameObject.Find("Throttle").GetComponent<Image>();
        brakeKey = GameObject.Find("Brake").GetComponent<Image>();
        clutchKey = GameObject.Find("Clutch").GetComponent<Image>();
        handbrakeKey = GameObject.Find("Handbrake").GetComponent<Image>();

        //Tutorial
        if (tutorial) { Time.timeScale = 0; }
        // The Resume button is looked up by name, replacing any reference set in the inspector;
        // EndDriftStage later disables it.
        resumeLVL = GameObject.Find("Resume").GetComponent<Button>();
        //Tutorial

        advertismentScript = FindObjectOfType(typeof(ADScript)) as ADScript;

    }

    /// <summary>
    /// In task mode each call counts one task and shows the tasks panel; the call that reaches
    /// tasksToWin runs the win sequence once, e.g. with tasksToWin 3 the third call wins and later
    /// calls only update the counters. In drift mode the call is forwarded to the drift script.
    /// </summary>
    public void AddScores()
    {
        if (!gameModeScores)
        {
            tasks++;
            progressText.text = "Done " + tasks + " of " + tasksToWin + " goal is " + totalTasks;
            tempScore.text = tasks + "/" + totalTasks;
            tasksCanvas.enabled = true;
            // Restarting the timer keeps the panel visible for a full tasksTime after every task,
            // not just the first.
            timer = 0;
            tasksPanel = true;

            // gymkhanaWin guards the block so the unlock, car grant and pause happen only on the
            // first qualifying call.
            if (tasks >= tasksToWin && gymkhanaWin == false)
            {
                gymkhanaWin = true;
                pause = true;
                Time.timeScale = 0f;

                if (loadedLevelNum < 25)
                {
                    openedLevels[loadedLevelNum] = true;

                    tempString = string.Empty;

                    // Rebuilds the save string from the array; appending an int adds its digits,
                    // so {true, false, true} becomes "101".
                    for (int i = 0; i < openedLevels.Length; i++)
                    {
                        if (openedLevels[i])
                        {
                            tempString += 1;
                        }
                        else
                        {
                            tempString += 0;
                        }
                    }
                    PlayerPrefs.SetString("OpenedLevels", tempString);
                }

                // A car is granted only if an "OwnedCars" save already exists; its length defines
                // how many cars there are.
                if (openCar && PlayerPrefs.HasKey("OwnedCars"))
                {
                    tempString = string.Empty;
                    tempString = PlayerPrefs.GetString("OwnedCars");
                    ownedCars = new bool[tempString.Length];
                    for (int i = 0; i < tempString.Length; i++)
                    {
                        if (tempString[i] == '0')
                        {
                            ownedCars[i] = false;
                        }
                        else
                        {
                            ownedCars[i] = true;
                        }
                    }
                    // The garage notice appears only when the car is newly granted, not when it
                    // was already owned.
                    if (!ownedCars[carToOpen])
                    {
                        checkGarage.enabled = true;
                        ownedCars[carToOpen] = true;
                    }

                    tempString = string.Empty;

                    for (int i = 0; i < ownedCars.Length; i++)
                    {
                        if (ownedCars[i])
                        {
                            tempString += 1;
                        }
                        else
                        {
                            tempString += 0;
                        }
                    }
                    PlayerPrefs.SetString("OwnedCars", tempString);
                }



                nextLvl.interactable = true;
                pauseCanvas.enabled = true;

                // When rating is enabled and a rate canvas exists, it is shown in place of the
                // pause menu.
                if (rate && rateCanvas)
                {
                    pauseCanvas.enabled = false;
                    rateCanvas.enabled = true;
                }
            }
        }
        else
        {
            driftScript.TaskDone();
        }
    }

    void Update()
    {
        // Each control image is tinted while its virtual button is held and restored on release.
        if (CnControls.CnInputManager.GetButtonDown("Left"))
        {
            leftKey.color = pressedButton;
        }
        else if (CnControls.CnInputManager.GetButtonUp("Left"))
        {
            leftKey.color = freeButton;
        }
        if (CnControls.CnInputManager.GetButtonDown("Right"))
        {
            rightKey.color = pressedButton;
        }
        else if (CnControls.CnInputManager.GetButtonUp("Right"))
        {
            rightKey.color = freeButton;
        }
        if (CnControls.CnInputManager.GetButtonDown("Throttle"))
        {
            throttleKey.color = pressedButton;
        }
        else if (CnControls.CnInputManager.GetButtonUp("Throttle"))
        {
            throttleKey.color = freeButton;
        }
        if (CnControls.CnInputManager.GetButtonDown("Brake"))
        {
            brakeKey.color = pressedButton;
        }
        else if (CnControls.CnInputManager.GetButtonUp("Brake"))
        {
            brakeKey.color = freeButton;
        }
        if (CnControls.CnInputManager.GetButtonDown("Clutch"))
        {
            clutchKey.color = pressedButton;
        }
        else if (CnControls.CnInputManager.GetButtonUp("Clutch"))
        {
            clutchKey.color = freeButton;
        }
        if (CnControls.CnInputManager.GetButtonDown("Handbrake"))
        {
            handbrakeKey.color = pressedButton;
        }
        else if (CnControls.CnInputManager.GetButtonUp("Handbrake"))
        {
            handbrakeKey.color = freeButton;
        }
        if (tasksPanel)
        {
            // Time.deltaTime is 0 while timeScale is 0, so the tasks panel stays up during a pause
            // and resumes counting afterwards.
            timer += Time.deltaTime;
            if (timer > tasksTime)
            {
                tasksCanvas.enabled = false;
                tasksPanel = false;
            }

        }

        // Escape only opens the pause menu; it never unpauses, which is left to MenuActions.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!pause)
            {
                pause = true;
                Time.timeScale = 0f;
                pauseCanvas.enabled = true;

            }
        }
    }

    /// <summary>
    /// Ends a drift stage: freezes time, shows the pause menu with Resume disabled so the stage
    /// cannot continue, then checks the score against scoresToWin. The level unlock is saved only
    /// once per level via driftWin, but the car grant is checked on every qualifying end.
    /// </summary>
    public void EndDriftStage()
    {
        resumeLVL.interactable = false;
        pause=true;
        Time.timeScale = 0f;
        pauseCanvas.enabled = true;
        if (!driftWin && scores >= scoresToWin)
        {
            driftWin = true;

            // Scene indices 10 and above have no slot in the ten-entry drift save, so nothing is
            // recorded for them.
            if (loadedLevelNum < 10)
            {
                openedDriftLevels[loadedLevelNum] = true;

                tempString = string.Empty;

                for (int i = 0; i < openedDriftLevels.Length; i++)
                {
                    if (openedDriftLevels[i])
                    {
                        tempString += 1;
                    }
                    else
                    {
                        tempString += 0;
                    }
                }
                PlayerPrefs.SetString("OpenedDriftLevels", tempString);

                nextLvl.interactable = true;
            }
        }

        // Works like the task-mode car grant, using driftCarToOpen as the index into the
        // owned-cars flags.
        if (scores >= scoresToWin && openDriftCar && PlayerPrefs.HasKey("OwnedCars"))
        {
            tempString = string.Empty;
            tempString = PlayerPrefs.GetString("OwnedCars");
            ownedCars = new bool[tempString.Length];
            for (int i = 0; i < tempString.Length; i++)
            {
                if (tempString[i] == '0')
                {
                    ownedCars[i] = false;
                }
                else
                {
                    ownedCars[i] = true;
                }
            }
            if (!ownedCars[driftCarToOpen])
            {
                checkGarage.enabled = true;
                ownedCars[driftCarToOpen] = true;
            }

            tempString = string.Empty;

            for (int i = 0; i < ownedCars.Length; i++)
            {
                if (ownedCars[i])
                {
                    tempString += 1;
                }
                else
                {
                    tempString += 0;
                }
            }
            PlayerPrefs.SetString("OwnedCars", tempString);
        }
    }

    //methods
    public void MenuActions(string action)
    {
        // Only "Resume" is handled; it clears the pause flag, restarts time and hides the pause
        // menu.
        if (action == "Resume")
        {
            pause = false;
            Time.timeScale = 1f;
            pauseCanvas.enabled = false;
        }
 
    }

    public void StringToDo(string whatToDo)
    {
        // Stores the chosen action for DoString and fills in the confirmation prompt.
        toDo = whatToDo;
        sureText.text = "Really " + toDo + "?";
    }

    public void DoString()
    {
        // Scene 0 is loaded on exit; unlike restart and next, no call to the ad script is made
        // first.
        if (toDo == "Exit")
        {
            loadingCanvas.enabled = true;

            Application.LoadLevel(0);
        }

        if (toDo == "Restart")
        {
            loadingCanvas.enabled = true;
            advertismentScript.CountInt();
            // Reloading the current scene index runs Start again, which reapplies saved settings
            // and timeScale 1.
            Application.LoadLevel(Application.loadedLevel);
        }

        if (toDo == "Next")
        {
            loadingCanvas.enabled = true;
            advertismentScript.CountInt();
            // Relies on the next level being the next scene index in the build order.
            Application.LoadLevel(Application.loadedLevel + 1);
        }
    }

    public void ResetCar()
    {
        // Acts on the first Car object found in the scene.
        FindObjectOfType<Car>().ReDrop() ;
    }

    public void PauseMenu()
    {
        pause = true;
        Time.timeScale = 0f;
        pauseCanvas.enabled = true;
    }

    //DriftPart

    public void AddDriftScores(int driftScoresToAdd)
    {
        // Points accumulate for the whole stage and are compared with scoresToWin only in
        // EndDriftStage.
        scores += driftScoresToAdd;
        progressText.text = "Scores: " + scores + "\n Goal: " + scoresToWin;
    }

    public void DriftTaskDoneAction()
    {
        // Same forwarding as AddScores performs in drift mode.
        driftScript.TaskDone();
    }


    //Tutorial
    public void tutorialPause()
    {
        // Only time is stopped; the pause flag and pause menu are left untouched, so Escape can
        // still open the menu.
        Time.timeScale = 0;

    }
    /// <summary>
    /// Restores normal time without changing the pause flag or any canvas.
    /// </summary>
    public void tutorialResume()
    {
        Time.timeScale = 1;
    }
    //Tutorial
    //DriftPart
}

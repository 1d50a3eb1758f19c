/*
 * Runs the main menu. At Start it configures in-app billing through OpenIAB for four SKUs and
 * subscribes to its purchase, inventory and billing-support events. It then restores unlock flags,
 * the selected car, color and game mode, owned cars, opened levels, and the audio, camera and
 * graphics settings from PlayerPrefs, writing defaults where a key is missing. Car ownership and
 * level progress are stored as strings of '0'/'1' characters, one per slot, which are decoded into
 * bool arrays that set button interactability. Purchases, restored inventory and TestUnlock all
 * end in UnlockCars, UnlockLevels and UnlockColors, which rewrite both the prefs and the buttons.
 * The other public methods are UI callbacks that each persist one choice, open Android intents or
 * store pages, or call ADScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour
{
	/// <summary>
	/// Each SKU string serves as both the app-side and the store-side name in mapSku, and it is
	/// also the value compared against purchase.Sku in the event handlers.
	/// </summary>
	private const string SKU_CARS = "cars";
	private const string SKU_LEVELS = "levels";
	private const string SKU_COLORS = "colors";
	private const string SKU_ALL = "all";

	/// <summary>
	/// Passed to OpenIAB as the store key for the Google store through options.storeKeys.
	/// </summary>
	private const string googleKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	public Canvas loading;
	public Canvas unlockLada;
	bool loadLVL;
	public Button[] carButtons;
	public Text[]  carUnlockText;
	public string menuString;
	public string prevString;
	public string prePrevString;
	public Canvas[] menuCanvases;
	public bool adFree;
	public int tempInt;
	private int gamesCount;
	public int gamesToRate;
	private int selectedCar;
	private int selectedColor;
	private int gameMode;
	/// <summary>
	/// One flag per car, indexed like carButtons and carUnlockText. It is persisted under OwnedCars
	/// as a string with one character per car. Start and UnlockCars size it to 17.
	/// </summary>
	private bool[] ownedCars;
	private string tempString;
	private string levelString;
	private string driftLevelString;
	private string carsString;
	public string toDo;
	public Text sureString;
	public Button[] stageButtons;
	public Button[] levelButtons;
	public Button[] driftLevelButtons;
	public Button[] carsButtons;
	public Button[] colorButtons;
	public Image[] selectedCarImage;
	public Image[] selectedColorImage;
	public bool[] openedStages;
	public bool[] openedLevels;
	public bool[] openedDriftStages;
	public bool[] openedDriftLevels;
	public bool[] openedCars;
	private bool allUnlocked;
	private bool carsUnlocked;
	private bool levelsUnlocked;
	private bool colorsUnlocked;
	private bool rated;
	public Canvas rateCanvas;
	public int menuDepth;

	private int graphQuality;
	public Slider GraphicsSlider;
	
	public int menuLev;
	
	private MusicScript musScript;
	private Slider volumeGO;
	private Slider soundGO;
	private Slider cameraLevelGO;
	private Slider cameraViewGO;
	
	private float volume;
	private int soundValue;
	private int cameraLevel;
	private int cameraView;

	private string tempPrice;
	private string allPrice;
	private string carsPrice;
	private string levelsPrice;
	private string colorsPrice;

	public Text priceOfAll;
	public Text priceOfCars;
	public Text priceOfLevels;
	public Text priceOfColors;

	/// <summary>
	/// Looked up in Start. Before removeAds is called, it is looked up again if it is still
	/// missing.
	/// </summary>
	private ADScript advertScript;
	// Use this for initialization
	void Start()
	{
		menuDepth = 0;
		// Inventory checks may take up to 20 seconds and store discovery up to 10. The Google
		// store is the only preferred and available store, and the search strategy tries the
		// installing store first.
		var options = new OnePF.Options();
		options.checkInventoryTimeoutMs = 20000;
		options.discoveryTimeoutMs = 10000;
		options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_SKIP;
		options.prefferedStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE};
        options.availableStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE};
        options.storeKeys = new Dictionary<string, string> { { OnePF.OpenIAB_Android.STORE_GOOGLE, googleKey } };
        options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;

        // Tell OpenIAB about our mapped SKU
        OnePF.OpenIAB.mapSku(SKU_ALL, OnePF.OpenIAB_Android.STORE_GOOGLE, SKU_ALL);
        OnePF.OpenIAB.mapSku(SKU_CARS, OnePF.OpenIAB_Android.STORE_GOOGLE, SKU_CARS);
        OnePF.OpenIAB.mapSku(SKU_LEVELS, OnePF.OpenIAB_Android.STORE_GOOGLE, SKU_LEVELS);
        OnePF.OpenIAB.mapSku(SKU_COLORS, OnePF.OpenIAB_Android.STORE_GOOGLE, SKU_COLORS);
        // Init OpenIAB
        OnePF.OpenIAB.init(options);

        // Attach'n'Listen for events
        // In-app purchase completion event
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;

        // Query inventory completion event
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
        // Billing support triggers OnBillingSupported, which queries inventory. The inventory
        // success handler then fills in prices and replays owned purchases, so restored purchases
        // arrive without any user action.
        OpenIABEventManager.billingSupportedEvent += OnBillingSupported;

		// Fetched before the ALL check so that a stored full unlock can remove ads straight away.
		advertScript = FindObjectOfType<ADScript>();
		// ALL counts as bought only when the stored value is exactly 3, for example 1 or 2 leave
		// everything locked. A missing key is written as 0 and nothing is unlocked on that run.
		if(!PlayerPrefs.HasKey("ALL")){
			PlayerPrefs.SetInt("ALL", 0);
		}else if(PlayerPrefs.HasKey("ALL")){
			tempInt = PlayerPrefs.GetInt("ALL");
			if(tempInt == 3){
				allUnlocked = true;
				UnlockCars();
				UnlockColors();
				UnlockLevels();
				if(!advertScript)
					advertScript = FindObjectOfType<ADScript>();
				if(advertScript)
					advertScript.removeAds();
			}
		}
		// Unlike ALL, any nonzero value counts here. After a full unlock UnlockCars has already
		// written CARS = 1, so this block calls UnlockCars a second time with the same result.
		if(!PlayerPrefs.HasKey("CARS")){
			PlayerPrefs.SetInt("CARS", 0);
		}else if(PlayerPrefs.HasKey("CARS")){
			tempInt = PlayerPrefs.GetInt("CARS");
			if(tempInt != 0){
				carsUnlocked = true;
				UnlockCars();
			}
		}
		if(!PlayerPrefs.HasKey("LEVELS")){
			PlayerPrefs.SetInt("LEVELS", 0);
		}else if(PlayerPrefs.HasKey("LEVELS")){
			tempInt = PlayerPrefs.GetInt("LEVELS");
			if(tempInt != 0){
				levelsUnlocked = true;
				UnlockLevels();
			}
		}
		
		if(!PlayerPrefs.HasKey("COLORS")){
			PlayerPrefs.SetInt("COLORS", 0);
		}else if(PlayerPrefs.HasKey("COLORS")){
			tempInt = PlayerPrefs.GetInt("COLORS");
			if(tempInt != 0){
				colorsUnlocked = true;
				UnlockColors();
			}
		}
		
		// The Shadows key holds a QualitySettings level index, defaulting to 1. Only the branch
		// with a stored value looks up GraphicsSlider and moves it to that index.
		if(!PlayerPrefs.HasKey("Shadows")){
			PlayerPrefs.SetInt("Shadows", 1);
			graphQuality = 1;
			QualitySettings.SetQualityLevel(graphQuality, true);
		}else if(PlayerPrefs.HasKey("Shadows")){
			graphQuality = PlayerPrefs.GetInt("Shadows");
			QualitySettings.SetQualityLevel(graphQuality, true);
			
			GraphicsSlider = GameObject.Find("GraphicsSlider").GetComponent<Slider>();
			GraphicsSlider.value = graphQuality;
		}

		// The restored index chooses which selectedCarImage is shown as the current pick.
		if(!PlayerPrefs.HasKey("SelectedCar")){
			PlayerPrefs.SetInt("SelectedCar", 0);
		 	selectedCar = 0;  
		 	selectedCarImage[0].enabled = true;
		}else if(PlayerPrefs.HasKey("SelectedCar")){
			selectedCar = PlayerPrefs.GetInt("SelectedCar");
			selectedCarImage[selectedCar].enabled = true;
		}
		// Only the value is restored here. No selectedColorImage is switched on until SelectColor
		// runs.
		if(!PlayerPrefs.HasKey("SelectedColor")){
			PlayerPrefs.SetInt("SelectedColor", 0);
		 	selectedColor = 0;  
		}else if(PlayerPrefs.HasKey("SelectedColor")){
			selectedColor = PlayerPrefs.GetInt("SelectedColor");
		}

		if(!PlayerPrefs.HasKey("GameMode")){
			PlayerPrefs.SetInt("GameMode", 0);
			gameMode = 0;  
		}else if(PlayerPrefs.HasKey("GameMode")){
			gameMode = PlayerPrefs.GetInt("GameMode");
		}
		
		// On first run only car 0 is owned: its button is usable and its unlock text hidden, while
		// cars 1–16 get the reverse. The saved string has 17 characters, with '1' first.
		if(!PlayerPrefs.HasKey("OwnedCars")){
		 	PlayerPrefs.SetString("OwnedCars", "10000000000000000");
		 	ownedCars = new bool[17];
		 	ownedCars[0] = true;
		 	ownedCars[1] = false;
		 	ownedCars[2] = false;
		 	ownedCars[3] = false;
		 	ownedCars[4] = false;
		 	ownedCars[5] = false;
		 	ownedCars[6] = false;
		 	ownedCars[7] = false;
		 	ownedCars[8] = false;
		 	ownedCars[9] = false;
		 	ownedCars[10] = false;
		 	ownedCars[11] = false;
		 	ownedCars[12] = false;
		 	ownedCars[13] = false;
		 	ownedCars[14] = false;
		 	ownedCars[15] = false;
		 	ownedCars[16] = false;
		 	carButtons[0].interactable = true;
		 	carButtons[1].interactable = false;
		 	carButtons[2].interactable = false;
		 	carButtons[3].interactable = false;
		 	carButtons[4].interactable = false;
		 	carButtons[5].interactable = false;
		 	carButtons[6].interactable = false;
		 	carButtons[7].interactable = false;
		 	carButtons[8].interactable = false;
		 	carButtons[9].interactable = false;
		 	carButtons[10].interactable = false;
		 	carButtons[11].interactable = false;
		 	carButtons[12].interactable = false;
		 	carButtons[13].interactable = false;
		 	carButtons[14].interactable = false;
		 	carButtons[15].interactable = false;
		 	carButtons[16].interactable = false;
		 	carUnlockText[0].enabled = false;
			carUnlockText[1].enabled = true;
			carUnlockText[2].enabled = true;
			carUnlockText[3].enabled = true;
			carUnlockText[4].enabled = true;
			carUnlockText[5].enabled = true;
			carUnlockText[6].enabled = true;
			carUnlockText[7].enabled = true;
			carUnlockText[8].enabled = true;
			carUnlockText[9].enabled = true;
			carUnlockText[10].enabled = true;
			carUnlockText[11].enabled = true;
			carUnlockText[12].enabled = true;
			carUnlockText[13].enabled = true;
			carUnlockText[14].enabled = true;
			carUnlockText[15].enabled = true;
			carUnlockText[16].enabled = true;
		}else if(PlayerPrefs.HasKey("OwnedCars")){
			// Any character other than '0' counts as owned, so "10200" marks cars 0 and 2. The
			// Unity-object checks skip button or text slots that are not assigned.
			carsString = string.Empty;
		 	carsString = PlayerPrefs.GetString("OwnedCars");
		 	ownedCars = new bool[carsString.Length];
			print (carsString);
		 	for(int i = 0; i < carsString.Length; i++){
		 		if(carsString[i] != '0'){
		 			ownedCars[i] = true;
		 			if(carsButtons[i])
		 				carsButtons[i].interactable = true;
		 			if(carUnlockText[i])
		 				carUnlockText[i].enabled = false;
		 		}else{
		 			if(carsButtons[i])
		 				carsButtons[i].interactable = false;
		 			if(carUnlockText[i])
		 				carUnlockText[i].enabled = true;
		 		}
		 	}
		 	// A string shorter than 17 is widened. ownedCars is reallocated at 17, the first
		 	// Length slots are refilled from the string, the rest stay false, and the result is
		 	// re-encoded and saved. For example, "101" becomes "10100000000000000". Appending the
		 	// ints 1 and 0 adds the characters '1' and '0'.
		 	if(carsString.Length < 17){
			 	ownedCars = new bool[17];
			 	for(int i = 0; i < carsString.Length; i++){
			 		if(carsString[i] != '0'){
			 			ownedCars[i] = true;
			 			if(carsButtons[i])
		 					carsButtons[i].interactable = true;
		 				if(carUnlockText[i])
		 					carUnlockText[i].enabled = false;
			 		}else{
			 			if(carsButtons[i])
		 					carsButtons[i].interactable = false;
			 			if(carUnlockText[i])
		 					carUnlockText[i].enabled = true;
			 		}
			 	}
			 	carsString = string.Empty;
			 	for(int i = 0; i < ownedCars.Length; i++){
			 		if(ownedCars[i]){
			 			carsString += 1;
			 		}else{
			 			carsString += 0;
			 		}
			 	}
			 	PlayerPrefs.SetString("OwnedCars", carsString);
			}
		}
		// Level progress has 25 slots, and on first run only level 0 is open.
		if(!PlayerPrefs.HasKey("OpenedLevels")){
		 	PlayerPrefs.SetString("OpenedLevels", "1000000000000000000000000");
		 	openedLevels = new bool[25];
		 	openedLevels[0] = true;
		}else if(PlayerPrefs.HasKey("OpenedLevels")){
			levelString = string.Empty;
		 	levelString = PlayerPrefs.GetString("OpenedLevels");
		 	// A short string is right-padded with '0' and saved after each step, so a 20-character
		 	// string gains 5 zeros. A longer string is kept as is, giving an array longer than 25.
		 	if(levelString.Length < 25){
			 	while(levelString.Length < 25){
			 		levelString += 0;
			 		PlayerPrefs.SetString("OpenedLevels", levelString);
			 	}
			}
		 	openedLevels = new bool[levelString.Length];
		 	for(int i = 0; i < levelString.Length; i++){
		 		if(levelString[i] == '0'){
		 			openedLevels[i] = false;
		 		}else{
		 			openedLevels[i] = true;
		 		}
		 	}
		}
		// Each level button reads openedLevels at its own index, so openedLevels must be at least
		// as long as levelButtons.
		for(int i = 0; i < levelButtons.Length; i++){
			if(!openedLevels[i])
				levelButtons[i].interactable = false;
			else
				levelButtons[i].interactable = true;
		}
		// Same scheme as the normal levels, with 10 drift slots and only slot 0 open by default.
		if(!PlayerPrefs.HasKey("OpenedDriftLevels")){
		 	PlayerPrefs.SetString("OpenedDriftLevels", "1000000000");
		 	openedDriftLevels = new bool[10];
		 	openedDriftLevels[0] = true;
		}else if(PlayerPrefs.HasKey("OpenedDriftLevels")){
			driftLevelString = string.Empty;
		 	driftLevelString = PlayerPrefs.GetString("OpenedDriftLevels");
		 	if(driftLevelString.Length < 10){
			 	while(driftLevelString.Length < 10){
			 		driftLevelString += 0;
			 		PlayerPrefs.SetString("OpenedDriftLevels", driftLevelString);
			 	}
			}
		 	openedDriftLevels = new bool[driftLevelString.Length];
		 	for(int i = 0; i < driftLevelString.Length; i++){
		 		if(driftLevelString[i] == '0'){
		 			openedDriftLevels[i] = false;
		 		}else{
		 			openedDriftLevels[i] = true;
		 		}
		 	}
		}
		for(int i = 0; i < driftLevelButtons.Length; i++){
			if(!openedDriftLevels[i])
				driftLevelButtons[i].interactable = false;
			else
				driftLevelButtons[i].interactable = true;
		}

		// A MusicScript must exist in the scene, because both branches call SetVolume on it. In
		// each branch the volume is saved to prefs before that call, with 0.9 as the default.
		musScript = FindObjectOfType<MusicScript>();
		if(!PlayerPrefs.HasKey("Volume")){
			volume = 0.9f;
			PlayerPrefs.SetFloat("Volume", volume);
			volumeGO = GameObject.Find("ChangeVolume").GetComponent<Slider>();
			volumeGO.value = volume;	
			musScript.SetVolume();		
		}else if(PlayerPrefs.HasKey("Volume")){
			volume = PlayerPrefs.GetFloat("Volume");
			volumeGO = GameObject.Find("ChangeVolume").GetComponent<Slider>();
			volumeGO.value = volume;	
			musScript.SetVolume();		
		}
		
		// The Sound value is an int fed straight into AudioListener.volume, so 1 plays at full
		// volume and 0 mutes.
		if(!PlayerPrefs.HasKey("Sound")){
			soundValue = 1;
			AudioListener.volume = soundValue;
			PlayerPrefs.SetInt("Sound", soundValue);
			soundGO = GameObject.Find("SoundSlider").GetComponent<Slider>();
			soundGO.value = soundValue;		
		}else if(PlayerPrefs.HasKey("Sound")){
			soundValue = PlayerPrefs.GetInt("Sound");
			soundGO = GameObject.Find("SoundSlider").GetComponent<Slider>();
			soundGO.value = soundValue;
			AudioListener.volume = soundValue;	
		}
		
		// The camera settings default to level 2 and view 1. The sliders found here are cached and
		// later read by SwitchCameraLevel and SwitchCameraView, which depend on Start having run
		// first.
		if(!PlayerPrefs.HasKey("CameraLevel")){
			PlayerPrefs.SetInt("CameraLevel", 2);
			cameraLevel = 2;
			cameraLevelGO = GameObject.Find("ChangeCamera").GetComponent<Slider>();
			cameraLevelGO.value = cameraLevel;		
		}else if(PlayerPrefs.HasKey("CameraLevel")){
			cameraLevel = PlayerPrefs.GetInt("CameraLevel");
			cameraLevelGO = GameObject.Find("ChangeCamera").GetComponent<Slider>();
			cameraLevelGO.value = cameraLevel;	
		}
		
		if(!PlayerPrefs.HasKey("CameraView")){
			PlayerPrefs.SetInt("CameraView", 1);
			cameraView = 1;
			cameraViewGO = GameObject.Find("ChangeView").GetComponent<Slider>();
			cameraViewGO.value = cameraView;		
		}else if(PlayerPrefs.HasKey("CameraView")){
			cameraView = PlayerPrefs.GetInt("CameraView");
			cameraViewGO = GameObject.Find("ChangeView").GetComponent<Slider>();
			cameraViewGO.value = cameraView;	
		}
		// Car buttons 5, 2 and 14 become clickable whatever their ownership. openLadaSedan decides
		// on click whether to select the car or show the unlock canvas.
		carButtons[5].interactable = true;
		carButtons[2].interactable = true;
		carButtons[14].interactable = true;
	}
	void OnBillingSupported(){
		Debug.Log("Billing is supported");
		// Asks for all four SKUs so that OnQueryInventorySucceededEvent can show every price.
		OnePF.OpenIAB.queryInventory(new string[] {SKU_ALL, SKU_CARS, SKU_COLORS, SKU_LEVELS});
	}
	/// <summary>
	/// Writes all-ones strings for the 25 normal and 10 drift levels and sets LEVELS = 1. It then
	/// decodes those strings back through the same loops Start uses, so the arrays and buttons
	/// match the stored prefs. The array built from the 25-slot allocation is replaced when the
	/// string is decoded.
	/// </summary>
	void UnlockLevels(){
		levelsUnlocked = true;
		PlayerPrefs.SetString("OpenedLevels", "1111111111111111111111111");
		PlayerPrefs.SetInt("LEVELS", 1);
		openedLevels = new bool[25];
		openedLevels[0] = true;
		levelString = string.Empty;
	 	levelString = PlayerPrefs.GetString("OpenedLevels");
		openedLevels = new bool[levelString.Length];
		for(int i = 0; i < levelString.Length; i++){
			if(levelString[i] == '0'){
				openedLevels[i] = false;
			}else{
				openedLevels[i] = true;
			}
		}
		for(int i = 0; i < levelButtons.Length; i++){
			if(!openedLevels[i])
				levelButtons[i].interactable = false;
			else
				levelButtons[i].interactable = true;
		}
		
		// Drift levels are opened in the same pass, so one purchase covers both level sets.
		PlayerPrefs.SetString("OpenedDriftLevels", "1111111111");
		driftLevelString = string.Empty;
	 	driftLevelString = PlayerPrefs.GetString("OpenedDriftLevels");
	 	openedDriftLevels = new bool[driftLevelString.Length];
	 	for(int i = 0; i < driftLevelString.Length; i++){
	 		if(driftLevelString[i] == '0'){
	 			openedDriftLevels[i] = false;
	 		}else{
	 			openedDriftLevels[i] = true;
	 		}
	 	}
		for(int i = 0; i < driftLevelButtons.Length; i++){
			if(!openedDriftLevels[i])
				driftLevelButtons[i].interactable = false;
			else
				driftLevelButtons[i].interactable = true;
		}
	}
	
	/// <summary>
	/// Marks all 17 cars owned in prefs, in memory and in the UI. carButtons and carUnlockText must
	/// each hold at least 17 entries.
	/// </summary>
	public void UnlockCars(){
		carsUnlocked = true;
		PlayerPrefs.SetString("OwnedCars", "11111111111111111");
		PlayerPrefs.SetInt("CARS", 1);
		ownedCars = new bool[17];
		ownedCars[0] = true;
		ownedCars[1] = true;
		ownedCars[2] = true;
		ownedCars[3] = true;
		ownedCars[4] = true;
		ownedCars[5] = true;
		ownedCars[6] = true;
		ownedCars[7] = true;
		ownedCars[8] = true;
		ownedCars[9] = true;
		ownedCars[10] = true;
		ownedCars[11] = true;
		ownedCars[12] = true;
		ownedCars[13] = true;
		ownedCars[14] = true;
		ownedCars[15] = true;
		ownedCars[16] = true;
		carButtons[0].interactable = true;
		carButtons[1].interactable = true;
		carButtons[2].interactable = true;
		carButtons[3].interactable = true;
		carButtons[4].interactable = true;
		carButtons[5].interactable = true;
		carButtons[6].interactable = true;
		carButtons[7].interactable = true;
		carButtons[8].interactable = true;
		carButtons[9].interactable = true;
		carButtons[10].interactable = true;
		carButtons[11].interactable = true;
		carButtons[12].interactable = true;
		carButtons[13].interactable = true;
		carButtons[14].interactable = true;
		carButtons[15].interactable = true;
		carButtons[16].interactable = true;
		carUnlockText[0].enabled = false;
		carUnlockText[1].enabled = false;
		carUnlockText[2].enabled = false;
		carUnlockText[3].enabled = false;
		carUnlockText[4].enabled = false;
		carUnlockText[5].enabled = false;
		carUnlockText[6].enabled = false;
		carUnlockText[7].enabled = false;
		carUnlockText[8].enabled = false;
		carUnlockText[9].enabled = false;
		carUnlockText[10].enabled = false;
		carUnlockText[11].enabled = false;
		carUnlockText[12].enabled = false;
		carUnlockText[13].enabled = false;
		carUnlockText[14].enabled = false;
		carUnlockText[15].enabled = false;
		carUnlockText[16].enabled = false;
	}
	/// <summary>
	/// Colors have no per-slot save string. Only the COLORS flag is stored, and Start re-applies it
	/// by calling this method again.
	/// </summary>
	void UnlockColors(){
		colorsUnlocked = true;
		PlayerPrefs.SetInt("COLORS", 1);
		for(int i = 0; i < colorButtons.Length; i++){
			colorButtons[i].interactable = true;
		}
	}
	// Update is called once per frame
	void Update()
	{
		
	}
	/// <summary>
	/// Option 1 mirrors a SKU_ALL purchase except that ads are not removed. Options 2, 3 and 4
	/// unlock cars, levels and colors respectively, and other values do nothing. Note that 3 and 4
	/// are in the reverse order of BuyOption.
	/// </summary>
	public void TestUnlock(int testInt){
		if(testInt == 1){
			allUnlocked = true;
			PlayerPrefs.SetInt("ALL", 3);
			PlayerPrefs.SetInt("CARS", 1);
			PlayerPrefs.SetInt("LEVELS", 1);
			PlayerPrefs.SetInt("COLORS", 1);
			carsUnlocked = true;
			colorsUnlocked = true;
			levelsUnlocked = true;
			UnlockCars();
			UnlockColors();
			UnlockLevels();
		}else if(testInt == 2){
			UnlockCars();
		}else if(testInt == 3){
			UnlockLevels();
		}else if(testInt == 4){
			UnlockColors();
		}
	}
		
/// <summary>
/// Sets the same prefs Start reads back, so the unlock survives a restart. A SKU that matches none
/// of the four constants is ignored.
/// </summary>
private void purchaseSucceededEvent(OnePF.Purchase purchase)
        {
            if (purchase.Sku == SKU_ALL)
            {
                allUnlocked = true;
                PlayerPrefs.SetInt("ALL", 3);
                PlayerPrefs.SetInt("CARS", 1);
                PlayerPrefs.SetInt("LEVELS", 1);
                PlayerPrefs.SetInt("COLORS", 1);
                carsUnlocked = true;
                colorsUnlocked = true;
                levelsUnlocked = true;
                UnlockCars();
                UnlockColors();
                UnlockLevels();
				if(!advertScript)
					advertScript = FindObjectOfType<ADScript>();
				if(advertScript)
					advertScript.removeAds();
            }
            else if (purchase.Sku == SKU_CARS)
            {
                UnlockCars();
            }
            else if (purchase.Sku == SKU_LEVELS)
            {
                UnlockLevels();
            }
            else if(purchase.Sku == SKU_COLORS)
            {
                UnlockColors();
            }
        }
    // What we do, when query successfully complete
    void OnQueryInventorySucceededEvent(OnePF.Inventory tempInv)
    {
    	// Fills the four price labels first. It then replays every owned purchase through the same
    	// unlock paths as a new purchase, which restores unlocks after the local prefs have been
    	// cleared.
    	allPrice = tempInv.GetSkuDetails(SKU_ALL).Price;
    	priceOfAll.text = allPrice;
    	carsPrice = tempInv.GetSkuDetails(SKU_CARS).Price;
    	priceOfCars.text = carsPrice;
    	colorsPrice = tempInv.GetSkuDetails(SKU_COLORS).Price;
    	priceOfColors.text = colorsPrice;
    	levelsPrice = tempInv.GetSkuDetails(SKU_LEVELS).Price;
    	priceOfLevels.text = levelsPrice;
        var purchases = tempInv.GetAllPurchases();
        for (var i = 0; i < purchases.Count; ++i)
        {
            if (purchases[i].Sku == SKU_ALL)
            {
                allUnlocked = true;
                PlayerPrefs.SetInt("ALL", 3);
                PlayerPrefs.SetInt("CARS", 1);
                PlayerPrefs.SetInt("LEVELS", 1);
                PlayerPrefs.SetInt("COLORS", 1);
                carsUnlocked = true;
                colorsUnlocked = true;
                levelsUnlocked = true;
                UnlockCars();
                UnlockColors();
                UnlockLevels();
				if(!advertScript)
					advertScript = FindObjectOfType<ADScript>();
				if(advertScript)
					advertScript.removeAds();
            }
            else if (purchases[i].Sku == SKU_CARS)
            {
                UnlockCars();
            }
            else if (purchases[i].Sku == SKU_LEVELS)
            {
                UnlockLevels();
            }
            else if (purchases[i].Sku == SKU_COLORS)
            {
                UnlockColors();
            }
        }
    }
	
	/// <summary>
	/// Only records the string; nothing in this class reads menuString.
	/// </summary>
	public void LoadMenu(string str){
		menuString = str;
	}
	/// <summary>
	/// Stores the pending action and shows it in the confirmation text. DoThis acts later, and only
	/// on "Exit".
	/// </summary>
	public void ToDo(string str){
		toDo = str;
		sureString.text = toDo;
	}
	public void DoThis(){
		if(toDo == "Exit"){
			Application.Quit();
		}
	}
	/// <summary>
	/// Shows the loading canvas and lets ADScript count the load before the scene is replaced by
	/// build index.
	/// </summary>
	public void LdLevel(int levToLoad){
		loading.enabled = true;
		advertScript.CountInt();
		Application.LoadLevel(levToLoad);
	}
	/// <summary>
	/// Hides the images over the range of carButtons.Length, so selectedCarImage must be at least
	/// as long as carButtons.
	/// </summary>
	public void SelectCar(int carNumber){
		selectedCar = carNumber;
		for(int i =0; i < carButtons.Length; i++){
				selectedCarImage[i].enabled = false;
		}
		selectedCarImage[selectedCar].enabled = true;
		PlayerPrefs.SetInt("SelectedCar", selectedCar);
	}
	/// <summary>
	/// 1 = all, 2 = cars, 3 = colors, 4 = levels, each sent with an empty payload. Success is
	/// handled by purchaseSucceededEvent, and other numbers start no purchase.
	/// </summary>
	public void BuyOption(int optionNumber){
		if(optionNumber == 1){
			OnePF.OpenIAB.purchaseProduct(SKU_ALL, string.Empty);
		}else if(optionNumber == 2){
			OnePF.OpenIAB.purchaseProduct(SKU_CARS, string.Empty);
		}else if(optionNumber == 3){
			OnePF.OpenIAB.purchaseProduct(SKU_COLORS, string.Empty);
		}else if(optionNumber == 4){
			OnePF.OpenIAB.purchaseProduct(SKU_LEVELS, string.Empty);
		}
	}
	public void SelectColor(int NumberOfColor){
		selectedColor = NumberOfColor;
		for(int i =0; i < selectedColorImage.Length; i++){
				selectedColorImage[i].enabled = false;
		}
		selectedColorImage[selectedColor].enabled = true;
		PlayerPrefs.SetInt("SelectedColor", selectedColor);
	}
	/// <summary>
	/// Only persisted here, under GameMode.
	/// </summary>
	public void SelectGameMode(int modeToSelect){
		gameMode = modeToSelect;
		PlayerPrefs.SetInt("GameMode", gameMode);
	}
	public void ExitApp(){
		Application.Quit();
	}
	/// <summary>
	/// Builds a plain-text ACTION_SEND intent through Unity's Android Java bridge and starts it
	/// from the current Unity activity.
	/// </summary>
	public void ShareApp(){
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call <AndroidJavaObject>( "setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
		intentObject.Call <AndroidJavaObject>( "setType", "text/plain");
		intentObject.Call <AndroidJavaObject>( "putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), "SUBJECT");
		intentObject.Call <AndroidJavaObject>( "putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), "Check out X-Avto Drift, beautiful game with cool phisics: " + "https://play.google.com/store/apps/details?id=com.Cyrevan.XavtoDrift");
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic <AndroidJavaObject>( "currentActivity" );
		currentActivity.Call( "startActivity", intentObject );
	}
	/// <summary>
	/// 1 marks the game rated and opens its store page. 2 saves GamesToRate = 4. 3 marks it rated
	/// without opening anything.
	/// </summary>
	public void Rate(int status){
		if(status == 1){
			rated = true;
			PlayerPrefs.SetInt("Rated", 1);
			Application.OpenURL("market://details?id=com.Cyrevan.XavtoDrift");
		}else if(status == 2){
			PlayerPrefs.SetInt("GamesToRate", 4);
			gamesToRate = 4;		
		}else if(status == 3){
			rated = true;
			PlayerPrefs.SetInt("Rated", 1);
		}
	}
	public void SwitchMusic(){
		musScript.SetVolume();
	}
	/// <summary>
	/// The slider is looked up again on each call. Truncating to int means only the values 0 and 1
	/// survive, for example 0.7 becomes 0.
	/// </summary>
	public void SetSound(){
		soundGO = GameObject.Find("SoundSlider").GetComponent<Slider>();
		soundValue = (int)soundGO.value;
		PlayerPrefs.SetInt("Sound", soundValue);
		AudioListener.volume = soundValue;
	}
	
	public void SwitchCameraLevel(){
		cameraLevel = (int)cameraLevelGO.value;
		PlayerPrefs.SetInt("CameraLevel", cameraLevel);
	}
	public void SwitchCameraView(){
		cameraView = (int)cameraViewGO.value;
		PlayerPrefs.SetInt("CameraView", cameraView);
	}
	/// <summary>
	/// Applies the slider's quality level immediately and saves it under the Shadows key that Start
	/// reads.
	/// </summary>
	public void SwitchShadows(){
		GraphicsSlider = GameObject.Find("GraphicsSlider").GetComponent<Slider>();
		graphQuality = (int)GraphicsSlider.value;
		QualitySettings.SetQualityLevel(graphQuality, true);
			
		PlayerPrefs.SetInt("Shadows", graphQuality);
	}
	/// <summary>
	/// An owned car is selected only when numero is 5, 2 or 14, and other owned indices do nothing.
	/// An unowned car shows the unlockLada canvas instead.
	/// </summary>
	public void openLadaSedan(int numero)
	{
		if (ownedCars[numero] == true) {
			if (numero == 5)
				SelectCar (5);
			else if (numero == 2)
				SelectCar (2);
			else if (numero == 14)
				SelectCar (14);
		}
		else
			unlockLada.enabled = true;
	}
	/// <summary>
	/// Grants cars 14, 5 and 2 together, re-encodes the whole ownedCars array as a '1'/'0' string
	/// and saves it. It then opens the same share intent as ShareApp. The unlock is saved before
	/// the share sheet opens, whatever the user then does.
	/// </summary>
	public void unlockLadaSedan()
	{
		ownedCars [14] = true;
		carButtons [14].interactable = true;
		carUnlockText [14].enabled = false;
		ownedCars [5] = true;
		carButtons [5].interactable = true;
		carUnlockText [5].enabled = false;
		ownedCars [2] = true;
		carButtons [2].interactable = true;
		carUnlockText [2].enabled = false;
		tempString = string.Empty;
		for (int j = 0; j < ownedCars.Length; ++j) {
			if (ownedCars [j]) {
				tempString += 1;
			} else {
				tempString += 0;
			}
		}
		PlayerPrefs.SetString ("OwnedCars", tempString);
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call <AndroidJavaObject>( "setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
		intentObject.Call <AndroidJavaObject>( "setType", "text/plain");
		intentObject.Call <AndroidJavaObject>( "putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), "SUBJECT");
		intentObject.Call <AndroidJavaObject>( "putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), "Check out X-Avto Drift, beautiful game with cool phisics: " + "https://play.google.com/store/apps/details?id=com.Cyrevan.XavtoDrift");
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic <AndroidJavaObject>( "currentActivity" );
		currentActivity.Call( "startActivity", intentObject );
	}
	/// <summary>
	/// Opens another app's store page in the external browser or store handler.
	/// </summary>
	public void CheckoutXAVTORALLY ()
	{
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.Cyrevan.XAvtoRally");
	}
	/// <summary>
	/// Forwards to ADScript.CountInt, the same counter LdLevel uses.
	/// </summary>
	public void AdCNT()
	{
		advertScript.CountInt ();
	}
}

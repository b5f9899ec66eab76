using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine;

public class PauseSystem : MonoBehaviour {
	public static GameObject instance {
		get;
		private set;
	}

	[Header("UI Collections")]
	public GameObject settingsMenu, dontDestory, pauseMenu, mainMenu, howToPlayMenu, whiteout;
	[SerializeField]
	private SceneGroup startSceneGroup;
    [SerializeField]
    private SceneGroup creditsSceneGroup;

	private bool isPaused = false;
	private float whiteoutFadeLeft = 2f;
	private float lastTimeScale = 1f;

	[Header("UI Selectables")]
	public GameObject mainMenuOptionFirst;
	[SerializeField]
	private GameObject controlsFirst;
	public GameObject settingsOptionFirst;
	public GameObject pauseOptionFirst;
	[SerializeField]
	private GameObject codaMainFirst, codaPauseFirst;
	private GameObject firstSelected;

	[Header("CODA Menus")]
	public GameObject mainMenuCODA;
	public GameObject pauseMenuCODA;

	[Header("HowToPlay Images")]
	public Image attackImage;
	public Image overkrillImage, dodgeImage, moveImage, tauntImage, swapImage, LBImage, YImage, BImage;

	[Header("HowToPlay Keyboard")]
	public Sprite attackKeyboard;
	public Sprite overkrillKeyboard, dodgeKeyboard, moveKeyboard, tauntKeyboard, swapKeyboard, LBKeyboard, YKeyboard, BKeyboard;

	[Header("HowToPlay Controller")]
	public Sprite attackController;
	public Sprite overkrillController, dodgeController, moveController, tauntController, swapController, LBController, YController, BController;

	// status
	private bool isCutscenePlaying = false;
	private bool settingsOpened = false;
	private bool pausedOpened = false;
	private bool howToPlayOpened = false;
	private bool confirmOpened = false;

	private GameObject inGameUI;

	private InputDevice inputDevice;

    [HideInInspector]
    public bool whiteoutFade = false;

    private bool whiteoutReverseFade = false;

    private MainMenuController menuController;

    private float menuInputWait;

    [SerializeField]
    private CreditsWhiteOut cwo;

    private void Awake() {
		// Setting up the static instance
		if (instance != null) {
			// A second copy destroys its whole root, so only the first PauseSystem root survives
			// scene loads.
			Destroy(dontDestory);
		} else {
			instance = dontDestory;
		}

		// Ensure PauseSystem doesn't get destroyed between scene transitions
		DontDestroyOnLoad(dontDestory);
	}

	// Start is called before the first frame update
	private void Start() {
		// Make sure to start off with the main menu before unpausing the game
		settingsMenu.SetActive(false);
        pauseMenu.SetActive(false);

		// Setting up the callbacks
		PlayerController pc = PlayerController.Instance;
		pc.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "pause", TryPause);
		pc.AddCallback(PlayerController.ControlType.Menu, PlayerController.ActionType.done, "back", HandleBack);
		pc.AddCallback(PlayerController.ControlType.Menu, PlayerController.ActionType.doing, "move", HandleReselect);

		// Select our first object
		if (SceneManager.GetSceneByName("MainMenuScene").isLoaded) {
			firstSelected = mainMenuOptionFirst;
		} else {
			firstSelected = pauseOptionFirst;
		}

		// Get the main menu controller
		menuController = GetComponentInChildren<MainMenuController>();
		// Half a second must pass before menu buttons respond, so input held while the menu
		// appears is ignored.
		menuInputWait = 0.5f;

		// Make sure the music works
		AudioManager _ = AudioManager.Instance;
	}

	private void OnDestroy() {
		PlayerController pc = PlayerController.Instance;
		pc.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "pause", TryPause);
		pc.RemoveCallback(PlayerController.ControlType.Menu, PlayerController.ActionType.done, "back", HandleBack);
		pc.RemoveCallback(PlayerController.ControlType.Menu, PlayerController.ActionType.doing, "move", HandleReselect);
	}

	private void OnApplicationFocus(bool hasFocus) {
		// Pause the game
		if (mainMenu.activeSelf || pausedOpened || settingsOpened || isCutscenePlaying || howToPlayOpened || 
		    SceneManager.GetSceneByName("MainMenuScene").isLoaded || SceneManager.GetSceneByName("CreditsScene").isLoaded) return;
		
		// Losing or gaining focus during gameplay opens the pause menu; menus, cutscenes and the
		// menu or credits scenes are left as they are.
		SetPaused();
		pausedOpened = true;
		pauseMenu.SetActive(true);
	}

	// Update is called once per frame
	private void Update() {
		// Handle the whiteout fade into and out of the game scene
		if (whiteoutFade) {
			whiteoutFadeLeft -= Time.deltaTime;
			// Alpha climbs from 0 to 1 over the first 1.5 s of the 2 s fade, then stays at 1; e.g.
			// at 0.75 s left the alpha is 1.25 / 1.5 ≈ 0.83.
			whiteout.GetComponent<Image>().color = new Color(1f, 1f, 1f, (2f - whiteoutFadeLeft) / 1.5f);
			if (whiteoutFadeLeft <= 0f) {
				whiteoutFadeLeft = 1f;
				whiteoutFade = false;
				whiteoutReverseFade = true;
				// The game scenes load while the screen is fully white, and then a 1 s fade back
				// out begins.
				mainMenu.GetComponent<MainMenuController>().LoadGameScene();
			}
		}
		if (whiteoutReverseFade) {
			whiteoutFadeLeft -= Time.deltaTime;
			whiteout.GetComponent<Image>().color = new Color(1f, 1f, 1f, whiteoutFadeLeft / 1f);
			if (whiteoutFadeLeft <= 0f) {
				// Reset to 2 so the next fade-in starts from its full length.
				whiteoutFadeLeft = 2f;
				whiteoutReverseFade = false;
			}
		}
		
		// Make sure the menus aren't interrupted by the input at the moment they load
		if (!menuController.canInteract) {
			menuInputWait -= Time.deltaTime;
			if (menuInputWait <= 0f) {
				menuController.canInteract = true;
			}
		}

		// Enable cursor during pause menu
		if (mainMenu.activeSelf || pausedOpened || settingsOpened || isCutscenePlaying || howToPlayOpened || 
		    SceneManager.GetSceneByName("MainMenuScene").isLoaded || SceneManager.GetSceneByName("CreditsScene").isLoaded) {
			// The cursor is free in any menu, cutscene or non-game scene and locked and hidden
			// otherwise; the return skips the lock below.
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			return;
		}

		// Hide cursor during gameplay
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}

	/// <summary>
	/// Handle the start button being pressed on a submenu
	/// </summary>
	private void HandleBack(InputAction.CallbackContext a) {
		// Handle the submenus
		if (settingsOpened) {
			// Back closes the innermost open layer first: settings, then controls; on the confirm
			// dialog it does what No does (the main menu again, or the game resumed); else it
			// closes the pause menu.
			BackButtonClicked();
			return;
		}

		if (howToPlayOpened) {
			BackControlsClicked();
			return;
		}
		
		// Handle the CODA menus
		if (confirmOpened) {
			if (SceneManager.GetSceneByName("MainMenuScene").isLoaded) {
				NoButtonClicked();
				mainMenuCODA.SetActive(false);
			} else {
				ResumeGame();
				pauseMenuCODA.SetActive(false);
			}
			SetConfirmOpened(false);
			return;
		}

		// Handle the main pause menu
		if (pausedOpened) {
			TryPause();
		}
	}

	private void HandleReselect(InputAction.CallbackContext a) {
		EventSystem es = EventSystem.current;

		// Moving with nothing selected restores the current menu's remembered first button so
		// gamepad navigation can resume.
		if (es.currentSelectedGameObject == null) {
			// Reselect the previous object if a button isn't selected
			es.SetSelectedGameObject(firstSelected);
		}
	}

	public void ReturnFromCredits() {
        if (!SceneManager.GetSceneByName("CreditsScene").isLoaded)
			return;
        
        mainMenu.SetActive(true);
        startSceneGroup.LoadScenes();
		// Clearing the selection first lets the new selection register as a fresh change.
		EventSystem.current.SetSelectedGameObject(null);
		if(mainMenu) {
		EventSystem.current.SetSelectedGameObject(mainMenuOptionFirst);
		firstSelected = mainMenuOptionFirst;
        }
    }

	private void TryPause(InputAction.CallbackContext a) {
		TryPause();
	}

	// Pause function
	public void TryPause() {
		if (isCutscenePlaying || confirmOpened || settingsOpened || howToPlayOpened ||
		    SceneManager.GetSceneByName("MainMenuScene").isLoaded || SceneManager.GetSceneByName("CreditsScene").isLoaded) return;

		// SetPaused flips isPaused, and the pause menu and in-game UI follow it, so each call
		// toggles pause.
		SetPaused();
		pausedOpened = !pausedOpened;
		pauseMenu.SetActive(isPaused);

		inGameUI = CutSceneUI.Instance.uiBlock;
		if (inGameUI) inGameUI.SetActive(!isPaused);

		// Prep the controller
		if (isPaused) {
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(pauseOptionFirst);
			firstSelected = pauseOptionFirst;
		}
	}

	public void SetPaused() {
		// A toggle: every call must be matched by a second call, or time scale and control mode
		// stay switched.
		isPaused = !isPaused;
		if (isPaused) {
			// Pause
			lastTimeScale = Time.timeScale;
			Time.timeScale = 0f;

			// Prep the controller
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(pauseOptionFirst);
			firstSelected = pauseOptionFirst;

			// Switch to the menu controls
			PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Menu);
		}
		else {
			// Resume
			Time.timeScale = lastTimeScale;

			// Restore controls
			PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Game);
		}
	}

	public void SetPauseCutscene(bool playing) {
		isCutscenePlaying = playing;
	}

	// For when user clicks the how to play button in either menu
	public void SetHowToPlayButton() {
		if (SceneManager.GetSceneByName("MainMenuScene").isLoaded)
		{
			mainMenu.SetActive(false);
		}
		else if (pausedOpened)
		{
			pauseMenu.SetActive(false);
		}
		howToPlayMenu.SetActive(true);
		howToPlayOpened = true;
		
		firstSelected = controlsFirst;
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(controlsFirst);

		// Check inputDevice to determine what image to show
		CheckInputDevice();
	}

	public void ResumeGame()
	{
		// Resuming from the quit confirmation closes it first, or TryPause would refuse.
		confirmOpened = false;
        // Resume (Unpause)
		TryPause();
		
		if (!SceneManager.GetSceneByName("MainMenuScene").isLoaded)
		{
			mainMenu.SetActive(false);
		}
		else
		{
			mainMenu.SetActive(true);
		}
	}

	public void ReturnMainMenu()
	{
		// -1 means the platform default frame rate.
		Application.targetFrameRate = -1; // reset to default state
		
		if (mainMenu != null)
		{
			mainMenu.SetActive(true);
		}
		pauseMenu.SetActive(false);
		pausedOpened = false;
		// Pause state is reset directly without SetPaused, so the saved time scale is dropped and
		// time goes back to 1.
		isPaused = false;
		Time.timeScale = 1f;

		startSceneGroup.LoadScenes();

		EventSystem.current.SetSelectedGameObject(null);
		if (mainMenu != null)
		{
			EventSystem.current.SetSelectedGameObject(mainMenuOptionFirst);
			firstSelected = mainMenuOptionFirst;
		}
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	// Call when user pressed on the settings button in the pause menu or main menu (hide the other menu)
	public void SettingsButtonClicked()
	{
		settingsOpened = true;
		settingsMenu.SetActive(true);
		// Hides the main menu object in both menus; BackButtonClicked brings it back only when the
		// menu scene is loaded.
		mainMenu.SetActive(false);

		inGameUI = GameObject.Find("UIBlock");
		if (inGameUI && inGameUI.activeInHierarchy) inGameUI.SetActive(false);

		// Prep the controller
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(settingsOptionFirst);
		firstSelected = settingsOptionFirst;

		// If on the pause menu
		if (pausedOpened)
		{
			pauseMenu.SetActive(false);
			return;
		}
		// If on the main menu (don't pause the application in the menu)
		if (SceneManager.GetSceneByName("MainMenuScene").isLoaded) return;
		// Opening settings during gameplay without the pause menu pauses here and
		// BackButtonClicked unpauses.
		SetPaused();
	}

	public void BackButtonClicked()
	{
		settingsOpened = false;
		settingsMenu.SetActive(false);

		// Prep the controller
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(mainMenuOptionFirst);
		firstSelected = mainMenuOptionFirst;

		bool startMenuLoaded = SceneManager.GetSceneByName("MainMenuScene").isLoaded;
		if (!startMenuLoaded)
		{
			mainMenu.SetActive(false);
			PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Game);
		}
		else
		{
			mainMenu.SetActive(true);
		}

		if (inGameUI && !inGameUI.activeInHierarchy) inGameUI.SetActive(true);

		// If on the pause menu
		if (pausedOpened)
		{
			pauseMenu.SetActive(true);

			// Prep the controller
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(pauseOptionFirst);
			firstSelected = pauseOptionFirst;

			// Switch to the menu controls
			PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Menu);
			return;
		}
		// If the game wasn't paused (don't unpause)
		if (startMenuLoaded) return;
		SetPaused();
	}

	/// <summary>
	/// Handle the credit button being pressed on the split screen credits scene
	/// </summary>
	public void CreditsButton() {
		pauseMenu.SetActive(false);
		mainMenu.SetActive(false);
		pausedOpened = false;
		isPaused = false;
		// Timescale is forced to 1 so the credits fade runs even when this is called from a paused
		// game.
		Time.timeScale = 1f;

		cwo.Activate();
	}

	/// <summary>
	/// Load the credits scene
	/// </summary>
	public void LoadCredits() {
		creditsSceneGroup.LoadScenes();
	}

	public bool CutScenePlaying()
	{
		return isCutscenePlaying;
	}

	// ===============================================
	// CODA versions of the buttons to get better CODA
	// ===============================================

	public void SetConfirmOpened(bool isOpened)
	{
		confirmOpened = isOpened;
		if (!confirmOpened) return;
		// coda main first for the start menu
		// coda pause first for the pause menu
		if (EventSystem.current.currentSelectedGameObject.transform.parent.name == "Confirmation Quit")
		{
			firstSelected = codaMainFirst;
		}
		else
		{
			firstSelected = codaPauseFirst;
		}
	}

	public void NoButtonClicked()
	{
		if (SceneManager.GetSceneByName("MainMenuScene").isLoaded)
		{
			mainMenu.SetActive(true);
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(mainMenuOptionFirst);
			firstSelected = mainMenuOptionFirst;
			return;
		}
		ResumeGame();
	}

	public void BackControlsClicked()
	{
		howToPlayOpened = false;
		howToPlayMenu.SetActive(false);
		if (SceneManager.GetSceneByName("MainMenuScene").isLoaded)
		{
			mainMenu.SetActive(true);
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(mainMenuOptionFirst);
			firstSelected = mainMenuOptionFirst;
			return;
		}
		
		pauseMenu.SetActive(true);

		// Prep the controller
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(pauseOptionFirst);
		firstSelected = pauseOptionFirst;
	}

	public void CheckInputDevice()
	{
		// Shows gamepad images whenever any gamepad is connected, even if the player is on a
		// keyboard.
		inputDevice = Gamepad.current;
		if (inputDevice is not null)
		{
			attackImage.sprite = attackController;
			overkrillImage.sprite = overkrillController;
			dodgeImage.sprite = dodgeController;
			moveImage.sprite = moveController;
			tauntImage.sprite = tauntController;
			swapImage.sprite = swapController;
			LBImage.sprite = LBController;
			YImage.sprite = YController;
			BImage.sprite = BController;
		}
		else
		{
			attackImage.sprite = attackKeyboard;
			overkrillImage.sprite = overkrillKeyboard;
			dodgeImage.sprite = dodgeKeyboard;
			moveImage.sprite = moveKeyboard;
			tauntImage.sprite = tauntKeyboard;
			swapImage.sprite = swapKeyboard;
			LBImage.sprite = LBKeyboard;
			YImage.sprite = YKeyboard;
			BImage.sprite = BKeyboard;
		}
	}
}

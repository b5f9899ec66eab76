/*
 * Main menu buttons: Play and Quit do nothing until canInteract is true, which PauseSystem sets
 * after a short wait. Play hides the menu and starts PauseSystem's whiteout fade, and that fade
 * later calls LoadGameScene.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour {
    public static MainMenuController Instance { get; private set; }

    [SerializeField]
    private SceneGroup startGroup;

    // State to prevent people from pressing buttons immediately
    public bool canInteract = false;

    #region Functions

    private void Awake() {
        // Singleton
        if (Instance != null)
            return;
        Instance = this;
    }

    // Start is called before the first frame update
    private void Start() {
    }

    private void OnDestroy() {
    }

    public void PlayGame() {
        if (!canInteract) {
            return;
        }

        gameObject.SetActive(false);

        PauseSystem.instance.transform.GetChild(0).gameObject.GetComponent<PauseSystem>().whiteoutFade = true;
    }

    public void QuitGame() {
        if (!canInteract) {
            return;
        }

        Application.Quit();
    }

    public void LoadGameScene() {
        startGroup.LoadScenes();
    }

    #endregion

}

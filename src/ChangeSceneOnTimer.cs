/*
 * Counts changeTime down once SetChangeTrue arms it, then either returns to the main menu through
 * the pause system or loads the configured scene group.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSceneOnTimer : MonoBehaviour
{
    public float changeTime;
    public bool canChange = false;
    [SerializeField] SceneGroup sceneGroup;
    public bool returningToMain = false;
    PauseSystem pauseMenu;
    void Start()
    {
        pauseMenu = FindObjectOfType<PauseSystem>();
    }
    // Update is called once per frame
    void Update()
    {

        if (canChange)
        {
            changeTime -= Time.deltaTime;
            // Once the time is spent, LoadScene is called once.
            if (changeTime <= 0 )
            {
                // Disarming before loading keeps the countdown from firing again on later frames
                // while changeTime stays at or below zero.
                canChange = false;
                LoadScene();
            }
        }
    }

    public void SetChangeTrue()
    {
        canChange = true;
    }


    public void LoadScene()
    {
        if(returningToMain == true)
        {
            pauseMenu.ReturnMainMenu();

        }
        else
            sceneGroup.LoadScenes();
    }
}

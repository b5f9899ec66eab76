using UnityEngine;

/// <summary>
/// Loads the credits scenes once timeToTransition has elapsed after BeginTransition.
/// </summary>
public class EndGameTransition : MonoBehaviour
{
    // Start is called before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    [SerializeField]
    private float timeToTransition;
    [SerializeField]
    private SceneGroup creditsSceneGroup;

    private bool canChange = false;
    // Update is called once per frame
    void Update()
    {
        if (!canChange)
        {
            return;
        }
        // Once the timer reaches zero, LoadScenes is called once.
        if (timeToTransition <= 0)
        {
            canChange = false;
            creditsSceneGroup.LoadScenes();
        }
        else
        {
            timeToTransition -= Time.deltaTime;
        }
    }

    public void BeginTransition()
    {
        canChange = true;
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class BuildManager : MonoBehaviour
{
    [SerializeField] private SceneGroup startingGroup;

    // Start is called before the first frame update
    void Start()
    {
        if(startingGroup!=null)
            startingGroup.LoadScenes();
    }
    void Awake()
    {
        // Survives the master scene's single-mode load, which would otherwise destroy this object.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

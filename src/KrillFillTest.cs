using UnityEngine;

/// <summary>
/// Spawns fillPrefab at (0, 10, 0) each time the 0 key is pressed.
/// </summary>
public class KrillFillTest : MonoBehaviour
{
    [SerializeField] private GameObject fillPrefab;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(UnityEngine.InputSystem.Keyboard.current.digit0Key.wasPressedThisFrame)
        {
            Debug.Log("Here");
            GameObject t = Instantiate(fillPrefab);
            t.transform.position = new Vector3(0, 10f, 0);
        }
    }
}

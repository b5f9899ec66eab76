using UnityEngine;

public class WarpScript : MonoBehaviour
{
    [SerializeField] Transform[] positions;


    GameObject pRef;
    // Start is called before the first frame update
    void Start()
    {
        // Requires a Player in the scene at Start. Otherwise this throws.
        pRef = FindObjectOfType<Player>().gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

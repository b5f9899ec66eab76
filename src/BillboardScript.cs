using UnityEngine;

public class BillboardScript : MonoBehaviour
{
    [SerializeField] Camera cameraToFace;

    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any camera set in the inspector with the main camera.
        cameraToFace = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        // Turns the object to face the camera each frame with world up kept upright.
        transform.LookAt(cameraToFace.transform, Vector3.up);
    }
}

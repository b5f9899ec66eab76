using UnityEngine;

public class RotateObject : MonoBehaviour
{
    [SerializeField] float rotationSpeed;

    // Update is called once per frame
    void Update()
    {
        // Degrees per second around world-up-aligned local Y, independent of frame rate.
        transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime);
    }
}

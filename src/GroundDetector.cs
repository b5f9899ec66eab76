/*
 * Casts a ray down each frame onto the "Ground" layer and, when the hit object has
 * GroundProperties, works out the world height that keeps this object SwimHeight above that
 * ground. Non-enemies ease toward that height; enemies only publish it through swimHeight.
 */
using UnityEngine;

public class GroundDetector : MonoBehaviour
{
    public float swimHeight { get; set; }
    public float MaxDist = 100f;
    public float SwimSpeed = 5f;
    public bool IsEnemy = false;
    private LayerMask _mask;
    void Start()
    {
        _mask = LayerMask.GetMask("Ground");
    }
    void Update()
    {
        RaycastHit hit;
        if(Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, MaxDist, _mask)
            && hit.transform.TryGetComponent<GroundProperties>(out GroundProperties groundProp))
        {
            // Example: SwimHeight 3 with ground hit 5 below an object at y 10 gives a difference
            // of -2 and a target y of 8.
            float heightDiff = groundProp.SwimHeight - hit.distance;
            this.swimHeight = transform.position.y + heightDiff;
            if (IsEnemy)
                return;
            Vector3 target = new Vector3(transform.position.x, this.swimHeight, transform.position.z);
            // Each frame closes deltaTime * SwimSpeed of the remaining gap; Lerp clamps the factor
            // at 1.
            Vector3 newPos = Vector3.Lerp(transform.position, target, Time.deltaTime * SwimSpeed);
            transform.position = newPos;
            Debug.DrawRay(transform.position, Vector3.down * hit.distance, Color.red);
        }
        else
        {
            Debug.DrawRay(transform.position, Vector3.down * MaxDist, UnityEngine.Color.green);
        }
    }
}

using UnityEngine;
using System.Collections.Generic;

public class CameraFollow : MonoBehaviour
{
    public float minZoom = 40f;
    /// <summary>
    /// maxZoom is the narrow FOV used when targets are close, and minZoom is the wide FOV used when
    /// they are spread apart.
    /// </summary>
    public float maxZoom = 10f;
    public float zoomLimiter = 50f;

    private Vector3 velocity = Vector3.zero;
    public float smoothness = .4f;
    // Current position plus this offset
    public Vector3 offset;

    public List<Transform> targets;

    //Static instance of camera for easy access
    public static CameraFollow instance;
    private Camera cam;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        cam = GetComponent<Camera>();
    }

    void Update()
    {
        cam.clearFlags = CameraClearFlags.Depth;
    }

    void LateUpdate()
    {
        // An empty list returns early, since CalcCenterPoint and CalcGreatestDistance both read
        // targets[0].
        if (targets.Count == 0)
            return;

        Move();
        Zoom();
    }


    void Move()
    {
        // Find direct midpoint of targets
        Vector3 center = CalcCenterPoint() + offset;

        // A lone target is led by one second of its Rigidbody velocity, and the offset is not
        // applied, so it needs a Rigidbody.
        if (targets.Count == 1)
        {
            // Predict where it will be here later
            center = targets[0].position + targets[0].GetComponent<Rigidbody>().velocity;
            Vector3 screenPoint = Camera.main.WorldToViewportPoint(center);
            // The camera is shifted by the gap between the predicted point and the point now at
            // screen centre at the same depth.
            center = transform.position + (center - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, screenPoint.z)));
        }

        // smooth freamrate independent of dampening movement
        transform.position = Vector3.SmoothDamp(transform.position, center, ref velocity, smoothness);
    }


    void Zoom()
    {
        // Determine if field of view is too small and zoom out if needed
        float newZoom = Mathf.Lerp(maxZoom, minZoom, CalcGreatestDistance() / zoomLimiter);

        // dampen if we hit the zoom limiter faster
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, newZoom, Time.deltaTime);
    }


    // Returns point centered between targeted transforms
    Vector3 CalcCenterPoint()
    {
        if (targets.Count == 1)
        {
            return targets[0].position;
        }

        // Create invisible bounds to contain all targets
        Bounds bounds = new Bounds(targets[0].position, Vector3.zero);
        for (int i = 0; i < targets.Count; i++)
        {
            // Destroyed targets are skipped, but targets[0] still seeds the bounds, so it must
            // stay valid.
            if (targets[i])
            { 
                bounds.Encapsulate(targets[i].position);
            }
        }

        return bounds.center;
    }


    float CalcGreatestDistance()
    {
        Bounds bounds = new Bounds(targets[0].position, Vector3.zero);
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i])
            {
                bounds.Encapsulate(targets[i].position);
            }
        }

        // Using only left to right distance for horizontal screens
        return bounds.size.x;
    }
}

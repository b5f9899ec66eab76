/*
 * Leaves after-images behind this object while the component is enabled, cycling through a fixed
 * pool of KrillAfterImage instances made in Start. Update counts down spawnInterval, then replays
 * the next pool entry at the current pose. It uses the perfect-dodge color once the Player's Dash
 * has reported a perfect dodge since the last enable. OnEnable resets the timer and the dodge flag
 * and subscribes to onPerfectDodge only once.
 */
using System.Collections.Generic;
using UnityEngine;
using ActionSystem;

public class KrillAfterImagePool : MonoBehaviour
{
    [Header("Variables")]
    [Tooltip("The amount of time between each spawn")]
    [SerializeField] private float spawnInterval;
    [Tooltip("The size of the pool")]
    [SerializeField] private int count;
    [Tooltip("The color of the after image")]
    [SerializeField] private Color afterImageColor;
    [Tooltip("The color of the after image of a perfect dodge")]
    [SerializeField] private Color afterImageParryColor;
    [Tooltip("The intensity of the color")]
    [SerializeField] private float intensity = 2f;
    [Tooltip("The prefab of the after image itself")]
    [SerializeField] private KrillAfterImage prefab;
    private List<KrillAfterImage> pool;
    private float spawnTimer;
    private int spawnIndex;
    private bool isPerfectDodge;
    private bool setDodgeCallback;
    private Player playerRef;

    // Start is called before the first frame update
    void Start()
    {
        pool = new List<KrillAfterImage>();
        spawnTimer = spawnInterval;
        for (int i = 0; i < count; i++) {
            // Instances start parked at (-100, -100, -100), away from the scene.
            pool.Add(Instantiate(prefab, new Vector3(-100, -100, -100), Quaternion.identity));
        }

        playerRef = GetComponent<Player>();
    }

    private void OnEnable() {
        // A zero timer makes the first image appear on the first Update after enabling.
        spawnTimer = 0f;
        isPerfectDodge = false;
        if (!setDodgeCallback) {
            if (playerRef == null) playerRef = GetComponent<Player>();
            // setDodgeCallback keeps repeated enables from adding duplicate handlers.
            playerRef.Dash.onPerfectDodge += () => { isPerfectDodge = true; };
            setDodgeCallback = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (spawnTimer > 0f) {
            spawnTimer -= Time.deltaTime;
            return;
        }

        KrillAfterImage img = pool[spawnIndex];
        // Each fade lasts 90% of one full pool cycle, so an image is done before it is reused;
        // e.g. 10 images at 0.05s gives 0.45s.
        float duration = count * spawnInterval * 0.9f;
        spawnIndex = (spawnIndex + 1) % count;
        spawnTimer = spawnInterval;
        
        if (isPerfectDodge) {
            img.PlayAt(transform.position, transform.rotation, duration, afterImageParryColor * intensity);
        } else {
            img.PlayAt(transform.position, transform.rotation, duration, afterImageColor * intensity);
        }
    }
}

/*
 * Destroys its GameObject once maxLifetime seconds, counted down from Awake by frame time, have
 * passed.
 */
using UnityEngine;

public class Lifetimer : MonoBehaviour
{
    float lifetime;
    [SerializeField] private float maxLifetime = 10;

    private void Awake()
    {
        lifetime = maxLifetime;
    }

    // Update is called once per frame
    void Update()
    {
        lifetime -= Time.deltaTime;
        if (lifetime < 0) Destroy(gameObject);
    }
}

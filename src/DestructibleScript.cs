using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class for all destructible objects/enemies in the game
/// </summary>
public class DestructibleScript : MonoBehaviour, IHittable
{
    [Tooltip("The amount of damage the object can take")]
    public float health;
    [Tooltip("Events that happen First hit")]
    public UnityEvent onFirstHitEvents;
    [Tooltip("Events that happen EVERY hit")]
    public UnityEvent onHitEvents;
    [Tooltip("Events that happen when the object is out of HP")]
    public UnityEvent onDeathEvents;

    /// <summary>
    /// Has this enemy been hit
    /// </summary>
    private bool hasBeenHit;

    /// <summary>
    /// Function that deals with the behavior of the enemy when damaged
    /// </summary>
    /// <param name="data">Damage dealt to the enemy</param>
    public virtual void OnTakeDamage(DamageData data)
    {
        // Dead objects and zero or negative damage are ignored, so no events fire for them.
        if (health > 0 && data.damage > 0)
        {
            if (!hasBeenHit)
            {
                hasBeenHit = true;
                PlayOnFirstHitEvents();
            }

            // Hit events run before damage is subtracted, so they see the health from before the
            // hit.
            PlayOnHitEvents();

            health -= data.damage;
            //Checking if this object is out of HP
            if (health <= 0)
            {
                // Death events fire once, on the hit that takes health to zero or below; later
                // hits are ignored.
                PlayOnDeathEvents();
            }
        }
    }

    /// <summary>
    /// After certain amount of seconds, destroys the dummy
    /// </summary>
    /// <param name="delay">amount of seconds in which the dummy will be destroyed</param>
    public void DestroySelf(float delay)
    {
        Destroy(gameObject, delay);
    }


    /// <summary>
    /// Invoked through a UnityEvent, simply debug logs a string
    /// </summary>
    /// <param name="message"></param>
    public void DebugPrintMessageEvent(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Invokes the onFirstHit events
    /// </summary>
    private void PlayOnFirstHitEvents()
    {
        onFirstHitEvents?.Invoke();
    }
    /// <summary>
    /// Invokes the onHit events
    /// </summary>
    private void PlayOnHitEvents()
    {
        onHitEvents?.Invoke();
    }
    /// <summary>
    /// Invokes the onDeath events
    /// </summary>
    private void PlayOnDeathEvents()
    {
        onDeathEvents?.Invoke();
    }

    /// <inheritdoc/>
    /// <param name="hitstopWeight"><inheritdoc/></param>
    public void ApplyHitstop(float hitstopWeight)
    {
        //No variance in the hitstop on this destructible
    }

    /// <inheritdoc/>
    public void EndHitstop()
    {
        //No variance in the hitstop on this destructible
    }
}

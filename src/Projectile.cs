using Cinemachine.Utility;
using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// Script for all rendered sword projectiles in the game
/// </summary>
public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Data the projectile/sword has
    /// </summary>
    DamageData data;

    /// <summary>
    /// Only the player takes damage; other hittable objects pass through and the projectile
    /// survives.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        //if player is colliding with the projectile, then deal damage to the player
        IHittable playerHit = other.gameObject.GetComponent<IHittable>();
        if(playerHit != null)
        {   
            if (other.gameObject.GetComponent<Player>())
            {
                playerHit.OnTakeDamage(data);
                Destroy(gameObject);
            }
        }
    }
    
    /// <summary>
    /// Sets the Damage Data to be dealt by the sword projectile
    /// </summary>
    /// <param name="damageData">Data of the sword projectile</param>
    internal void SetDamageData(DamageData damageData)
    {
        data = damageData;
        // The sender is set to the projectile itself, overriding any sender in the given data.
        data.sender = gameObject;
    }
}

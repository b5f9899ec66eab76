/*
 * Contract for damageable objects. The float overload wraps the damage in DamageData with zero
 * knockback direction and knockback speed 1.
 */
using UnityEngine;

public interface IHittable
{
    public void OnTakeDamage(float _damage) => OnTakeDamage(new DamageData { damage = _damage, knockbackDirection = Vector3.zero, knockbackSpeed = 1 });
    public void OnTakeDamage(DamageData data);
    public void ApplyHitstop(float hitstopWeight);
    public void EndHitstop();
}

/*
 * Carries everything one hit passes to its target: damage, knockback, hit stun, knockdown,
 * hitstop, combo score, and the sender. The three constructors share defaults and differ only in
 * whether heavy and hitStun are supplied. Each copies damage into knockdown and comboScoreValue,
 * so a 10-damage hit knocks down 10 and scores 10.
 */
using UnityEngine;

[System.Serializable]
public struct DamageData
{
    [Header("Basic Info")]
    public float damage;

    [HideInInspector]
    public Vector3 knockbackDirection;


    [Header("Knockback")]
    public float knockbackSpeed;

    public float hitStun;
    [Tooltip("Can attack pierce super armor?")] public bool heavy;
    /// <summary>
    /// Hidden from the Inspector. DamageBox checks this for a Player to credit with the hit.
    /// </summary>
    [HideInInspector] public GameObject sender;
    [HideInInspector] public bool fromOverkrill;

    [Header("Knockdown")]
    public float knockdown;
    public bool canKnockdown;

    [Header("Krill")]
    public bool krillAttack;

    [Header("Hitstop")]
    public float hitstopWeight;
    public float hitstopLength;

    [Header("Combo Value")]
    public float comboScoreValue;

    /// <summary>
    /// Object-initializer use such as new DamageData() { ... } bypasses these constructors and
    /// leaves every unset field zero, hitStun and knockbackSpeed included.
    /// </summary>
    public DamageData(float damage)
    {
        this.damage = damage;
        knockbackDirection = Vector3.zero;
        knockbackSpeed = 5;
        hitStun = 0.5f;
        heavy = false;
        sender = null;
        fromOverkrill = false;
        knockdown = damage;
        canKnockdown = true;
        hitstopLength = 0.2f;
        hitstopWeight = 0.5f;
        comboScoreValue = damage;
        krillAttack = false;
    }

    public DamageData(float damage, bool weight)
    {
        this.damage = damage;
        knockbackDirection = Vector3.zero;
        knockbackSpeed = 5;
        hitStun = 0.5f;
        heavy = weight;
        sender = null;
        fromOverkrill = false;
        knockdown = damage;
        canKnockdown = true;
        hitstopLength = 0.2f;
        hitstopWeight = 0.5f;
        comboScoreValue = damage;
        krillAttack = false;
    }

    /// <summary>
    /// The hitstop argument sets hitStun, while hitstopLength stays 0.2.
    /// </summary>
    public DamageData(float damage, bool weight, float hitstop)
    {
        this.damage = damage;
        knockbackDirection = Vector3.zero;
        knockbackSpeed = 5;
        hitStun = hitstop;
        heavy = weight;
        sender = null;
        fromOverkrill = false;
        knockdown = damage;
        canKnockdown = true;
        hitstopLength = 0.2f;
        hitstopWeight = 0.5f;
        comboScoreValue = damage;
        krillAttack = false;
    }
}

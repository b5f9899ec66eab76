/*
 * Static calls show or hide one bar, through an instance set in Awake; showing hands the bar to
 * the scene's BossEnemy and fills it.
 */
using UnityEngine;

public class BossHealthHUD : MonoBehaviour
{
    [SerializeField] private EnemyHealthBar bossHealthBar;

    /// <summary>
    /// Stays -1 until the first fade-in, so later fade-ins keep the first maximum, not the
    /// second-phase one.
    /// </summary>
    private int bossMaxHealth = -1;

    private static BossHealthHUD instance;

    private void Awake()
    {
        instance = this;
    }

    public static void CallFadeIn()
    {
        instance.FadeInHealthBar();
    }
    
    public static void HideFadeIn()
    {
        instance.Hide();
    }

    public void FadeInHealthBar()
    {
        BossEnemy boss = FindObjectOfType<BossEnemy>();
        bossHealthBar.gameObject.SetActive(true);
        boss.bar = bossHealthBar;
        if (bossMaxHealth == -1)
        {
            bossMaxHealth = (int)boss.maxHealth;
        }
        bossHealthBar.UpdateHealthBar(bossMaxHealth, bossMaxHealth, bossMaxHealth);
    }

    public void Hide()
    {
        bossHealthBar.gameObject.SetActive(false);
    }
}

/*
 * Exposes a parameterless method that fades in the boss health bar.
 */
using UnityEngine;

public class BossHUDCaller : MonoBehaviour
{
    public void Call()
    {
        BossHealthHUD.CallFadeIn();
    }
}

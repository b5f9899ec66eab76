/*
 * Two private hooks start the assigned Kroir singers and play the ending theme AudioSource.
 */
using AI.Boids;
using UnityEngine;

public class CreditsCutsceneController : MonoBehaviour
{
    public KroirManager Kroir;
    public AudioSource EndingTheme;

    private void StartKroir()
    {
        Kroir.StartSingers();
    }
    private void StartTheme()
    {
        EndingTheme.Play();
    }
}

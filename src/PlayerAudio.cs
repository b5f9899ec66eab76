/*
 * Plays the player's sound effects through three child AudioSources found by name, all routed to
 * playerMixer. Start looks up those sources and registers for the mode-swap and move inputs on the
 * PlayerController singleton; OnDestroy removes the same three callbacks. Other components call
 * the public Play methods, which take clips from the serialized fields, several through
 * AudioManager.PlayRandom over a clip array. Some of them skip playing while the emote source is
 * busy, so voice lines don't cut each other off.
 */
using System.Collections.Generic;
using UnityEngine;
using AI;
using AI.Flocking;
using UnityEngine.InputSystem;
using static UnityEngine.GraphicsBuffer;

[RequireComponent(typeof(Player))]
public class PlayerAudio : MonoBehaviour
{
    [Header("Audio List")]
    // player audio
    public AudioClip playerMove;

    public AudioClip[] playerSoloAttack;
    public AudioClip[] playerSwarmAttack;
    public AudioClip[] playerDamaged;


    // swarm audio
    public AudioClip[] swarmMove;
    public AudioClip[] swarmDamaged;

    // construct audio
    public AudioClip[] constructSelect;

    // reactions
    public AudioClip[] swarmDeathReact;
    public AudioClip[] overkrillVoice;

    public AudioClip solo;
    public AudioClip swarm;
    public AudioClip death;
    public AudioClip constructOpen;
    public AudioClip swapSolo;
    public AudioClip swapSwarm;
    public AudioClip dash;
    public AudioClip hitImpact;
    public AudioClip swing;
    public AudioClip overkrillFull;
    
    [Header("Other Audio")]
    public AudioClip error;

    AudioSource moveSrc, actionSrc, emoteSrc;

    private bool playerMoving = false;

    public UnityEngine.Audio.AudioMixerGroup playerMixer;

    // Start is called before the first frame update
    void Start()
    {
        // Each child must exist under exactly these names and carry an AudioSource. Otherwise
        // Start throws before any callback is registered.
        moveSrc = transform.Find("MoveAudio").GetComponent<AudioSource>();
        actionSrc = transform.Find("ActionAudio").GetComponent<AudioSource>();
        emoteSrc = transform.Find("EmoteAudio").GetComponent<AudioSource>();
        
        moveSrc.outputAudioMixerGroup = playerMixer;
        actionSrc.outputAudioMixerGroup = playerMixer;
        emoteSrc.outputAudioMixerGroup = playerMixer;

        moveSrc.clip = playerMove;

        PlayerController.Instance.AddCallback(PlayerController.ControlType.Solo, PlayerController.ActionType.done, "mode_swap", PlaySoloSwap);
        PlayerController.Instance.AddCallback(PlayerController.ControlType.Swarm, PlayerController.ActionType.done, "mode_swap", PlaySwarmSwap);
        PlayerController.Instance.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.doing, "move", PlayPlayerMove);
    }

    private void PlayPlayerMove(InputAction.CallbackContext c)
    {
        // Records only whether there is any movement input, using a zero vector to mean none.
        playerMoving = c.ReadValue<Vector3>() != Vector3.zero;
    }

    /// <summary>
    /// A mode swap that finishes from Swarm mode plays swapSolo. PlaySoloSwap mirrors this, playing
    /// swapSwarm for a swap from Solo mode.
    /// </summary>
    private void PlaySwarmSwap(InputAction.CallbackContext c)
    {
        actionSrc.clip = swapSolo;
        actionSrc.Play();
    }

    private void PlaySoloSwap(InputAction.CallbackContext c)
    {
        actionSrc.clip = swapSwarm;
        actionSrc.Play();
    }

    #region Player Methods

    public void PlaySwarmDamage()
    {
        AudioManager.PlayRandom(actionSrc, swarmDamaged, 1);
    }

    public void PlaySwarmVoice()
    {
        emoteSrc.clip = swarm;
        emoteSrc.Play();
    }

    public void PlaySoloVoice()
    {
        emoteSrc.clip = solo;
        emoteSrc.Play();
    }

    /// <summary>
    /// Skipped while any emote is playing, so this voice never interrupts another line.
    /// </summary>
    public void PlayOverkrillVoice()
    {
        if (!emoteSrc.isPlaying)
        {
            AudioManager.PlayRandom(emoteSrc, overkrillVoice, 3.5f);
        }
    }

    public void PlayPlayerDamage()
    {
        AudioManager.PlayRandom(emoteSrc, playerDamaged, 0.75f);
        moveSrc.PlayOneShot(hitImpact);
    }

    public void PlayPlayerDeath()
    {
        actionSrc.clip = death;
        actionSrc.Play();

        // Only the first swarmDeathReact clip is used, so that array needs at least one entry.
        emoteSrc.clip = swarmDeathReact[0];
        emoteSrc.Play();
    }

    /// <summary>
    /// attackNum indexes playerSoloAttack directly and must be within its length. PlayOneShot at
    /// 1.25 volume lets overlapping hits layer instead of replacing each other, while the swing
    /// sound goes out on the move source.
    /// </summary>
    public void PlaySoloAttack(int attackNum)
    {
        actionSrc.clip = playerSoloAttack[attackNum];
        actionSrc.PlayOneShot(actionSrc.clip, 1.25f);
        moveSrc.PlayOneShot(swing);
    }

    public void PlaySwarmAttack(int attackNum)
    {
        actionSrc.clip = playerSwarmAttack[attackNum];
        actionSrc.PlayOneShot(actionSrc.clip, 1.25f);
        moveSrc.PlayOneShot(swing);
    }

    public void PlayConstructSound()
    {
        actionSrc.clip = constructOpen;
        actionSrc.Play();
    }

    public void PlayOverkrillFull()
    {
        actionSrc.clip = overkrillFull;
        actionSrc.PlayOneShot(actionSrc.clip, 2);
    }

    /// <summary>
    /// Random.Range with int arguments excludes max, so (0, 3) picks index 0, 1 or 2 of
    /// constructSelect. The emote volume is reset to 1 before playing.
    /// </summary>
    public void PlayConstructVoice(int min, int max)
    {
        if (!emoteSrc.isPlaying)
        {
            emoteSrc.volume = 1f;
            emoteSrc.clip = constructSelect[Random.Range(min, max)];
            emoteSrc.Play();
        }
    }

    public void PlayDash()
    {
        actionSrc.PlayOneShot(dash);
    }

    public void PlayError()
    {
        actionSrc.PlayOneShot(error, 7.0f);
    }

    private void OnDestroy()
    {
        PlayerController.Instance.RemoveCallback(PlayerController.ControlType.Solo, PlayerController.ActionType.done, "mode_swap", PlaySoloSwap);
        PlayerController.Instance.RemoveCallback(PlayerController.ControlType.Swarm, PlayerController.ActionType.done, "mode_swap", PlaySwarmSwap);
        PlayerController.Instance.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.doing, "move", PlayPlayerMove);
    }

    #endregion
}

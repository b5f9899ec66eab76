/*
 * Releases queued KrillScissorsCurse objects one at a time, at intervals of scissorPlayTime. A
 * single instance is created on demand from a resource prefab the first time anything is queued.
 * Each release either makes a new curse appear or makes an appeared curse attack, depending on the
 * curse's state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KrillScissorsManager : MonoBehaviour
{
    /// <summary>
    /// Created on demand by QueueKrizzors from the KrizzorManager resource.
    /// </summary>
    private static KrillScissorsManager instance;

    private Queue<KrillScissorsCurse> scissorsToManage;
    [SerializeField] private float scissorPlayTime;
    private float timer;

    private void Start()
    {
        // QueueKrizzors may already have created the queue before Start runs, so it is created
        // here only if missing.
        if(scissorsToManage == null)
        {
            scissorsToManage = new Queue<KrillScissorsCurse>();
        }
    }

    private void Update()
    {
        if (scissorsToManage.Count > 0)
        {
            timer -= Time.deltaTime;
            // timer starts at zero, so the first curse is released on the next frame, and after
            // that one curse per scissorPlayTime. Example: with 0.3 s, three queued curses are
            // released about 0, 0.3 and 0.6 s apart.
            if (timer < 0)
            {
                KrillScissorsCurse curse = scissorsToManage.Dequeue();

                // Destroyed curses compare equal to null and are skipped. If every remaining entry
                // is gone, the timer is not reset.
                while (curse == null && scissorsToManage.Count > 0)
                {
                    curse = scissorsToManage.Dequeue();
                }

                if (curse == null)
                {
                    return;
                }

                timer = scissorPlayTime;

                if(curse.MyState == KrillScissorsCurse.State.Uninitialized)
                {
                    curse.Appear();
                }
                else
                {
                    curse.PerformAttack();
                }
                
            }
        }
    }

    public static void QueueKrizzors(KrillScissorsCurse curse)
    {
        if(instance == null)
        {
            instance = Instantiate(Resources.Load<KrillScissorsManager>("KrizzorManager"));
        }

        if(instance.scissorsToManage == null)
        {
            instance.scissorsToManage = new Queue<KrillScissorsCurse>();
        }

        instance.scissorsToManage.Enqueue(curse);
    }
}

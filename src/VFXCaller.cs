/*
 * Plays every particle system in its serialized list together; an empty or unassigned list does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class VFXCaller : MonoBehaviour
{
    [SerializeField]
    private List<ParticleSystem> systems;

    public void Play()
    {
        if (systems == null || systems.Count == 0)
        {
            return;
        }

        for (int i = 0; i < systems.Count; i++)
        {
            systems[i].Play();
        }
    }
}

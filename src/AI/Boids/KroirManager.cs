/*
 * Gathers the KrillSinger components on its direct children at Start, and StartSingers then starts
 * every gathered singer with the shared Director.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace AI.Boids
{
    public class KroirManager : MonoBehaviour
    {
        List<KrillSinger> mSingers = new List<KrillSinger>();

        public PlayableDirector Director;

        void Start()
        {
            // Add all the singers
            foreach (Transform child in transform)
            {
                // A child without a KrillSinger (a plain helper object) is skipped.
                KrillSinger singer = child.transform.GetComponent<KrillSinger>();
                if (singer != null)
                    mSingers.Add(singer);
            }
        }

        public void StartSingers()
        {
            foreach (KrillSinger singer in mSingers)
            {
                // If StartSingers runs before Start, the list is still empty and no singer starts.
                singer.StartSinging(Director);
            }
        }
    }
}

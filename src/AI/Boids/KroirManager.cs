using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace AI.Boids
{
    /// <summary>
    /// Starts every singer among its direct children together, sharing one director.
    /// </summary>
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
                if (child.transform.GetComponent<KrillSinger>() != null)
                    mSingers.Add(child.transform.GetComponent<KrillSinger>());
            }
        }

        public void StartSingers()
        {
            foreach (KrillSinger singer in mSingers)
            {
                singer.StartSinging(Director);
            }
        }
    }
}

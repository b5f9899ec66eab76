/*
 * Stores per-agent AI state as a string-keyed dictionary of BlackboardData values, which
 * behaviour-tree nodes write and read through tree.bb. Writers use the typed UpdateValue
 * overloads. Each overload installs a fresh BlackboardData for its key, so a board made with the
 * copy constructor stops sharing an entry with its source once either side updates that key.
 * Readers either test Contains first or call a getter that throws when the key is absent. The
 * cutscene gate combines the two so that an unset flag counts as false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    [System.Serializable]
    public class Blackboard
    {
        /// <summary>
        /// Keys are compared as case-sensitive strings, and a null key makes the dictionary throw
        /// ArgumentNullException on both reads and writes.
        /// </summary>
        public Dictionary<string, BlackboardData> blackboard = new Dictionary<string, BlackboardData>();

        public Blackboard() { }
        /// <summary>
        /// Adds every entry of other under the same key, so other must not be null.
        /// </summary>
        public Blackboard(Blackboard other)
        {
            foreach (var pair in other.blackboard)
            {
                blackboard.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// This access is read-only and goes through GetValue, so a missing key throws rather than
        /// returning null.
        /// </summary>
        public BlackboardData this[string key]
        {
            get
            {
                return GetValue(key);
            }
        }

        /// <summary>
        /// Creates the entry on the first write and replaces it on later writes, so a repeated key
        /// never hits the duplicate-key exception that Add alone would throw. The other overloads
        /// follow the same pattern for their own value types.
        /// </summary>
        public void UpdateValue(string key, Vector3 value)
        {
            if (!blackboard.ContainsKey(key))
            {
                BlackboardData bd = new BlackboardData(value);
                blackboard.Add(key, bd);
            }
            else
                blackboard[key] = new BlackboardData(value);
        }

        public void UpdateValue(string key, int value)
        {
            if (!blackboard.ContainsKey(key))
            {
                BlackboardData bd = new BlackboardData(value);
                blackboard.Add(key, bd);
            }
            else
                blackboard[key] = new BlackboardData(value);
        }

        public void UpdateValue(string key, float value)
        {
            if (!blackboard.ContainsKey(key))
            {
                BlackboardData bd = new BlackboardData(value);
                blackboard.Add(key, bd);
            }
            else
                blackboard[key] = new BlackboardData(value);
        }

        public void UpdateValue(string key, bool value)
        {
            if (!blackboard.ContainsKey(key))
            {
                BlackboardData bd = new BlackboardData(value);
                blackboard.Add(key, bd);
            }
            else
                blackboard[key] = new BlackboardData(value);
        }

        public void UpdateValue(string key, MonoBehaviour value)
        {
            if (!blackboard.ContainsKey(key))
            {
                BlackboardData bd = new BlackboardData(value);
                blackboard.Add(key, bd);
            }
            else
                blackboard[key] = new BlackboardData(value);
        }
        public void UpdateValue(string key, string value)
        {
            if (!blackboard.ContainsKey(key))
            {
                BlackboardData bd = new BlackboardData(value);
                blackboard.Add(key, bd);
            }
            else
                blackboard[key] = new BlackboardData(value);
        }

        /// <summary>
        /// A missing key throws a plain System.Exception that names the key, so call Contains first
        /// when a key may legitimately be absent.
        /// </summary>
        public BlackboardData GetValue(string key)
        {
            if (blackboard.ContainsKey(key))
            {
                return blackboard[key];
            }
            throw new System.Exception("The key \"" + key + "\" does not exist on the blackboard");
        }

        /// <summary>
        /// Conversion to int is left to BlackboardData.GetInt; this method adds only the
        /// missing-key check.
        /// </summary>
        public int GetInt(string key)
        {
            if (blackboard.ContainsKey(key))
            {
                return blackboard[key].GetInt();
            }
            throw new System.Exception("The key \"" + key + "\" does not exist on the blackboard");
        }
        public bool GetBool(string key)
        {
            if (blackboard.ContainsKey(key))
            {
                return blackboard[key].GetBool();
            }
            throw new System.Exception("The key \"" + key + "\" does not exist on the blackboard");
        }

        public MonoBehaviour GetComponent(string key)
        {
            if (blackboard.ContainsKey(key))
            {
                return blackboard[key].GetComponent();
            }
            throw new System.Exception("The key \"" + key + "\" does not exist on the blackboard");
        }

        public bool Contains(string key)
        {
            return blackboard.ContainsKey(key);
        }
    }
}

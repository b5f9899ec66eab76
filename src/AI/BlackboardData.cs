using UnityEngine;

namespace AI
{
    /// <summary>
    /// One blackboard entry. Each constructor fills the slot of its own type; the other slots keep
    /// their defaults. Entries are replaced on write, never changed in place.
    /// </summary>
    [System.Serializable]
    public class BlackboardData
    {
        public Vector3 vecVal;
        public int intVal;
        public float floatVal;
        public bool boolVal;
        public MonoBehaviour compVal;
        public string strVal;

        public BlackboardData(Vector3 value) { vecVal = value; }
        public BlackboardData(int value) { intVal = value; }
        public BlackboardData(float value) { floatVal = value; }
        public BlackboardData(bool value) { boolVal = value; }
        public BlackboardData(MonoBehaviour value) { compVal = value; }
        public BlackboardData(string value) { strVal = value; }

        public int GetInt()
        {
            return intVal;
        }

        public bool GetBool()
        {
            return boolVal;
        }

        public MonoBehaviour GetComponent()
        {
            return compVal;
        }
    }
}

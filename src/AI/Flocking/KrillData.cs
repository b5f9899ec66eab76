/*
 * Holds one krill's flocking state as plain fields and reports the struct's size in bytes.
 */
using UnityEngine;
namespace AI.Flocking
{
    public struct KrillData
    {
        public Vector3 curPos;
        public Vector3 curDir;
        public Vector3 voxelPos;
        public Vector3 spherePoint;
        public Vector3 sinOffset;
        public float speed;
        public int reached;

        //returns how many bytes this struct consumes.
        public static int Size
        {
            get
            {
                // Five Vector3 fields give 15 floats and speed makes 16, so 16 * 4 + 4 for the int
                // gives 68 bytes.
                return (sizeof(float) * 16) + (sizeof(int) * 1);
            }
        }
    }
}

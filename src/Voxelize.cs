/*
 * Voxelizes this object's mesh with the physics engine instead of triangle tests. CreateVoxels
 * adds a temporary MeshCollider and shifts the object so the collider bounds' minimum corner sits
 * at the world origin. It then tests a temporary box collider at each grid position from the
 * origin and keeps each cell where Physics.ComputePenetration reports overlap. Hits are stored in
 * local space, the transform is restored and both colliders are destroyed.
 */
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class Voxelize : MonoBehaviour
{
    enum VoxelType
    {
        CustomMesh,
        Cube,
        Sphere
    }

    /// <summary>
    /// Local-space centers of overlapping cells; cells that do not overlap go to miss.
    /// </summary>
    List<Vector3> voxels = null;
    List<Vector3> miss = null;

    public int voxelCount = 0;

    [SerializeField] private float voxelHalfSize;
    [SerializeField] private float extraExtent;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        voxelCount = voxels != null ? voxels.Count : 0;
    }

    public float GetHalfSize()
    {
        return voxelHalfSize;
    }

    public void CreateVoxels()
    {
        miss = new List<Vector3>();
        if (voxels != null)
        {
            voxels.Clear();
        }
        else
        {
            voxels = new List<Vector3>();
        }

        MeshFilter mf = GetComponent<MeshFilter>();

        if (!mf.sharedMesh)
        {
            return;
        }

        MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();

        Bounds b = meshCollider.bounds;
        Vector3 meshExtent = b.extents;
        Debug.Log("Voxel Mesh Center: " + b.center);
        Debug.Log(meshExtent);

        Quaternion prevRot = gameObject.transform.rotation;
        Vector3 prevPos = gameObject.transform.position;
        // Subtracting the center and adding the extents puts the bounds' minimum corner at the
        // world origin, where PointToPos starts the grid.
        transform.position -= b.center;
        transform.position += meshExtent;

        Vector3 meshSize = meshExtent * 2.0f;
        // Cells per axis are the extent over the half size, rounded up. An extent of 1 with
        // voxelHalfSize 0.25 gives 4 cells of 0.5, covering the full width of 2.
        int x = Mathf.CeilToInt(meshExtent.x / voxelHalfSize);
        int y = Mathf.CeilToInt(meshExtent.y / voxelHalfSize);
        int z = Mathf.CeilToInt(meshExtent.z / voxelHalfSize);

        BoxCollider voxelCollider = gameObject.AddComponent<BoxCollider>();
        // The box takes the object's scale, so its size is divided by it to keep world-sized cells.
        Vector3 scale = transform.lossyScale;
        voxelCollider.size = new Vector3(voxelHalfSize / scale.x, voxelHalfSize / scale.y, voxelHalfSize / scale.z) * 2.0f;
        voxelCollider.center = Vector3.zero;

        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                for (int k = 0; k < z; k++)
                {
                    Vector3 pos = PointToPos(new Vector3Int(i, j, k));
                    Vector3 dir;
                    float dist;

                    if (Physics.ComputePenetration(
                        voxelCollider, pos, Quaternion.identity,
                        meshCollider, transform.position, transform.rotation,
                        out dir, out dist))
                    {
                        // Converted to local space while shifted, so the stored points stay on the
                        // mesh after the position is restored.
                        voxels.Add(transform.InverseTransformPoint(pos));
                    }
                    else
                    {
                        miss.Add(transform.InverseTransformPoint(pos));
                    }
                }
            }
        }

        this.transform.position = prevPos;
        this.transform.rotation = prevRot;

        // Destroy takes effect at the end of the frame, so the colliders remain until then.
        Destroy(voxelCollider);
        Destroy(meshCollider);
    }

    void OnDrawGizmosSelected()
    {
        if (voxels == null) return;

        Gizmos.color = Color.green;
        foreach (var v in voxels)
        {
            Gizmos.DrawWireCube(this.transform.TransformPoint(v),
                new Vector3(voxelHalfSize, voxelHalfSize, voxelHalfSize) * 2.0f);
        }

        Gizmos.color = Color.red;
        MeshCollider mc = GetComponent<MeshCollider>();
        if (mc == null) return;

        Bounds gb = mc.bounds;
        // The collider bounds are grown by extraExtent on every side. This box is drawn only while
        // the object has a MeshCollider.
        Gizmos.DrawWireCube(gb.center, (gb.extents + (Vector3.one * extraExtent)) * 2.0f);
    }

    /// <summary>
    /// The center of cell i is half a cell plus i cells from the origin, so with halfSize 0.25,
    /// cell 2 sits at 1.25.
    /// </summary>
    private Vector3 PointToPos(Vector3Int point)
    {
        float size = voxelHalfSize * 2;

        return new Vector3(
            voxelHalfSize + point.x * size, 
            voxelHalfSize + point.y * size,
            voxelHalfSize + point.z * size);
    }

    public Vector3[] GetVoxels(int howMany = 0)
    {
        // With no voxels found, or before CreateVoxels has run, the result is empty.
        if (voxels == null || voxels.Count == 0)
        {
            return new Vector3[0];
        }
        // Zero or less returns every point. Otherwise points are taken at the integer step Count /
        // howMany, so 10 voxels and 4 give indices 0, 2, 4, 6.
        if(howMany <= 0)
        {
            return voxels.ToArray();
        }

        List<Vector3> points = new List<Vector3>();

        int step = voxels.Count / howMany;
        for (int i = 0; i < howMany; i++)
        {
            points.Add(voxels[i * step]);
        }

        return points.ToArray();
    }
}

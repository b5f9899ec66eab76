/*
 * Voxelizes the mesh on this object's MeshFilter at runtime when the 8 key is pressed, keeping
 * each cubic cell that touches at least one triangle. CalculateVoxels reads the mesh, builds a
 * Triangle for each index triple, and lays a grid that reaches half a cell past the mesh bounds.
 * It then tests every cell against the triangles with CheckVoxel, which chains a bounds overlap, a
 * plane test and an edge-axis test. Kept cells stay in mesh-local space; GetVoxels samples their
 * centers and the gizmo draws them inside the padded bounds.
 */
using Cinemachine.Utility;
using System;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class OptVoxelize : MonoBehaviour
{
    /// <summary>
    /// Cells that touched the mesh in the last run, in mesh-local coordinates; null until the first
    /// run, then cleared and refilled on each later run.
    /// </summary>
    private List<Bounds> voxels = null;
    private List<Bounds> triBounds = null;

    private Mesh meshToVoxelize = null;
    /// <summary>
    /// Mesh bounds grown by half a cell on every side; this is the grid's extent and the red gizmo
    /// box.
    /// </summary>
    private Bounds trueMeshBounds;
    [SerializeField] public int resolution = 25;
    private float halfSize = 0;

    /// <summary>
    /// Copied from voxels.Count every frame so the inspector shows the last result.
    /// </summary>
    [SerializeField] public int voxelCount = 0;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            CalculateVoxels();
        }

        voxelCount = voxels != null ? voxels.Count : 0;
    }

    public void CalculateVoxels()
    {
        if (voxels != null)
        {
            voxels.Clear();
        }
        else
        {
            voxels = new List<Bounds>();
        }

        MeshFilter mf = null;
        if (TryGetComponent(out mf))
        {
            meshToVoxelize = mf.sharedMesh;
        }

        // The filter's mesh is read again on every run. If the object has no filter, the mesh from
        // an earlier run is used again.
        if (meshToVoxelize == null)
        {
            Debug.Log("No Mesh To Voxelize!");
            return;
        }

        if (meshToVoxelize.isReadable == false)
        {
            Debug.Log($"Mesh {meshToVoxelize} is not readable, please fix the asset!");
            return;
        }

        Vector3[] vertices = meshToVoxelize.vertices;
        int[] triangles = meshToVoxelize.triangles;

        Debug.Log("Vertex Count: " + vertices.Length);
        Debug.Log("Tri Count: " + (triangles.Length / 3));

        List<Triangle> tris = new List<Triangle>();
        triBounds = new List<Bounds>();

        for (int i = 0; i < triangles.Length; i += 3)
        {
            Debug.Log("Creating Triangle");
            var tri = new Triangle(vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]]);
            tris.Add(tri);
            triBounds.Add(tri.triBounds);
        }

        meshToVoxelize.RecalculateBounds();
        var bounds = meshToVoxelize.bounds;

        // The longest bounds axis split into resolution parts sets the cell edge: a 3×2×1 mesh at
        // resolution 25 gives 0.12, and halfSize 0.06.
        float voxelSize = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z) / resolution;
        halfSize = voxelSize / 2.0f;

        // Padding by half a cell keeps triangles lying on the bounds faces inside the grid; the
        // 3×2×1 example grows to 3.12×2.12×1.12.
        Vector3 min = bounds.min - new Vector3(halfSize, halfSize, halfSize);
        Vector3 max = bounds.max + new Vector3(halfSize, halfSize, halfSize);

        Vector3 size = max - min;

        trueMeshBounds.SetMinMax(min, max);

        // Rounded up so the grid covers the padded box: 26, 18 (from 17.67) and 10 (from 9.33) in
        // the example. The longest axis nominally comes to resolution + 1.
        int width = Mathf.CeilToInt(size.x / voxelSize);
        int height = Mathf.CeilToInt(size.y / voxelSize);
        int depth = Mathf.CeilToInt(size.z / voxelSize);

        Debug.Log($"Width: {width}");
        Debug.Log($"Height: {height}");
        Debug.Log($"Depth: {depth}");

        for (int x = 0; x < width; x++)
        {
            Debug.Log("X: " + x);
            for (int y = 0; y < height; y++)
            {
                Debug.Log("Y: " + y);
                for (int z = 0; z < depth; z++)
                {
                    Debug.Log("Z: " + z);
                    // Cell centers sit half a cell in from min, so cell 0 spans min to min +
                    // voxelSize.
                    Vector3 localPos = new Vector3(x, y, z) * voxelSize + min + Vector3.one * halfSize;
                    Bounds voxel = new Bounds(localPos, Vector3.one * voxelSize);

                    // Stopping at the first hit adds a cell only once; the worst case costs cells
                    // times triangles checks.
                    foreach (var tri in tris)
                    {
                        if (CheckVoxel(voxel, tri))
                        {
                            voxels.Add(voxel);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rejects with the cheapest test first: triangle bounds against the cell, then the triangle's
    /// plane, then the nine edge-cross axes. Together these cover the box face axes, the triangle
    /// normal and the edge axes, so true means none of them separates the two.
    /// </summary>
    private bool CheckVoxel(Bounds voxel, Triangle tri)
    {
        if (!Intersect(voxel, tri))
        {
            return false;
        }
        Debug.Log("Passed AABB");

        // (b−a)×(c−b) equals (b−a)×(c−a), so this normal points the same way as the Triangle's
        // own.
        var edge1 = tri.b - tri.a;
        var edge2 = tri.c - tri.b;
        var normal = Vector3.Normalize(Vector3.Cross(edge1, edge2));

        // The plane keeps n·a as its distance. Intersect(Plane, Bounds) compares n·center against
        // that same stored value.
        var plane = new Plane(normal, Vector3.Dot(normal, tri.a));

        if (!Intersect(plane, voxel))
        {
            return false;
        }
        Debug.Log("Passed Plane Check");

        return TestAABBTri(voxel, tri);
    }

    private bool Intersect(Bounds aabb, Triangle tri)
    {
        Bounds triBounds = tri.triBounds;

        return
            aabb.min.x <= triBounds.max.x && aabb.max.x >= triBounds.min.x &&
            aabb.min.y <= triBounds.max.y && aabb.max.y >= triBounds.min.y &&
            aabb.min.z <= triBounds.max.z && aabb.max.z >= triBounds.min.z;
    }

    /// <summary>
    /// r is the box's half-extent projected onto the normal, and the box straddles the plane when
    /// the center's offset is within r. Example: normal (0,1,0), distance 1, center y 1.3 and
    /// extents 0.2 give r 0.2 and offset 0.3, so the result is false.
    /// </summary>
    private bool Intersect(Plane p, Bounds aabb)
    {
        Vector3 c = aabb.center;
        Vector3 e = aabb.max - c;

        Vector3 absNormal = new Vector3(Mathf.Abs(p.normal.x), Mathf.Abs(p.normal.y), Mathf.Abs(p.normal.z));
        float r = Vector3.Dot(e, absNormal);

        float s = Vector3.Dot(p.normal, c);

        return Mathf.Abs(s - p.distance) <= r;
    }

    /// <summary>
    /// Works with corners relative to the box center. Each world axis crossed with each triangle
    /// edge gives a candidate axis. The cell is separated when the triangle's projected interval
    /// lies wholly past the box's projected radius on either side.
    /// </summary>
    private bool TestAABBTri(Bounds aabb, Triangle tri)
    {
        Vector3[] axises = new Vector3[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };

        var v0 = tri.a - aabb.center;
        var v1 = tri.b - aabb.center;
        var v2 = tri.c - aabb.center;

        var triEdges = new Vector3[] { v1 - v0, v2 - v1, v0 - v2 };

        for (int i = 0; i < 3; i++)
        {
            Vector3 a = axises[i];
            for (int j = 0; j < 3; j++)
            {
                Vector3 b = triEdges[j];
                // An edge parallel to the world axis gives a zero axis; every projection and
                // boxProj are then 0, so that pair never separates.
                Vector3 axis = Vector3.Cross(a, b);

                float triProj0 = Vector3.Dot(axis, v0);
                float triProj1 = Vector3.Dot(axis, v1);
                float triProj2 = Vector3.Dot(axis, v2);

                float boxProj = aabb.extents.x * Mathf.Abs(axis.x) + aabb.extents.y * Mathf.Abs(axis.y) + aabb.extents.z * Mathf.Abs(axis.z);

                float triMin = Mathf.Min(Mathf.Min(triProj0, triProj1), triProj2);
                float triMax = Mathf.Max(Mathf.Max(triProj0, triProj1), triProj2);
                if (triMin > boxProj || triMax < -boxProj)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns count centers spread evenly over the list, or all of them when count is zero or
    /// less. Example: 10 voxels with count 4 give interval 2.5 and indices 0, 2, 5, 7.
    /// </summary>
    public Vector3[] GetVoxels(int count)
    {
        if (count <= 0) count = voxels.Count;

        List<Vector3> points = new List<Vector3>();
        float interval = (float)voxels.Count / count;

        for(int i = 0; i < count; i++)
        {
            points.Add(voxels[(int)(i * interval)].center);
        }

        return points.ToArray();
    }

    public float GetHalfSize()
    {
        return halfSize;
    }

    /// <summary>
    /// Cell centers are moved to world space but keep their local sizes.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (voxels == null) return;

        Gizmos.color = Color.red;
        Bounds bounds = trueMeshBounds;
        bounds.center = this.transform.TransformPoint(bounds.center);
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        Gizmos.color = Color.green;
        foreach (var v in voxels)
        {
            var pos = this.transform.TransformPoint(v.center);
            var size = v.size;
            Gizmos.DrawWireCube(pos, size);
        }
    }

    /// <summary>
    /// Holds the three corners and their axis-aligned bounds, worked out once so every cell test
    /// can reuse them.
    /// </summary>
    private class Triangle
    {
        public Vector3 a { get; private set; }
        public Vector3 b { get; private set; }
        public Vector3 c { get; private set; }
        public Bounds triBounds { get; private set; }

        public Vector3 normal { get; private set; }

        public Triangle(Vector3 a, Vector3 b, Vector3 c)
        {
            this.a = a;
            this.b = b;
            this.c = c;


            Vector3 minBounds = Vector3.Min(Vector3.Min(a, b), c);
            Vector3 maxBounds = Vector3.Max(Vector3.Max(a, b), c);
            Vector3 bCenter = (maxBounds + minBounds) / 2.0f;
            Vector3 bSize = (maxBounds - minBounds).Abs();
            triBounds = new Bounds(bCenter, bSize);


            var edge1 = b - a;
            var edge2 = c - a;
            normal = Vector3.Normalize(Vector3.Cross(edge1, edge2));
        }
    }
}

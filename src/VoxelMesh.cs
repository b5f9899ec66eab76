/*
 * Editor asset that voxelizes an assigned mesh and stores the result. CalculateVoxels builds
 * Triangles from the mesh, lays a grid of cubic cells starting at the mesh bounds' minimum, and
 * keeps each cell that CheckVoxel finds touching any triangle. The cells, bounds and half cell
 * size are serialized with the asset and kept until the next run. GetVoxels, GetMeshBounds,
 * GetVoxelCount and GetHalfSize read them back.
 */
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;
using Bounds = UnityEngine.Bounds;
using Cinemachine.Utility;

[CreateAssetMenu(fileName = "VoxelMesh", menuName = "CustomAssets/VoxelMesh")]
public class VoxelMesh : ScriptableObject
{
    [SerializeField] public Mesh meshToVoxelize;
    [SerializeField] public Material viewMaterial;
    /// <summary>
    /// Cells along the longest mesh axis; the inspector keeps it between 10 and 100.
    /// </summary>
    [SerializeField, Range(10, 100)] public int resolution = 10;

    /// <summary>
    /// Hidden but serialized so the result is saved with the asset.
    /// </summary>
    [SerializeField, HideInInspector] private List<Bounds> voxels = new List<Bounds>();
    [SerializeField, HideInInspector] private Bounds trueMeshBounds;
    [SerializeField, HideInInspector] private float halfSize = 0;

    public void CalculateVoxels()
    {
        // Cleared before the checks below, so a run that returns early leaves no cells from a
        // previous run.
        if (voxels != null)
        {
            voxels.Clear();
        }
        else
        {
            voxels = new List<Bounds>();
        }

        if (meshToVoxelize == null)
        {
            Debug.Log("No Mesh To Voxelize!");
            return;
        }

        // Reading vertices and triangles needs CPU access to the mesh, so an unreadable mesh stops
        // the run.
        if (meshToVoxelize.isReadable == false)
        {
            Debug.Log($"Mesh {meshToVoxelize} is not readable, please fix the asset!");
            return;
        }

        Vector3[] vertices = meshToVoxelize.vertices;
        int[] triangles = meshToVoxelize.triangles;

        Debug.Log("Vertex Count: " +  vertices.Length);
        Debug.Log("Tri Count: " + (triangles.Length / 3));

        List<Triangle> tris = new List<Triangle>();
        for(int i = 0; i < triangles.Length; i+=3)
        {
            Debug.Log("Creating Triangle");
            tris.Add(new Triangle(vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]]));
        }

        meshToVoxelize.RecalculateBounds();
        var bounds = meshToVoxelize.bounds;

        // At resolution 10, a mesh whose longest side is 4 gets 0.4-unit cells and halfSize 0.2.
        float voxelSize = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z) / resolution;
        halfSize = voxelSize / 2.0f;
        // The grid is not padded: it starts at bounds.min, and trueMeshBounds equals the mesh's
        // own bounds.
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        Vector3 size = max - min;

        trueMeshBounds.SetMinMax(min, max);

        // Worked example for the 4×2×1 mesh: 10×5×3 cells. The last z layer runs past the bounds
        // by 0.2. A flat side, as a plane's, still gets one layer.
        int width = Mathf.CeilToInt(Mathf.Max(size.x / voxelSize, 1));
        int height = Mathf.CeilToInt(Mathf.Max(size.y / voxelSize, 1));
        int depth = Mathf.CeilToInt(Mathf.Max(size.z / voxelSize, 1));

        Debug.Log($"Width: {width}");
        Debug.Log($"Height: {height}");
        Debug.Log($"Depth: {depth}");

        for (int x = 0; x < width; x++)
        {
            Debug.Log("X: " +  x);
            for (int y = 0; y < height; y++)
            {
                Debug.Log("Y: " + y);
                for (int z = 0; z < depth; z++)
                {
                    Debug.Log("Z: " + z);
                    // Cell (x, y, z) is centered half a cell in from min along each axis.
                    Vector3 localPos = new Vector3(x, y, z) * voxelSize + min + Vector3.one * halfSize;
                    Bounds voxel = new Bounds(localPos, Vector3.one * voxelSize);

                    foreach(var tri in tris)
                    {
                        // The first triangle that hits adds the cell and ends the loop, so no cell
                        // is added twice.
                        if(CheckVoxel(voxel, tri))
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
    /// Three stages, cheapest first: bounds overlap, plane against box, then edge-cross axes. A
    /// cell passes only if none of them separates it from the triangle.
    /// </summary>
    private bool CheckVoxel(Bounds voxel, Triangle tri)
    {
        if (!Intersect(voxel, tri))
        {
            return false;
        }
        Debug.Log("Passed AABB");


        var edge1 = tri.b - tri.a;
        var edge2 = tri.c - tri.b;
        var normal = Vector3.Normalize(Vector3.Cross(edge1, edge2));

        // The plane's distance holds n·a, and Intersect(Plane, Bounds) measures the box center
        // against that same value.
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
    /// Compares the center's distance from the plane with the box's half-extent projected onto the
    /// normal. Example: normal (1,0,0), distance 2, center x 2.1 and extents 0.2 give offset 0.1 ≤
    /// 0.2, so the result is true.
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
    /// Moves the corners so the box center is the origin. It tests the nine axes formed by crossing
    /// each world axis with each triangle edge, and separates when the triangle's projection misses
    /// [−boxProj, boxProj].
    /// </summary>
    private bool TestAABBTri(Bounds aabb, Triangle tri)
    {

        Vector3[] axises = new Vector3[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };

        var v0 = tri.a - aabb.center;
        var v1 = tri.b - aabb.center;
        var v2 = tri.c - aabb.center;

        var triEdges = new Vector3[] {v1-v0, v2-v1, v0-v2};

        for(int i = 0;i<3;i++)
        {
            Vector3 a = axises[i];
            for(int j = 0;j<3;j++)
            {
                Vector3 b = triEdges[j];
                // An edge lying along the world axis gives a zero axis, so every projection is 0
                // and this pair never rejects.
                Vector3 axis = Vector3.Cross(a,b);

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

    public Bounds GetMeshBounds()
    {
        return trueMeshBounds;
    }

    /// <summary>
    /// Spreads count samples evenly over the stored cells, or returns all of them for zero or less.
    /// For example, 10 cells and count 4 give indices 0, 2, 5, 7.
    /// </summary>
    public Vector3[] GetVoxels(int count)
    {

        if (count <= 0) count = voxels.Count;

        List<Vector3> points = new List<Vector3>();
        float interval = (float)voxels.Count / count;

        for (int i = 0;i<count;i++)
        {
            points.Add(voxels[(int)(i * interval)].center);
        }

        return points.ToArray();
    }

    public int GetVoxelCount() 
    {
        return voxels.Count;
    }

    public float GetHalfSize()
    {
        return halfSize;
    }

    /// <summary>
    /// Caches the corners and their bounds so the overlap test does not recompute them for every
    /// cell.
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

using Cinemachine.Utility;
using UnityEngine;

/// <summary>
/// Debug view: rebuilds the box and triangle from the inspector fields every frame and tints the
/// gizmo red while they overlap.
/// </summary>
public class TriOverlapTest : MonoBehaviour
{
  [SerializeField] public Vector3 aabbPos = Vector3.zero;
  [SerializeField] public Vector3 aabbSize = Vector3.one;

  [SerializeField] public Vector3 triPointA = new Vector3(1, 0, 0);
  [SerializeField] public Vector3 triPointB = new Vector3(0, 1, 0);
  [SerializeField] public Vector3 triPointC = new Vector3(0, 0, 1);

  class Triangle
  {
    public Vector3 a { get; private set; }
    public Vector3 b { get; private set; }
    public Vector3 c { get; private set; }
    public Bounds triBounds { get; private set; }
    public Vector3 normal { get; private set; }


    public Triangle(Vector3 a, Vector3 b, Vector3 c)
    {
      this.a = a; this.b = b; this.c = c;
      // Component-wise min and max of the three corners give the triangle's axis-aligned box, e.g.
      // (1,0,0),(0,1,0),(0,0,1) gives a unit cube from 0 to 1.
      Vector3 min = Vector3.Min(Vector3.Min(a, b), c);
      Vector3 max = Vector3.Max(Vector3.Max(a, b), c);

      Vector3 center = (max + min) / 2;
      Vector3 size = (max - min).Abs();
      triBounds = new Bounds(center, size);

      Vector3 AB = b - a;
      Vector3 AC = c - a;
      // Three collinear points give a zero cross product, so the normal is zero and every later
      // plane test passes trivially.
      normal = Vector3.Normalize(Vector3.Cross(AB, AC));
    }
  }

  private bool overlap = false;
  // Start is called once before the first execution of Update after the MonoBehaviour is created
  void Start()
  {

  }

  // Update is called once per frame
  void Update()
  {
    Triangle tri = new Triangle(triPointA, triPointB, triPointC);
    Bounds aabb = new Bounds(aabbPos, aabbSize);
    overlap = CheckOverlap(aabb, tri);
  }

  /// <summary>
  /// Three stages, cheapest first: box against box, then triangle plane against box, then
  /// edge-cross axes; any stage can reject early.
  /// </summary>
  private bool CheckOverlap(Bounds aabb, Triangle tri)
  {
    // First, if the bounding boxes don't intersect, then the AABB isn't touching the triangle at all.
    if (!Intersect(aabb, tri))
    {
      return false;
    }

    Debug.Log("Pass AABB Test");

    // Second, if the plane of the triangle doesn't intersect the box, then no part of the triangle is colliding with the box. 

    Vector3 n = Vector3.Normalize(Vector3.Cross(tri.b - tri.a, tri.c - tri.b));
    // Unity's Plane(normal, float) takes the distance with the opposite sign to this dot product,
    // so Intersect below compensates with the subtraction.
    Plane p = new Plane(n, Vector3.Dot(n, tri.a));
    if (!Intersect(p, aabb))
    {
      return false;
    }
    Debug.Log("Pass Plane Test");

    return TestAABBTri(aabb, tri);
  }


  private bool Intersect(Bounds aabb, Triangle tri)
  {
    Bounds triBox = tri.triBounds;
    return (aabb.min.x <= triBox.max.x &&
            aabb.max.x >= triBox.min.x &&
            aabb.min.y <= triBox.max.y &&
            aabb.max.y >= triBox.min.y &&
            aabb.min.z <= triBox.max.z &&
            aabb.max.z >= triBox.min.z);
  }

  private bool Intersect(Plane p, Bounds aabb)
  {
    Vector3 c = aabb.center;
    // e is the half-size of the box on each axis, the same as extents.
    Vector3 e = aabb.max - c;

    Vector3 absNormal = new Vector3(Mathf.Abs(p.normal.x), Mathf.Abs(p.normal.y), Mathf.Abs(p.normal.z));
    // r is how far the box reaches along the normal from its centre, e.g. extents (0.5,0.5,0.5)
    // and normal (0,0,1) give 0.5.
    float r = Vector3.Dot(e, absNormal);

    // Box touches the plane when its centre's signed offset is no larger than r.
    return Mathf.Abs(Vector3.Dot(p.normal, c) - p.distance) <= r;
  }

  private bool TestAABBTri(Bounds aabb, Triangle tri)
  {
    Vector3[] axes = {
      new Vector3(1, 0, 0), // X-axis
      new Vector3(0, 1, 0), // Y-axis
      new Vector3(0, 0, 1)  // Z-axis
    };

    // Working relative to the box centre lets the box be treated as symmetric about the origin
    // with half-size extents.
    Vector3 localA = tri.a - aabb.center;
    Vector3 localB = tri.b - aabb.center;
    Vector3 localC = tri.c - aabb.center;

    Vector3[] triEdges =
    {
      localB - localA,
      localC - localB,
      localA - localC
    };

    // Nine separating-axis candidates: each box axis crossed with each triangle edge.
    foreach (Vector3 axis in axes)
    {
      foreach (Vector3 triEdge in triEdges)
      {
        // Cross products are tested first since they provide 
        // the most information and are the most likely axis to be a SAT axis
        Vector3 test = Vector3.Cross(axis, triEdge);
        Debug.Log("Cross Product: " + test);

        float pA = Vector3.Dot(test, localA);
        float pB = Vector3.Dot(test, localB);
        float pC = Vector3.Dot(test, localC);

        // Projection radius of the box onto the test axis; parallel edge and axis give a zero
        // vector, radius 0, and that axis never rejects.
        float aabbMag = aabb.extents.x * Mathf.Abs(test.x) +
          aabb.extents.y * Mathf.Abs(test.y) +
          aabb.extents.z * Mathf.Abs(test.z);

        float minProj = Mathf.Min(Mathf.Min(pA, pB), pC);
        float maxProj = Mathf.Max(Mathf.Max(pA, pB), pC);

        // A gap on any single axis proves the shapes are apart.
        if (minProj > aabbMag || maxProj < -aabbMag)
        {
          return false;
        }
      }

    }
    return true;
  }

  void OnDrawGizmos()
  {
    if (overlap)
    {
      Gizmos.color = Color.red;
    }
    else
    {
      Gizmos.color = Color.green;
    }

    Gizmos.DrawWireCube(aabbPos, aabbSize);

    Gizmos.DrawLine(triPointA, triPointB);
    Gizmos.DrawLine(triPointB, triPointC);
    Gizmos.DrawLine(triPointC, triPointA);
  }
}

/*
 * Shows a VoxelMesh asset in the scene. On start it puts the asset's source mesh on this object's
 * MeshFilter and MeshRenderer, adding either one if it is missing. When the object is selected in
 * the editor, it draws the asset's stored mesh bounds in red and each stored voxel cell in green.
 * The asset's CalculateVoxels must have run for any cells to appear.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class DisplayVoxelMesh : MonoBehaviour
{
    [SerializeField] public VoxelMesh voxelMesh;
    [SerializeField] public Material meshMat;

    // Start is called before the first frame update
    void Start()
    {
        UpdateRenderComps();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void UpdateRenderComps()
    {
        if (voxelMesh == null) return;

        MeshFilter mf;
        if (!TryGetComponent<MeshFilter>(out mf))
        {
            mf = gameObject.AddComponent<MeshFilter>();
        }

        mf.sharedMesh = voxelMesh.meshToVoxelize;

        MeshRenderer mr;
        if(!TryGetComponent<MeshRenderer>(out mr))
        {
            mr = gameObject.AddComponent<MeshRenderer>();
        }
        mr.shadowCastingMode = ShadowCastingMode.Off;

        // When meshMat is set it takes the place of the asset's viewMaterial; otherwise the asset
        // decides the look.
        if(meshMat == null)
        {
            mr.material = voxelMesh.viewMaterial;
        }
        else
        {
            mr.material = meshMat;
        }
    }

    void OnDrawGizmosSelected()
    {
        if (voxelMesh == null) return;

        Bounds mb = voxelMesh.GetMeshBounds();
        Gizmos.color = Color.red;
        // Only the center is moved into world space. The box keeps its local size, so this
        // object's rotation and scale are not applied to it.
        Gizmos.DrawWireCube(this.transform.TransformPoint(mb.center), mb.size);

        var points = voxelMesh.GetVoxels(0);
        float size = voxelMesh.GetHalfSize() * 2.0f;

        Gizmos.color = Color.green;
        foreach (var p in points)
        {
            Gizmos.DrawWireCube(this.transform.TransformPoint(p), Vector3.one * size);
        }
    }
}

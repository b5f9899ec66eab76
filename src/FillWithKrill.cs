/*
 * Borrows boids from a BoidManager, parents them to this object and steers them toward points of
 * the attached voxel mesh by running a compute shader over per-krill data. Start fetches voxel
 * targets, takes the boids, then builds KrillData so that index i pairs boid i with voxel i. Each
 * frame Update uploads that array to a new GPU buffer, dispatches kernel 0, reads the results back
 * and writes positions and directions onto the boid transforms. The boids go back to the manager
 * on destroy or when backquote is pressed.
 */
using AI.Flocking;
using Cinemachine.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FillWithKrill : MonoBehaviour
{
	[SerializeField] private float minKrillSpeed = 10.0f;
	[SerializeField] private float maxKrillSpeed = 15.0f;
    [SerializeField] private int krillCount = 100;

    private BoidManager boidManager;
	private VoxelMesh voxelMesh;
	private List<Transform> boids;
	private Vector3[] voxels;
	private KrillData[] krillData;

	[SerializeField] private ComputeShader krillComputeShader;
	
	// Start is called before the first frame update
	void Start()
    {
		boidManager = FindObjectOfType<BoidManager>();
		DisplayVoxelMesh displayVoxelMesh;
		// Without a DisplayVoxelMesh, Start stops here, krillData stays null and Update does
		// nothing past the backquote check.
		if (!TryGetComponent(out displayVoxelMesh))
			return;

		voxelMesh = displayVoxelMesh.voxelMesh;
		// Voxels are fetched before GetKrill may lower krillCount, so this array can be longer
		// than the boid list.
		voxels = voxelMesh.GetVoxels(krillCount);

		GetKrill();
		InitKrillData();
    }

    // Update is called once per frame
    void Update()
	{
		if (Input.GetKeyDown(KeyCode.BackQuote))
		{
			DestroyConstruct();
			return;
		}

		if (krillComputeShader == null)
			return;

		if(krillData == null || krillData.Length == 0)
			return;

		krillComputeShader.GetKernelThreadGroupSizes(0, out uint x, out uint y, out uint z);

		ComputeBuffer krillBuffer = new ComputeBuffer(krillData.Length, KrillData.Size);
		krillBuffer.SetData(krillData);

		krillComputeShader.SetBuffer(0, "krill", krillBuffer);
		krillComputeShader.SetFloat("deltaTime", Time.deltaTime);

		// Example: 100 krill with a group size of 64 gives CeilToInt(1.5625) = 2 groups.
		int threadGroupsX = Mathf.CeilToInt(krillData.Length / (float)x);
		krillComputeShader.Dispatch(0, threadGroupsX, 1, 1);

		krillBuffer.GetData(krillData);

		krillBuffer.Dispose();

		for(var i = 0; i < krillData.Length; i++)
		{
			// A NaN from the shader is discarded and the value reseeded from the transform.
			if (krillData[i].curPos.IsNaN())
				krillData[i].curPos = boids[i].localPosition;
			else
				boids[i].localPosition = krillData[i].curPos + krillData[i].sinOffset;

			if (krillData[i].curDir.IsNaN())
				krillData[i].curDir = boids[i].forward;
			else
				boids[i].forward = krillData[i].curDir;

			krillData[i].voxelPos = voxels[i];

			// Once the shader flags a krill as arrived, it gets a new random point within the mesh
			// half-size and speed 1.
			if(krillData[i].reached == 1)
			{
				krillData[i].reached = 0;
				Vector3 spherePoint = UnityEngine.Random.insideUnitSphere * voxelMesh.GetHalfSize();
				krillData[i].spherePoint = spherePoint;

				krillData[i].speed = 1;
			}
		}

		transform.hasChanged = false;
    }

	void InitKrillData()
	{
		krillData = new KrillData[boids.Count];

		for(int i = 0; i < boids.Count; i++)
		{
			krillData[i].curPos = boids[i].localPosition;
			krillData[i].voxelPos = voxels[i];
			krillData[i].spherePoint = Vector3.zero;
			krillData[i].sinOffset = Vector3.zero;

			krillData[i].curDir = krillData[i].voxelPos - krillData[i].curPos;
			krillData[i].speed = UnityEngine.Random.Range(minKrillSpeed, maxKrillSpeed);
		}
	}

	void GetKrill()
	{
		boids = boidManager.TransferBoids(krillCount);

		foreach(Transform krill in boids)
		{
			krill.parent = this.transform;
		}

		// TransferBoids can return fewer than asked for, so krillCount is clamped to the number
		// received.
		if (boids.Count < krillCount)
			krillCount = boids.Count;
	}

	void ReturnKrill()
	{
		boidManager?.ReturnBoids(boids);
		boids?.Clear();
	}

	private void OnDestroy()
	{
		ReturnKrill();
	}
	public void DestroyConstruct()
	{
		ReturnKrill();
		Destroy(gameObject);
	}
}

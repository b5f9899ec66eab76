// Stand-in for UnityEngine.ComputeShader, ComputeBuffer and GraphicsBuffer: the GPU is a device that keeps data and runs nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class ComputeShader : Object
    {
        // Values set, by Shader.PropertyToID id; Dispatch only counts (the kernels' sources are not here).
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        internal readonly Dictionary<(int kernel, int id), ComputeBuffer> buffers = new Dictionary<(int, int), ComputeBuffer>();
        internal int dispatchCount;

        internal ComputeShader(string name)
        {
            this.name = name;
        }

        public void SetFloat(int nameID, float val)
        {
            floats[nameID] = val;
        }

        public void SetFloat(string name, float val)
        {
            SetFloat(Shader.PropertyToID(name), val);
        }

        public void SetInt(int nameID, int val)
        {
            ints[nameID] = val;
        }

        public void SetBuffer(int kernelIndex, int nameID, ComputeBuffer buffer)
        {
            buffers[(kernelIndex, nameID)] = buffer;
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            SetBuffer(kernelIndex, Shader.PropertyToID(name), buffer);
        }

        public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z)
        {
            x = 64;
            y = 1;
            z = 1;
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            dispatchCount++;
        }
    }

    // count * stride bytes of device memory; SetData writes the array's bytes, GetData reads them back.
    public class ComputeBuffer : IDisposable
    {
        private byte[] memory;
        private readonly int count, stride;

        public ComputeBuffer(int count, int stride)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length compute buffer", nameof(count));
            if (stride <= 0) throw new ArgumentException("Attempting to create a compute buffer with a zero stride", nameof(stride));
            this.count = count;
            this.stride = stride;
            memory = new byte[count * stride];
        }

        internal int Count
        {
            get { return count; }
        }

        internal int Stride
        {
            get { return stride; }
        }

        public void SetData(Array data)
        {
            Copy(data, true);
        }

        public void GetData(Array data)
        {
            Copy(data, false);
        }

        public void Dispose()
        {
            memory = null;
        }

        private void Copy(Array data, bool toDevice)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (memory == null) throw new ObjectDisposedException(nameof(ComputeBuffer));
            int elementSize = Marshal.SizeOf(data.GetType().GetElementType());
            int bytes = Math.Min(data.Length * elementSize, memory.Length);
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr p = handle.AddrOfPinnedObject();
                if (toDevice) Marshal.Copy(p, memory, 0, bytes);
                else Marshal.Copy(memory, 0, p, bytes);
            }
            finally
            {
                handle.Free();
            }
        }
    }

    public class GraphicsBuffer
    {
        private GraphicsBuffer()
        {
        }
    }
}

// Stand-in for UnityEngine.ComputeShader, ComputeBuffer and GraphicsBuffer: the GPU is a device that keeps data and runs nothing.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class ComputeShader : Object
    {
        // The kernels' sources are not here: values set are not kept and Dispatch runs nothing.
        internal ComputeShader(string name)
        {
            this.name = name;
        }

        public void SetFloat(int nameID, float val)
        {
        }

        public void SetFloat(string name, float val)
        {
            SetFloat(Shader.PropertyToID(name), val);
        }

        public void SetInt(int nameID, int val)
        {
        }

        public void SetBuffer(int kernelIndex, int nameID, ComputeBuffer buffer)
        {
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            SetBuffer(kernelIndex, Shader.PropertyToID(name), buffer);
        }

        public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z)
        {
            // Fixed at 64, 1, 1 for every kernel, whereas Unity reads the sizes declared by the
            // kernel's numthreads.
            x = 64;
            y = 1;
            z = 1;
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }

    // count * stride bytes of device memory; SetData writes the array's bytes, GetData reads them back.
    public class ComputeBuffer : IDisposable
    {
        private byte[] memory;

        public ComputeBuffer(int count, int stride)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length compute buffer", nameof(count));
            if (stride <= 0) throw new ArgumentException("Attempting to create a compute buffer with a zero stride", nameof(stride));
            memory = new byte[count * stride];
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

// Stand-in for UnityEngine.ComputeBuffer (Unity engine, not available here): count x stride bytes kept in
// memory; SetData and GetData copy arrays of structs in and out.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public sealed class ComputeBuffer : IDisposable
    {
        internal byte[] m_Data;

        public ComputeBuffer(int count, int stride)
        {
            m_Data = new byte[count * stride];
        }

        private static Span<byte> Bytes(Array data) =>
            MemoryMarshal.CreateSpan(ref MemoryMarshal.GetArrayDataReference(data), data.Length * Marshal.SizeOf(data.GetType().GetElementType()));

        /// <summary>Copies the array's bytes to the start of the buffer; it must fit, as in Unity.</summary>
        public void SetData(Array data) => Bytes(data).CopyTo(m_Data);

        /// <summary>Fills the array from the start of the buffer, as far as both reach.</summary>
        public void GetData(Array data)
        {
            var bytes = Bytes(data);
            m_Data.AsSpan(0, Math.Min(bytes.Length, m_Data.Length)).CopyTo(bytes);
        }

        /// <summary>Copies count elements of the array's type from buffer element computeBufferStartIndex to managedBufferStartIndex.</summary>
        public void GetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            int size = Marshal.SizeOf(data.GetType().GetElementType());
            m_Data.AsSpan(computeBufferStartIndex * size, count * size).CopyTo(Bytes(data).Slice(managedBufferStartIndex * size));
        }

        public void Release() => m_Data = null;

        public void Dispose() => Release();
    }
}

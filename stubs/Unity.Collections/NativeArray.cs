// Stand-in for Unity.Collections' NativeArray and Allocator (Unity engine, not available here): an array kept in managed memory.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp
    }

    public struct NativeArray<T> where T : struct
    {
        private readonly T[] m_Buffer;

        // Copies the array's elements, as Unity does.
        public NativeArray(T[] array, Allocator allocator)
        {
            m_Buffer = (T[])array.Clone();
        }

        public int Length => m_Buffer?.Length ?? 0;

        // As Unity: both arrays must have the same length.
        public void CopyTo(T[] array)
        {
            if (array.Length != Length)
                throw new ArgumentException("source and destination length must be the same");
            Array.Copy(m_Buffer, array, Length);
        }
    }
}

using UnityEngine;

namespace Tools.Components.Extensions
{
    public static class ComputeBufferExtensions
    {
        /// <summary>
        /// Reads count elements from the buffer at srcIndex into array at dstIndex; allocates the
        /// array when it is missing or too short, and returns it.
        /// </summary>
        public static T[] GetArrayData<T>(this ComputeBuffer buffer, int count, T[] array, int srcIndex = 0, int dstIndex = 0) where T : struct
        {
            if (array == null || array.Length < dstIndex + count)
            {
                array = new T[dstIndex + count];
            }
            buffer.GetData(array, dstIndex, srcIndex, count);
            return array;
        }
    }
}

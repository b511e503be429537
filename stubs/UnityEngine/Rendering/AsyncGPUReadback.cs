// Stand-in for UnityEngine.Rendering's AsyncGPUReadback (Unity engine, not available here): takes the
// buffer's data when asked and hands it to the callback in a later frame, as Unity does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        internal byte[] m_Data;

        public NativeArray<T> GetData<T>() where T : struct =>
            new NativeArray<T>(MemoryMarshal.Cast<byte, T>(m_Data).ToArray(), Allocator.Temp);
    }

    public static class AsyncGPUReadback
    {
        private static readonly List<(float time, AsyncGPUReadbackRequest request, Action<AsyncGPUReadbackRequest> callback)> s_Pending =
            new List<(float, AsyncGPUReadbackRequest, Action<AsyncGPUReadbackRequest>)>();
        private static Runner s_Runner;

        public static AsyncGPUReadbackRequest Request(ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback)
        {
            if (!s_Runner)
            {
                s_Pending.Clear();
                s_Runner = new GameObject("AsyncGPUReadback").AddComponent<Runner>();
            }
            var request = new AsyncGPUReadbackRequest { m_Data = (byte[])src.m_Data.Clone() };
            s_Pending.Add((Time.time, request, callback));
            return request;
        }

        /// <summary>Runs, on the frame loop, the callbacks of requests made in earlier frames.</summary>
        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                var due = s_Pending.FindAll(p => p.time < Time.time);
                s_Pending.RemoveAll(p => p.time < Time.time);
                foreach (var p in due) p.callback(p.request);
            }
        }
    }
}

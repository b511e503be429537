// Stand-in for UnityEngine.ComputeShader (Unity engine, not available here): records the values, textures
// and buffers set on it; there is no GPU, so Dispatch runs nothing and writes only what the host gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ComputeShader : Object
    {
        private readonly List<string> m_Kernels = new List<string>();
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private readonly Dictionary<string, Func<Array>> m_Writes = new Dictionary<string, Func<Array>>();

        /// <summary>Stand-in only: what was last set under name (kernel-bound textures and buffers under "kernel/name").</summary>
        public object GetRecorded(string name) => m_Values.TryGetValue(name, out var value) ? value : null;

        /// <summary>Numbers kernels in the order they are first asked for.</summary>
        public int FindKernel(string name)
        {
            if (!m_Kernels.Contains(name)) m_Kernels.Add(name);
            return m_Kernels.IndexOf(name);
        }

        public void SetInt(string name, int val) => m_Values[name] = val;

        public void SetInts(string name, params int[] values) => m_Values[name] = values.Clone();

        public void SetFloat(string name, float val) => m_Values[name] = val;

        public void SetVector(string name, Vector4 val) => m_Values[name] = val;

        public void SetMatrix(string name, Matrix4x4 val) => m_Values[name] = val;

        public void SetTexture(int kernelIndex, string name, Texture texture) => m_Values[kernelIndex + "/" + name] = texture;

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => m_Values[kernelIndex + "/" + name] = buffer;

        /// <summary>Stand-in only, the host's call: what each Dispatch writes into the buffer bound under "kernel/name".</summary>
        public void OnDispatch(string name, Func<Array> write) => m_Writes[name] = write;

        /// <summary>No GPU here: nothing runs; the host's writes for this kernel's bound buffers are made.</summary>
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            foreach (var (name, write) in m_Writes)
            {
                if (name.StartsWith(kernelIndex + "/") && GetRecorded(name) is ComputeBuffer buffer) buffer.SetData(write());
            }
        }
    }
}

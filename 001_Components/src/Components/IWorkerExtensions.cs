/*
 * Helpers that read a Barracuda worker's output tensors into a render texture, a float array or a
 * compute buffer. An empty name reads the worker's default output.
 */
using System;
using JetBrains.Annotations;
using Unity.Barracuda;
using UnityEngine;

namespace Components
{
    [PublicAPI] public static class IWorkerExtensions
    {
        public static RenderTexture CopyOutputToTempRT(this IWorker worker, string name, int w, int h, RenderTexture rt = null)
        {
            // A single float channel per texel; reshaping to (1, h, w, 1) requires the output to
            // hold exactly w*h values.
            var fmt = RenderTextureFormat.RFloat;
            var shape = new TensorShape(1, h, w, 1);

            // A passed-in texture is reused; a temporary one taken here must be released by the
            // caller with RenderTexture.ReleaseTemporary.
            if (null == rt)
                rt = RenderTexture.GetTemporary(w, h, 0, fmt);
            if (String.IsNullOrEmpty(name))
            {
                using (var tensor = worker.PeekOutput().Reshape(shape))
                    tensor.ToRenderTexture(rt, 0, 0, 1f, 0f);
            }
            else
            {
                using (var tensor = worker.PeekOutput(name).Reshape(shape))
                    tensor.ToRenderTexture(rt, 0, 0, 1f, 0f);
            }

            return rt;
        }
        
        public static RenderTexture CopyOutputToTempRT(this IWorker worker, int w, int h,
            RenderTexture rt = null) => CopyOutputToTempRT(worker, "", w, h, rt);

        public static float[] GetOutput(this IWorker worker, string name)
        {
            // The peeked tensor belongs to the worker, which frees it.
            var tensor = worker.PeekOutput(name);
            return tensor.ToReadOnlyArray();
        }

        public static ComputeBuffer GetOutputComputeBuff(this IWorker worker, string name, ComputeBuffer outBuffer = null)
        {
            var tensor = worker.PeekOutput(name);
            // A tensor already held in a GPU compute buffer returns that buffer, ignoring
            // outBuffer; otherwise the data is read back and uploaded into outBuffer.
            if (tensor.tensorOnDevice is ComputeTensorData)
                return (tensor.tensorOnDevice as ComputeTensorData).buffer;
            outBuffer.SetData(tensor.ToReadOnlyArray());
            return outBuffer;
        }
    }
}

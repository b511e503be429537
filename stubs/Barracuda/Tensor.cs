// Stand-in for Unity Barracuda's Tensor, TensorShape and tensor data (Unity package, not available here):
// a shape over data held in a ComputeBuffer (as on the GPU) or a float array.
using System;
using UnityEngine;

namespace Unity.Barracuda
{
    public struct TensorShape
    {
        public int batch, height, width, channels;

        public TensorShape(int n, int h, int w, int c)
        {
            batch = n;
            height = h;
            width = w;
            channels = c;
        }

        public TensorShape(int n) : this(n, 1, 1, 1)
        {
        }

        public int length => batch * height * width * channels;

        public override string ToString() => $"({batch}, {height}, {width}, {channels})";
    }

    public interface ITensorData
    {
        float[] Download(TensorShape shape);
    }

    public class ComputeTensorData : ITensorData
    {
        public ComputeBuffer buffer { get; }

        internal ComputeTensorData(ComputeBuffer buffer)
        {
            this.buffer = buffer;
        }

        public float[] Download(TensorShape shape)
        {
            var data = new float[shape.length];
            buffer.GetData(data);
            return data;
        }
    }

    internal class ArrayTensorData : ITensorData
    {
        private readonly float[] m_Array;

        public ArrayTensorData(float[] array)
        {
            m_Array = array;
        }

        public float[] Download(TensorShape shape) => m_Array.AsSpan(0, shape.length).ToArray();
    }

    /// <summary>A tensor views its data without owning it: disposing it frees neither a caller's buffer nor a worker's output.</summary>
    public class Tensor : IDisposable
    {
        public TensorShape shape { get; }

        public ITensorData tensorOnDevice { get; private set; }

        public ITensorData data => tensorOnDevice;

        internal Tensor(TensorShape shape, ITensorData data)
        {
            this.shape = shape;
            tensorOnDevice = data;
        }

        public Tensor(int n, int h, int w, int c, ComputeBuffer srcBuffer) : this(new TensorShape(n, h, w, c), new ComputeTensorData(srcBuffer))
        {
        }

        public Tensor(int n, int h, int w, int c, float[] srcData) : this(new TensorShape(n, h, w, c), new ArrayTensorData((float[])srcData.Clone()))
        {
        }

        /// <summary>The same data under another shape of the same length.</summary>
        public Tensor Reshape(TensorShape newShape)
        {
            if (newShape.length != shape.length) throw new ArgumentException($"Cannot reshape {shape} to {newShape}");
            return new Tensor(newShape, tensorOnDevice);
        }

        public float[] ToReadOnlyArray() => tensorOnDevice.Download(shape);

        /// <summary>The RenderTexture stand-in holds no pixels, so nothing is drawn into it.</summary>
        public void ToRenderTexture(RenderTexture target, int batch = 0, int fromChannel = 0, float scale = 1f, float bias = 0f)
        {
        }

        public void Dispose() => tensorOnDevice = null;
    }
}

// Stand-in for Unity Barracuda's workers (Unity package, not available here): no inference runs; each
// Execute leaves every declared output a zero tensor held in ComputeTensorData, as the GPU worker holds them,
// unless the host gave the model an answer for it (NNModel.AnswerNext).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Barracuda
{
    /// <summary>
    /// Both factories build a ZeroWorker holding one ComputeBuffer per declared output. Each
    /// Execute ignores its inputs, fills every buffer with zeros or the model's queued answer, then
    /// drops all queued answers. PeekOutput returns a new tensor over that buffer.
    /// </summary>
    public interface IWorker : IDisposable
    {
        IWorker Execute(Tensor input);

        IWorker Execute(IDictionary<string, Tensor> inputs);

        Tensor PeekOutput();

        Tensor PeekOutput(string name);
    }

    public static class WorkerFactory
    {
        public enum Type
        {
            ComputePrecompiled,
        }

        public enum Device
        {
            Auto,
        }

        public static IWorker CreateWorker(Type type, Model model) => new ZeroWorker(model);
    }

    public static class ModelExtensions
    {
        public static IWorker CreateWorker(this Model model, WorkerFactory.Device device) =>
            new ZeroWorker(model);
    }

    internal sealed class ZeroWorker : IWorker
    {
        private readonly List<string> m_Names;
        private readonly NNModel m_Source;
        private readonly Dictionary<string, Tensor> m_Outputs = new Dictionary<string, Tensor>();

        public ZeroWorker(Model model)
        {
            m_Names = model.outputs;
            m_Source = model.m_Source;
            for (int i = 0; i < m_Names.Count; i++)
            {
                var shape = model.m_OutputShapes[i];
                m_Outputs[m_Names[i]] = new Tensor(shape, new ComputeTensorData(new ComputeBuffer(shape.length, sizeof(float))));
            }
        }

        public IWorker Execute(Tensor input) => Run();

        public IWorker Execute(IDictionary<string, Tensor> inputs) => Run();

        private IWorker Run()
        {
            foreach (var (name, output) in m_Outputs)
            {
                var values = new float[output.shape.length];
                if (m_Source.m_NextAnswers.TryGetValue(name, out var answer)) answer.CopyTo(values, 0);
                ((ComputeTensorData)output.data).buffer.SetData(values);
            }
            m_Source.m_NextAnswers.Clear();
            return this;
        }

        public Tensor PeekOutput() => PeekOutput(m_Names[0]);

        public Tensor PeekOutput(string name)
        {
            var output = m_Outputs[name];
            return new Tensor(output.shape, output.data);
        }

        public void Dispose()
        {
            foreach (var output in m_Outputs.Values) ((ComputeTensorData)output.data).buffer.Dispose();
            m_Outputs.Clear();
        }
    }
}

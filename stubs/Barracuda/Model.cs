// Stand-in for Unity Barracuda's NNModel, Model and ModelLoader (Unity package, not available here): a
// placeholder asset that declares the network's inputs and outputs instead of holding its weights.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Barracuda
{
    public class NNModel : ScriptableObject
    {
        /// <summary>Stand-in only: the inputs the host declares, 8D shapes as Barracuda gives them (5 height, 6 width, 7 channels).</summary>
        public List<Model.Input> inputs = new List<Model.Input>();

        /// <summary>Stand-in only: each output's name and shape; the first is the default output.</summary>
        public List<(string name, TensorShape shape)> outputs = new List<(string name, TensorShape shape)>();

        internal readonly Dictionary<string, float[]> m_NextAnswers = new Dictionary<string, float[]>();

        /// <summary>Stand-in only, the host's call: what the named output answers on the next Execute of a worker of this model (from its start; the rest stays zero).</summary>
        public void AnswerNext(string output, float[] values) => m_NextAnswers[output] = values;
    }

    public class Model
    {
        public struct Input
        {
            public string name;
            public int[] shape;
        }

        public List<Input> inputs;
        public List<string> outputs;
        internal List<TensorShape> m_OutputShapes;
        internal NNModel m_Source;
    }

    public static class ModelLoader
    {
        public static Model Load(NNModel model) => new Model
        {
            inputs = model.inputs.Select(i => new Model.Input { name = i.name, shape = (int[])i.shape.Clone() }).ToList(),
            outputs = model.outputs.Select(o => o.name).ToList(),
            m_OutputShapes = model.outputs.Select(o => o.shape).ToList(),
            m_Source = model,
        };
    }
}

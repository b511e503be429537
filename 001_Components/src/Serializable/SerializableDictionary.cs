using System;
using System.Collections.Generic;

namespace Components.Serializable
{
    /// <summary>
    /// A dictionary held in a serialized field (FCBlendShape and BlendShapeControl meshes by name).
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}

// Stand-in for the Odin inspector and serializer: the serialized base classes and the attributes.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// This adds nothing, whereas Odin's base class serializes fields that Unity itself cannot.
    /// </summary>
    public class SerializedMonoBehaviour : MonoBehaviour { }

    public class SerializedScriptableObject : ScriptableObject { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string title) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group) { }
    }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }
}

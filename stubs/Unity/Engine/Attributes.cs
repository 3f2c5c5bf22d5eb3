// Stand-in for the Unity engine's inspector attributes and ScriptableObject (Unity engine), written
// for this project's callers. The attributes only mark; SerializeField also tells Instantiate and
// JsonUtility which non-public fields are serialized.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        /// <summary>
        /// Height stays 0 in this stub, where Unity's parameterless SpaceAttribute uses 8.
        /// </summary>
        public SpaceAttribute() { }
        public SpaceAttribute(float height) => this.height = height;
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
    }

    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
        /// <summary>
        /// Both line counts are dropped in this stub, while Unity keeps them in minLines and
        /// maxLines fields.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }


    public class ScriptableObject : Object
    {
        /// <summary>
        /// This only constructs the object, without the Awake and OnEnable calls that Unity's
        /// CreateInstance makes on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}


namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

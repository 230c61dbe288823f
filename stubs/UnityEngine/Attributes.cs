// Stand-in for UnityEngine's script attributes (serialization and inspector hints); only SerializeField and RequireComponent change behaviour.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SelectionBase : Attribute { }

	public class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute {
		/// <summary>
		/// min and max are dropped in this stub; Unity's RangeAttribute keeps them in its public
		/// min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : PropertyAttribute {
		public MultilineAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAreaAttribute : PropertyAttribute {
		public TextAreaAttribute(int minLines, int maxLines) { }
	}
}

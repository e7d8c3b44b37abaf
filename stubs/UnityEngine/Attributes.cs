// Stands in for Unity's script attributes and the UnityEngine.UI namespace (part of the UnityEngine stand-in
// in stubs/; no editor, no renderer, no physics solver). The attributes carry their arguments and do nothing
// else, except SerializeField, which Object.Instantiate reads to decide which private fields it copies.
using System;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute { }

	public class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute {
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute {
		public readonly float height;
		public SpaceAttribute() { height = 8f; }
		public SpaceAttribute(float height) { this.height = height; }
	}

	// Unity declares no AttributeUsage for it, so it compiles on any target (src puts one on a static method).
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) {
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) {
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute {
		public readonly string componentMenu;
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
	}
}

namespace UnityEngine.UI {
	// src only imports this namespace (CarMain.cs); it needs one type to exist.
	internal static class NamespacePlaceholder { }
}

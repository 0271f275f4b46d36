// Stand-in for Unity's script attributes: SerializeField, HideInInspector, RequireComponent, AddComponentMenu, ExecuteInEditMode.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
	public sealed class AddComponentMenu : Attribute {
		/// <summary>
		/// The menu name is dropped here, while Unity keeps it to list the script in the editor's
		/// component menu.
		/// </summary>
		public AddComponentMenu(string menuName) {}
	}
	public sealed class ExecuteInEditMode : Attribute {}
}

// Stand-in for the A* Pathfinding Project's Path (a link in the lock-free stack) and its Guid (unique strings).
namespace Pathfinding {
	public class Path {
		public Path next;
	}
}

namespace Pathfinding.Util {
	public struct Guid {
		readonly System.Guid value;

		Guid(System.Guid value) { this.value = value; }

		public static Guid NewGuid() { return new Guid(System.Guid.NewGuid()); }

		public override string ToString() { return value.ToString(); }
	}
}

namespace Pathfinding {
	/// <summary>
	/// Numeric values fall as the named priority rises, ending with ReallyHigh at zero.
	/// </summary>
	public enum NearestNodePriority {
		ReallyLow = 20,
		Low = 8,
		Normal = 5,
		High = 1,
		ReallyHigh = 0
	}

	public enum NumNeighbours {
		Four = 0,
		Eight = 1
	}

	public enum RayDirection {
		Up = 0,
		Down = 1,
		Both = 2
	}
}

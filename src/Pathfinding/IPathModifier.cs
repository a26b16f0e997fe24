using UnityEngine;

namespace Pathfinding {
	/** Modifier which can post process a path */
	public interface IPathModifier {
		/// <summary>
		/// input and output are ModifierData flags, so one modifier can accept or produce several
		/// formats.
		/// </summary>
		int Priority {
			get;
			set;
		}

		ModifierData input {
			get;
		}

		ModifierData output {
			get;
		}

		void ApplyOriginal (Path p);

		void Apply (Path p, ModifierData source);

		void PreProcess (Path p);
	}
}

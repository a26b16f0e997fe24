using Pathfinding.Util;
using System.IO.Compression;

namespace Pathfinding.Serialization.Zip
{
	/** Option for zip archives */
	public enum ZipOption {
		/** Existing files will be overwritten */
		Always
	}
}

/*
 * File helpers rooted at Application.persistentDataPath, which DataPath caches with a trailing
 * slash on first use.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;

public static class IOUtils
{
	static string dataPath;

	public static readonly string directorySeparator = "/"; 

	public static string DataPath {
		get {
			if (dataPath == null) {
				dataPath = Application.persistentDataPath + directorySeparator;
			}
			return dataPath;
		}
	}

	/// <summary>
	/// Returns its input unchanged; both creation methods still pass their paths through it.
	/// </summary>
	static string FixPaths( string directory ) {
		return directory;
	}

	public static void CreateDirectory( string directory ) {
		directory = FixPaths( directory );
		if ( !Directory.Exists( directory ) ) {
			Directory.CreateDirectory( directory );
		}
	}

	/// <summary>
	/// The argument is appended directly to DataPath; e.g. "saves" becomes persistentDataPath +
	/// "/saves".
	/// </summary>
	public static void CreateDirectoryInDataPath( string directory ) {
		directory = FixPaths( DataPath + directory );
		if ( !Directory.Exists( directory ) ) {
			CreateDirectory( directory );
		}
	}
}

using UnityEngine;

/// <summary>
/// Metadata for a saved-game snapshot. Fields have no defaults and stay null or 0 until set.
/// </summary>
public class GP_SnapshotMeta {
	/// <summary>
	/// The title.
	/// </summary>
	public string Title;
	
	/// <summary>
	/// The description.
	/// </summary>
	public string Description;
	
	/// <summary>
	/// The cover image URL.
	/// </summary>
	public string CoverImageUrl;
	
	/// <summary>
	/// The last modified timestamp.
	/// </summary>
	public long LastModifiedTimestamp;
	
	/// <summary>
	/// The played time.
	/// </summary>
	public long TotalPlayedTime;
}

namespace BNB;

/// <summary> For <see cref="FilePathAttribute"/>.<see cref="FilePathAttribute.Extension"/>. Makes it easy to extend existing properties. </summary>
[System.ComponentModel.Description( "Strings for <span style=\"color: #4EC9B0;\">FilePathAttribute</span>.<span style=\"color: #DCDCDC;\">Extension</span>. Makes it easy to add new extensions to existing properties." )]
public static class FilePathExtensions
{
	/// <summary>
	/// Each value is a comma-separated list of extensions, so several lists can be joined with
	/// another comma.
	/// </summary>
	public const string VOXEL = "vox,vxl";
	public const string IMAGE = "jpg,png";
	public const string VIDEO = "mp4";
}

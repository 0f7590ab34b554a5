/// <summary>
/// The app's bundle version, written into this file by the build in the editor.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string version = "1.0";
}

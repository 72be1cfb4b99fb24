/// <summary>
/// The app's bundle version (kept in step with the player settings by the build).
/// </summary>
public class TrackedBundleVersionInfo
{
	public readonly string version;
	public readonly int index;

	public TrackedBundleVersionInfo(string version, int index)
	{
		this.version = version;
		this.index = index;
	}

	/// <summary>
	/// "version-index", e.g. "1.40-140"; readers take the number before the "-".
	/// </summary>
	public override string ToString()
	{
		return version + "-" + index;
	}
}

public class TrackedBundleVersion
{
	public static readonly TrackedBundleVersionInfo Current = new TrackedBundleVersionInfo("1.40", 140);
}

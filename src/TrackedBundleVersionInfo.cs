// One entry of TrackedBundleVersion's table: a version name and its running index.
public class TrackedBundleVersionInfo
{
	public readonly string version;
	public readonly int index;

	public TrackedBundleVersionInfo(string version, int index)
	{
		this.version = version;
		this.index = index;
	}

	public override string ToString()
	{
		return version;
	}
}

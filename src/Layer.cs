/// <summary>
/// Layer mask helpers. Bit arithmetic only, so they can run in static field initializers.
/// </summary>
public static class Layer
{
	/// <summary>
	/// The mask of every layer except the given ones.
	/// </summary>
	public static int MaskIgnore(params int[] layers)
	{
		int mask = 0;
		foreach (int layer in layers)
		{
			mask |= 1 << layer;
		}
		return ~mask;
	}
}

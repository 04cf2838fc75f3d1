/// <summary>
/// Shared static settings for the visualizer: a 1024-sample history, a Y range from -1 to 1, and
/// one channel.
/// </summary>
public class AudioVisualizerGraph
{
	public const int MAX_HISTORY = 1024;
	public static float YMin = -1f;
	public static float YMax = 1f;
	public const int MAX_CHANNELS = 1;
	public static AudioVisualizerChannel[] channel = new AudioVisualizerChannel[]
	{
		new AudioVisualizerChannel()
	};
}

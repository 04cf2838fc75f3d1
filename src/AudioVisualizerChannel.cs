/// <summary>
/// Fixed-length sample history: Feed moves each value one slot back, drops the last one and stores
/// the newest at index 0.
/// </summary>
public class AudioVisualizerChannel
{
	public bool isActive;
	public float[] data = new float[AudioVisualizerGraph.MAX_HISTORY];

	public void Feed( float val )
	{
		for( int i = AudioVisualizerGraph.MAX_HISTORY - 1; i >= 1; i-- )
		{
			data[i] = data[i - 1];
		}

		data[0] = val;
	}
}

/// <summary>
/// The edit distance between two strings: the fewest single-character insertions, deletions and
/// substitutions that turn one into the other.
/// </summary>
public static class LevenshteinDistance
{
	public static int Compute(string s, string t)
	{
		s = s ?? string.Empty;
		t = t ?? string.Empty;

		int[] previous = new int[t.Length + 1];
		int[] current = new int[t.Length + 1];
		for (int j = 0; j <= t.Length; j++)
		{
			previous[j] = j;
		}

		for (int i = 1; i <= s.Length; i++)
		{
			current[0] = i;
			for (int j = 1; j <= t.Length; j++)
			{
				int cost = s[i - 1] == t[j - 1] ? 0 : 1;
				int best = previous[j] + 1;
				if (current[j - 1] + 1 < best)
				{
					best = current[j - 1] + 1;
				}
				if (previous[j - 1] + cost < best)
				{
					best = previous[j - 1] + cost;
				}
				current[j] = best;
			}

			int[] swap = previous;
			previous = current;
			current = swap;
		}

		return previous[t.Length];
	}
}

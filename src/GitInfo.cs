/*
 * Loads the LocalGitInfo text resource and returns its text as the commit hash, reusing the cached
 * string only while the application is playing, retrying the load while the resource is absent and
 * returning an empty string then.
 */
using UnityEngine;

public class GitInfo {
	private static string _cachedHash = null;
	private static TextAsset _infoFile = null;

	public static TextAsset GetInfoFile()
	{
		if(_infoFile != null)
		{
			return _infoFile;
		}
		
		_infoFile = Resources.Load<TextAsset>("LocalGitInfo");
		
		if(_infoFile != null)
		{
			return _infoFile;
		}

		return null;
	}
	public static string ReadHashFromFile()
	{
		if(GetInfoFile() != null)
		{
			_cachedHash = GetInfoFile().text;
			return _cachedHash;
		}
		
		return string.Empty;
	}

	public static string CurrentCommitHash
	{
		get
		{
			if(Application.isPlaying && _cachedHash != null)
			{
				return _cachedHash;
			}
			
			return GitInfo.ReadHashFromFile ();
		}
	}
}

/*
 * Builds and serves a three-level catalogue of audio clip names read from folders under localPath
 * inside the project's Assets folder. Each top folder becomes an AudioGroupMaster, its subfolders
 * become AudioGroupType entries, their subfolders become AudioClipGroup entries, and the audio
 * files inside those become clip names. ImportAudioClips rebuilds the whole catalogue from disk
 * and resets every PlayerAudioSource and ObjectSounds around the rebuild. The Get methods look
 * entries up by case-insensitive name and fall back to the first entry with a warning when a name
 * is missing. The remaining serializable classes hold named sets of clip groups and the clip name
 * lists themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


[AddComponentMenu("Obvaria/Managers/ AudioClip Manager")]
[Serializable]
public class AudioClipManager : MonoBehaviour
{

    /// <summary>
    /// Relative to Application.dataPath. The last segment, AudioManager, is also the prefix
    /// AudioClipGroup puts on each group path, so group paths come out relative to the Resources
    /// folder named here.
    /// </summary>
    const string localPath = "Project Assets/Resources/AudioManager/";

    public enum ObjectGroup{Collision, Swipe}

    public int selectedType;

    /// <summary>
    /// Filled alongside groupMasterLists in ImportAudioClips with each master folder's name, so
    /// index i here names groupMasterLists[i].
    /// </summary>
    public List<string> listTypes = new List<string>();

    public List<AudioGroupMaster> groupMasterLists = new List<AudioGroupMaster>();

    /// <summary>
    /// Used to cut the last folder name out of type and group directory paths. ImportAudioClips
    /// switches it to a forward slash when running in the macOS editor, and the change stays on the
    /// field afterwards.
    /// </summary>
    string directorySeparator = @"\";

    /// <summary>
    /// Matched case-insensitively against the last four characters of each file path, so only
    /// four-character extensions like these can match.
    /// </summary>
    readonly string[] fileExtensions =
    {
        ".ogg", ".wav", ".mp3", ".aif"
    };

	/// <summary>
	/// Looks a master up by case-insensitive name. A missing name logs a warning and returns the
	/// first master, so callers still get sounds; only an empty catalogue logs an error and returns
	/// null.
	/// </summary>
	public AudioGroupMaster GetGroupMaster(string masterName)
	{
		AudioGroupMaster currentMaster = null;
		if(groupMasterLists.Any())
		{
			currentMaster = groupMasterLists.Find(n => string.Equals(n.groupName, masterName, StringComparison.CurrentCultureIgnoreCase));
		}
		if(currentMaster == null)
		{
			if(groupMasterLists.Count > 0)
			{
				Debug.LogWarning(string.Format("Master list {0} does not exist. Check the AudioClip Manager for information about Master types."
					, masterName));
                currentMaster = groupMasterLists[0];
			}
			else
			{
				Debug.LogError(string.Format("Master list {0} does not exist. Check the AudioClip Manager for information about Master types."
					, masterName));
			}
		}
		return currentMaster;
	}

	/// <summary>
	/// Resolves a master through GetGroupMaster, then a type within it using the same
	/// case-insensitive, fall-back-to-first rule. Returns null when the master can't be resolved or
	/// holds no types, so callers must check the result before using it.
	/// </summary>
	public AudioGroupType GetTypeList(string list, string type = "Default", GameObject caller = null)
	{
		AudioGroupMaster currentMaster = GetGroupMaster(list);

		if(currentMaster == null)
		{
			return null;
		}

		AudioGroupType currentType = null;

		if(currentMaster.Any())
		{
			currentType = currentMaster.Find(type);
		}

		if(currentType == null)
		{
			if(currentMaster.Count > 0)
			{
                Debug.LogWarning(string.Format("Type {0} does not exist in {1}. Check the AudioClip Manager for information about existing types."
					, type, list), caller);
                currentType = currentMaster.First();
			}
			else
			{
                Debug.LogError(string.Format("Type {0} does not exist in {1}. Check the AudioClip Manager for information about existing types."
					, type, list), caller);
				return null;
			}
		}
		
		return currentType;
	}

	/// <summary>
	/// Walks master, type and group in turn. A missing group named Default (any case) quietly
	/// resolves to the type's first group, while any other missing name logs a warning first; for
	/// example, asking for Grass in a type holding only Stone and Wood returns Stone after a
	/// warning. Returns null when no type resolves or the type has no groups.
	/// </summary>
	public AudioClipGroup GetGroup(string list, string type = "Default", string group = "Default", GameObject caller = null)
	{
		AudioGroupType currentType = GetTypeList(list, type);

		if(currentType == null)
		{
			return null;
		}

		AudioClipGroup currentGroup = null;
		if(currentType.Any())
		{
			currentGroup = currentType.Find(group);
		}

		if(currentGroup == null)
		{
			if(string.Equals(group, "Default", StringComparison.CurrentCultureIgnoreCase) && currentType.Count > 0)
			{
                currentGroup = currentType.First();
			}
			else if(currentType.Count > 0)
			{
				Debug.LogWarning(string.Format("The group {0} does not exist in the Type {1} in {2}. Check the AudioClip Manager for information about existing groups."
					, group, type, list), caller);
                currentGroup = currentType.First();
			}
			else
			{
				Debug.LogError(string.Format("The group {0} does not exist in the Type {1} in {2}. Check the AudioClip Manager for information about existing groups."
					, group, type, list), caller);
				return null;
			}
		}

		return currentGroup;
	}

    /// <summary>
    /// Rebuilds the catalogue from disk. PlayerAudioSource objects get EditorPreUpdate before the
    /// lists are cleared and EditorReset afterwards, and ObjectSounds get EditorReset too, so these
    /// calls bracket the rebuild. Resources.FindObjectsOfTypeAll also returns inactive objects and
    /// assets.
    /// </summary>
    public void ImportAudioClips()
    {

        if (UnityEngine.Application.platform == RuntimePlatform.OSXEditor)
            directorySeparator = "/";

        UnityEngine.Object[] psArr = Resources.FindObjectsOfTypeAll(typeof(PlayerAudioSource));

        foreach (PlayerAudioSource ps in psArr)
        {
            ps.EditorPreUpdate();
        }

        // Example: with a data path ending in Assets, this yields .../Assets/Project
        // Assets/Resources/AudioManager/.
        var dir = string.Format("{0}/{1}", Application.dataPath, localPath);
        // Both lists are emptied together before the walk; if the directory is missing, they stay
        // empty after the error is logged.
        groupMasterLists.Clear();
        listTypes.Clear();

        string[] directories;

        try
        {
            directories = System.IO.Directory.GetDirectories(dir);

            if (directories.Length > 0)
                UnityEngine.Debug.Log(string.Format("Directory {0}", directories[0]));

            foreach (var directory in directories)
            {
                // The master folder's name is everything after the last forward slash in its path,
                // and it serves as both the master's groupName and its listTypes entry.
                var folder = directory.Substring(directory.LastIndexOf("/") + 1);
                AudioGroupMaster masterGroup = new AudioGroupMaster(folder);
                groupMasterLists.Add(masterGroup);
                listTypes.Add(folder);
                TypeDirectory(directory, masterGroup);

            }
        }
        catch (DirectoryNotFoundException)
        {
            Debug.LogError(string.Format("The desired AudioManager Directory was not found at: {0}", dir));
        }

        Debug.Log("PlayerAudioSource Count " + psArr.Length);
        foreach (PlayerAudioSource ps in psArr)
        {
            ps.EditorReset();
        }

        UnityEngine.Object[] osArr = Resources.FindObjectsOfTypeAll(typeof(ObjectSounds));

        Debug.Log("ObjectSounds Count " + osArr.Length);
        foreach (ObjectSounds os in osArr)
        {
            os.EditorReset();
        }

        Debug.Log(listTypes.Count);
    }

    /// <summary>
    /// Replaces a master's contents with one AudioGroupType per subfolder of path, then fills each
    /// type through GroupDirectory, passing master/type as the path prefix, for example
    /// Interactive/Default.
    /// </summary>
    void TypeDirectory(string path, AudioGroupMaster masterGroup)
    {

        masterGroup.Clear();

        try
        {
            var directories = Directory.GetDirectories(path);

            foreach (var directory in directories)
            {

                var folder = directory.Substring(directory.LastIndexOf(directorySeparator) + 1);
                
                AudioGroupType audioType = new AudioGroupType(folder);
                masterGroup.Add(audioType);
                GroupDirectory(directory, string.Format("{0}/{1}",
                    masterGroup.groupName, folder), audioType);
            }
        }
        catch (DirectoryNotFoundException)
        {
            Debug.LogWarning(string.Format("No subdirectories were found in {0}", path));
        }

    }

    /// <summary>
    /// Same pattern one level down: each subfolder becomes an AudioClipGroup whose path is
    /// AudioManager/master/type/group, for example AudioManager/Interactive/Default/Grass, and its
    /// files are listed by AudioClipNameFiles.
    /// </summary>
    void GroupDirectory(string path, string masterPath, AudioGroupType audioType)
    {

        audioType.Clear();

        try
        {
            var directories = Directory.GetDirectories(path);

            foreach (var directory in directories)
            {
                var folder = directory.Substring(directory.LastIndexOf(directorySeparator) + 1);

                AudioClipGroup audioGroup = new AudioClipGroup(folder, string.Format("{0}/{1}", masterPath, folder));
                audioType.Add(audioGroup);
                AudioClipNameFiles(directory, audioGroup);
            }
        }
        catch (DirectoryNotFoundException)
        {
            Debug.LogWarning(string.Format("No groups were found in {0}", path));
        }
    }

    /// <summary>
    /// Replaces the group's clip list with the extension-less names of matching files. Clearing
    /// first also drops the null entry that every AudioClipGroup constructor adds, so imported
    /// groups hold only real names.
    /// </summary>
    void AudioClipNameFiles(string path, AudioClipGroup audioGroup)
    {

        audioGroup.Clear();

        try
        {
            var filePaths = Directory.GetFiles(path);

            // A file passes when its last four characters equal a listed extension ignoring case
            // (Step01.WAV ends in .WAV and matches) and its path contains no "._" anywhere.
            foreach (var audioPath in filePaths.Where(clip => fileExtensions.Any(c => string.Equals(c, clip.Substring(clip.Length - 4), StringComparison.CurrentCultureIgnoreCase)) && !clip.Contains("._")))
            {
                var fileName = Path.GetFileNameWithoutExtension(audioPath);
                // A file named only .wav has an empty name once the extension is removed, so it is
                // logged instead of added.
                if (!string.IsNullOrEmpty(fileName))
                {
                    audioGroup.Add(fileName);
                }
                else
                {
                    Debug.LogWarning(string.Format("AudioClip was not found at {0}", audioPath));
                }
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogWarning(string.Format("No files were found in {0}", path));
        }
    }
}

/// <summary>
/// One master folder: its types plus a parallel list of their names at the same indices, which Add
/// and Clear keep in step and Content exposes.
/// </summary>
[Serializable]
public class AudioGroupMaster
{
	public string groupName = "Default";

	[SerializeField]
	List<string> content = new List<string>();

	[SerializeField]
	List<AudioGroupType> types = new List<AudioGroupType>();

	public AudioGroupMaster(string name)
	{
		groupName = name;
	}

	AudioGroupMaster(){}

	public int Count
	{
		get
		{
			return types.Count;
		}
	}

	public void Add(AudioGroupType type)
	{
		types.Add(type);
		content.Add(type.name);
	}

	public void Clear()
	{
		types.Clear();
		content.Clear();
	}

	public bool Any()
	{
		return types.Count > 0;
	}

	public AudioGroupType First()
	{
		return types[0];
	}

	/// <summary>
	/// Case-insensitive; returns null when no type has that name, as List.Find does.
	/// </summary>
	public AudioGroupType Find(string typeName)
	{

		var result = types.Find(t => string.Equals(t.name, typeName, StringComparison.CurrentCultureIgnoreCase));

		return result;
	}
		
	/// <summary>
	/// Index into the types list; an out-of-range id throws from the List indexer.
	/// </summary>
	public AudioGroupType Id(int id)
	{
		return types[id];
	}

	public string[] Content()
	{
		return content.ToArray();
	}

	public string Content(int id)
	{
		return content[id];
	}


}

/// <summary>
/// Same structure as AudioGroupMaster one level down, holding AudioClipGroup entries and a parallel
/// list of their names.
/// </summary>
[Serializable]
public class AudioGroupType
{
    public bool foldout = false;

	public string name = "Default";

	[SerializeField]
	List<string> content = new List<string>();

    [SerializeField]
    List<AudioClipGroup> groups = new List<AudioClipGroup>();

    public AudioGroupType(){}

	public AudioGroupType(string name)
	{
		this.name = name;
	}

    /// <summary>
    /// Returns a new list, so adding to or removing from it leaves this type's groups unchanged;
    /// the group objects themselves are shared.
    /// </summary>
    public List<AudioClipGroup> Get
    {
        get
        {
            return new List<AudioClipGroup>(groups);
        }
    }

    public int Count
    {
        get
        {
            return groups.Count;
        }
    }

	public void Add(AudioClipGroup group)
	{
		groups.Add(group);
		content.Add(group.name);
	}

	public void Clear()
	{
		groups.Clear();
		content.Clear();
	}

	public bool Any()
	{
		return groups.Count > 0;
	}

	public AudioClipGroup First()
	{
		return groups[0];
	}

	public AudioClipGroup Find(string groupName)
	{
		var result = groups.Find(t => string.Equals(t.name, groupName, StringComparison.CurrentCultureIgnoreCase));
		return result;
	}

	public AudioClipGroup Id(int id)
	{
		return groups[id];
	}

	public string[] Content()
	{
		return content.ToArray();
	}

	public string Content(int id)
	{
		return content[id];
	}	
}

[Serializable]
public class ListContent
{
    public string typeName;

    public List<string> list = new List<string>();

    public ListContent(string typeName)
    {
        this.typeName = typeName;
    }

}

/// <summary>
/// Pairs a swipe group and a collision group under one name. Both are built with the one-argument
/// AudioClipGroup constructor, so their path stays unset.
/// </summary>
[Serializable]
public class ObjectType
{
    public int selectedID;
    public string name = "Default";
    public bool foldout = true;
    public AudioClipGroup swipe = new AudioClipGroup("Swipe");
    public AudioClipGroup collision = new AudioClipGroup("Collision");

    public ObjectType() { }

    public ObjectType(string name)
    {
        this.name = name;
    }

}

/// <summary>
/// Both constructors seed one group named Default, so groups is not empty right after construction.
/// </summary>
[Serializable]
public class MusicGroup
{
    public int selectedID;
    public string name = "Default";
    public bool foldout = true;
    public List<AudioClipGroup> groups = new List<AudioClipGroup>();

    public MusicGroup() { groups.Add(new AudioClipGroup("Default")); }

    public MusicGroup(string name)
    {
        this.name = name;
        groups.Add(new AudioClipGroup("Default"));
    }
}

/// <summary>
/// Seeds a Default group in both constructors, the same way MusicGroup does.
/// </summary>
[Serializable]
public class InteractiveType
{
    public int selectedID;
    public string name = "Default";
    public bool foldout = true;
    public List<AudioClipGroup> groups = new List<AudioClipGroup>();

    public InteractiveType() { groups.Add(new AudioClipGroup("Default")); }

    public InteractiveType(string name)
    {
        this.name = name;
        groups.Add(new AudioClipGroup("Default"));
    }
}

/// <summary>
/// A named list of clip names plus the path they live under. Turning a name into a clip is left to
/// callers such as ImpactSoundTrigger, which passes path and a name on.
/// </summary>
[Serializable]
public class AudioClipGroup
{
    public string path;

    public bool foldout = false;

    public string name = "Default";

    [SerializeField]
    List<string> clipNames = new List<string>();

    /// <summary>
    /// Both constructors put a null first entry in clipNames, so a new group has Count 1 until
    /// Clear or an import replaces the list.
    /// </summary>
    public AudioClipGroup(string name = "Default")
    {
        this.name = name;
        clipNames.Add(null);
    }

    public AudioClipGroup(string name, string masterPath)
    {
        this.name = name;
        // Example: masterPath Interactive/Default/Grass gives the path
        // AudioManager/Interactive/Default/Grass.
        this.path = string.Format("AudioManager/{0}",masterPath);
        clipNames.Add(null);
    }

    /// <summary>
    /// A copy of the names, including any null entry, so callers cannot alter the stored list
    /// through it.
    /// </summary>
    public List<string> Get
    {
        get
        {
            return new List<string>(clipNames);
        }
    }

    public int Count
    {
        get
        {
            return clipNames.Count;
        }
    }

    public void Add(string name)
    {
        clipNames.Add(name);
    }

	public void Clear()
    {
        clipNames.Clear();
    }

    public string Id(int id)
    {
        return clipNames[id];
    }

}

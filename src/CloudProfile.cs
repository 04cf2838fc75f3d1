/*
 * Builds a profile name from the static user id, e.g. -1000 gives "profile_-1000".
 */
using UnityEngine;

public class CloudProfile : PersistentSingleton<CloudProfile>
{
    public static int _activeUserID = -1000;

    public string CurrentProfileName
    {
        get
        {
            return "profile_" + _activeUserID.ToString();
        }
    }
}

/*
 * Holds the PlayerAudioSource that a parent AudioTrigger plays through, fetching or adding it on
 * first use, and lets the trigger move the sound's position.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(PlayerAudioSource))
]
public class AudioObject : MonoBehaviour
{

    //Var
    [SerializeField]
    private PlayerAudioSource source;
    public AudioTrigger masterTrigger = null;
    [HideInInspector]
    public bool isSelected = false;


    //Methods
    void Start()
    {
        InitiateSource();
    }

    /// <summary>
    /// Returns at once when a source is cached. Otherwise it finds or adds a PlayerAudioSource and
    /// creates a group when the source reports a Count of zero or less.
    /// </summary>
    public void InitiateSource()
    {
        if (source != null)
        {
            return;
        }
        source = GetComponent<PlayerAudioSource>();
        if (source == null)
            source = gameObject.AddComponent<PlayerAudioSource>();
        if (source != null && source.Count <= 0)
        {
            source.CreateGroup();
        }
    }

    public PlayerAudioSource GetSource()
    {
        InitiateSource();
        return source;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// Clearing the cache first makes an editor Reset fetch the component and group again.
    /// </summary>
    void Reset()
    {
        source = null;
        InitiateSource();
    }
}

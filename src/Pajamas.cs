/*
 * Keeps the list of pajamas the player can pick from and applies the chosen one to two suit
 * materials. Start fills the list with the base pairs, adds the museum pair if the static unlock
 * flag is set, then applies the pair at Settings.PajamasType. UnlockMuseumPajama adds the museum
 * pair at runtime, sets the flag and saves the game.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

public class Pajamas : PersistentSingleton<Pajamas>
{

    /// <summary>
    /// One selectable outfit: the textures for KidSuit and KidSuitOld plus a thumbnail.
    /// </summary>
    [System.Serializable]
    public class PajamasPair
    {
        [SerializeField]
        public string name;
        [SerializeField]
        public Texture2D pajamas;
        [SerializeField]
        public Texture2D pajamasOLD;

        [SerializeField]
        public Texture2D thumbnail;

    }

    public Material KidSuit;
    public Material KidSuitOld;

    [SerializeField]
    [FormerlySerializedAs("Jammies")]
    public List<PajamasPair> BasePajamas;
    [SerializeField]
    public List<PajamasPair> XboxPajamas;

    [SerializeField]
    public PajamasPair MuseumPajama;


    [SerializeField]
    public static bool HasUnlockedMuseumPajama = false;

    /// <summary>
    /// Base pairs in inspector order, then the museum pair once included; Settings.PajamasType
    /// indexes into it.
    /// </summary>
    List<PajamasPair> _activePajamas = new List<PajamasPair>();

    public List<PajamasPair> ActivePajamas
    {
        get
        {
            return _activePajamas;
        }
    }

    /// <summary>
    /// Example: PajamasType 0 applies the first base pair; the museum pair sits right after the
    /// base pairs, at index BasePajamas.Count.
    /// </summary>
    public void ChangePajamas()
    {

        if (Debug.isDebugBuild) Debug.Log("Changing pajama to " + ActivePajamas[Settings.PajamasType].name);
        KidSuit.mainTexture = ActivePajamas[Settings.PajamasType].pajamas;
        KidSuitOld.mainTexture = ActivePajamas[Settings.PajamasType].pajamasOLD;
    }

    public void Start()
    {
        if (Debug.isDebugBuild) Debug.Log("Pajamas initiated");

        PersistentSingleton<Pajamas>.EnsureInitialization();

        IncludeBasePajamas();

        if (Debug.isDebugBuild) Debug.Log("Pajama Manager checking museum pajama state: " + HasUnlockedMuseumPajama);
        if (HasUnlockedMuseumPajama)
        {
            IncludeMuseumPajama();
        }

        ChangePajamas();

    }







    void IncludeBasePajamas()
    {
        foreach (PajamasPair pair in BasePajamas)
        {
            _activePajamas.Add(pair);
        }
    }

    public void UnlockMuseumPajama()
    {
        // The pair is added before the flag is set, so the save below already sees it unlocked.
        IncludeMuseumPajama();

        if (Debug.isDebugBuild) Debug.Log("Museum pajama unlocked");
        HasUnlockedMuseumPajama = true;
        GameFileSerializer.SaveCurrentGameExcludingProgress();
    }

    void IncludeMuseumPajama()
    {
        // Guards against adding the pair twice when both Start and UnlockMuseumPajama reach here.
        if (!_activePajamas.Contains(MuseumPajama))
        {
            if (Debug.isDebugBuild) Debug.Log("Added museum pajama");
            _activePajamas.Add(MuseumPajama);
        }

    }

    /// <summary>
    /// Include all pajamas that were in Xbox Versions
    /// </summary>
    void IncludeXboxPajamas()
    {
        foreach (PajamasPair pair in XboxPajamas)
        {
            if (!_activePajamas.Contains(pair))
            {
                _activePajamas.Add(pair);
            }
        }
    }



}

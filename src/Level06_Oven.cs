/*
 * Counts burnable rigidbodies that enter the oven trigger and brightens the fire light for each
 * one. Each listed item counts only once, because it is removed from burnableItems after burning.
 * A burned item loses its gravity-gun pickup tag and half its velocity, and its mass is multiplied
 * by 10. IsAtMaxTemp and OvenReachedMaxTemp both use burnableItemsNeededForMaxTemp as the
 * threshold.
 */
using UnityEngine;
using System.Collections.Generic;


public class Level06_Oven : EventBase
{
    [SerializeField]                private List<Rigidbody> burnableItems = new List<Rigidbody>();
    [SerializeField]                private Light           fireLight;
    [SerializeField]                private float           fireIntensity = 0.1f;
    [SerializeField]                private float           fireIntensityIncreasePerObject = 0.4f;
    [SerializeField]                private int             burnableItemsNeededForMaxTemp;
    private                                 int             burntItemsCount;

    public                                  bool            IsAtMaxTemp                             { get { return burntItemsCount >= burnableItemsNeededForMaxTemp; } }

    [SerializeField]
    private PlayerAudioSource audioObj01;
    [SerializeField]
    private PlayerAudioSource audioObj02;
    [SerializeField]
    private PlayerAudioSource audioObj03;

    protected override void OnEnable()
    {
        base.OnEnable();
        AudioManager.CheckAndPlay(audioObj01);
        // Applies the starting intensity on enable; with a threshold of 0, the max-temp check
        // already passes here.
        IntensityChanged();
    }
        
    protected override void OtherEnteredTrigger(Collider collider)
    {
        base.OtherEnteredTrigger(collider);
        // AUDIO: Här spelas nog ljudet med att bränna saker i spisen.

        AudioManager.CheckAndPlay(audioObj02);

        if (burnableItems.Contains(collider.attachedRigidbody))
        {
            // With the defaults, the intensity goes from 0.1 to 0.5 after the first item and to
            // 0.9 after the second.
            fireIntensity += fireIntensityIncreasePerObject;
            ++burntItemsCount;
            // Remove gravity gun pickup tag after we've burned an item in the oven so it
            // can stop burning too. Otherwise we risk burning the item past the deadly level
            MultiTag _gravityPickupTag = collider.attachedRigidbody.GetComponent<MultiTag>();
            if (_gravityPickupTag != null)
            {
                _gravityPickupTag.RemoveTag(Tag.GravityGunPickup);
            }
            
            collider.attachedRigidbody.velocity *= 0.5f;
            collider.attachedRigidbody.mass *= 10;
            IntensityChanged();

            burnableItems.Remove(collider.attachedRigidbody);
        }
    }

    public System.Action OvenReachedMaxTemp;

    private void IntensityChanged()
    {
        fireLight.intensity = fireIntensity;

        if (burntItemsCount >= burnableItemsNeededForMaxTemp)
        {
            // audioObj03 plays and the event fires only when a handler is attached, and again on
            // every change once the count is at or past the threshold.
            if (OvenReachedMaxTemp != null)
            {
                AudioManager.CheckAndPlay(audioObj03);
                OvenReachedMaxTemp();
            }
            
            Debug.Log("Achievement unlocked: Pyromaniac");
        }
    }
}

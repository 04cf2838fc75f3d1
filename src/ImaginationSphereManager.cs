using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies the settings of the chosen event onto the sphere, so one scene object can act out any of
/// the listed events.
/// </summary>
public class ImaginationSphereManager : MonoBehaviour
{
	// This is to make life easier in the Inspector GUI.
	public enum                         Event                           { Event01 = 0, Event02, Event03, Event04 };

    [Serializable]
	public class                        ImaginationSphereEvent
	{
		public Event                    @event;
		
        public GameObject               imaginationKeyObject;
        public GameObject               depositPipe;

		public List<GameObject>         imaginationObjects = new List<GameObject>();
	}


    public Event                        activeEvent;

    [SerializeField]
	private ImaginationSphere           sphere;
    [SerializeField]
	private ParticleAttractor           attractor;
    [SerializeField]
	private ParticleSystem              summonedKeyParticles;
    [SerializeField]
	private ConeTrigger                 teddyLightTrigger;

	// Lots of data, but only one can be used at a time. Feel free to add more data types here.
    [SerializeField]
	private List<ImaginationSphereEvent>        events = new List<ImaginationSphereEvent>();
	

	// I love programming. Here's my heart. Hooray.
	private void Awake()
	{
		// Find returns null when no entry matches activeEvent, and the copies below would then
		// throw.
		ImaginationSphereEvent newEvent = events.Find((e) => { return e.@event == activeEvent; });
		

		// Many of these aren't synchronized in the Inspector. Tough balls.
		summonedKeyParticles.transform.parent       = AssetManager.MainCamera.transform;
		summonedKeyParticles.transform.localPosition= Vector3.zero;
		summonedKeyParticles.transform.localRotation= Quaternion.identity;

		sphere.imaginationObjects       = newEvent.imaginationObjects;
		sphere.imaginationKeyObject     = newEvent.imaginationKeyObject;
		sphere.depositPipe              = newEvent.depositPipe;

		sphere.attractor                = attractor;
		sphere.summonedKeyParticles     = summonedKeyParticles;
		sphere.teddyLightTrigger        = teddyLightTrigger;

		// Allow for dynamic setup of references.
		CameraRigReferences.Instance.OnRigChanged += RigChanged;
	}

	// I'm sorry.
	private void RigChanged(CameraRigReferences.RigState state)
	{
		ImaginationSphereEvent newEvent = events.Find((e) => { return e.@event == activeEvent; });


		// Many of these aren't synchronized in the Inspector. Tough juggs. :(
		summonedKeyParticles.transform.parent       = AssetManager.MainCamera.transform;
		summonedKeyParticles.transform.localPosition= Vector3.zero;
		summonedKeyParticles.transform.localRotation= Quaternion.identity;
	
		sphere.imaginationObjects       = newEvent.imaginationObjects;
		sphere.imaginationKeyObject     = newEvent.imaginationKeyObject;
		sphere.depositPipe              = newEvent.depositPipe;
	
		sphere.attractor                = attractor;
		sphere.summonedKeyParticles     = summonedKeyParticles;
		sphere.teddyLightTrigger        = teddyLightTrigger;
	}
}

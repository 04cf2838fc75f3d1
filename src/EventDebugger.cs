/*
 * Holds inspector-set references and flags (nine event objects, a morph sound, a teleport toggle,
 * a function name with a position, and objects to activate), with no behaviour in this class.
 */
using UnityEngine;

public class EventDebugger : MonoBehaviour
{
    public GameObject event01;
    public GameObject event02;
    public GameObject event03;
    public GameObject event04;
    public GameObject event05;
    public GameObject event06;
    public GameObject event07;
    public GameObject event08;
    public GameObject event09;

	[SerializeField]
	private PlayerAudioSource audioMorph;

    public bool teleportToSpecificEvent;

    public bool startSpecificFunction;
    public string specificFunctionName;
    public GameObject specificPos;

    public GameObject[] activateSpecificGameobjects; 
}

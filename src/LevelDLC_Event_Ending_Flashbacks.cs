/*
 * Declares an EventBase subclass that adds no members of its own.
 */
using UnityEngine;

public class LevelDLC_Event_Ending_Flashbacks : EventBase 
{


}

/*
 * Marks rendered after each render, and clears both eyes' flags once the peer has rendered too.
 */
using UnityEngine;
 
public class MorpheusStereoCamera : MonoBehaviour
{
	public bool rendered;
	public MorpheusStereoCamera peer;
	public Camera parentCamera;
	
	void OnPostRender ()
	{
		rendered = true;
		if (peer.rendered)
		{
			rendered = peer.rendered = false;
		}
	}
}

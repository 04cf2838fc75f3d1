/*
 * Pools canisters in a static list filled on Awake. A canister hides itself when it enters an
 * end-point trigger, and takes on a band tile's velocity when it collides with one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level06Event02_Canister : MonoBehaviour
{
	/// <summary>
	/// Holds every canister that has run Awake, inactive ones included. The spawn point reuses the
	/// inactive entries, and nothing here removes any.
	/// </summary>
	public static List<Level06Event02_Canister> canisters = new List<Level06Event02_Canister>();

	void Awake()
	{
		canisters.Add(this);
	}

	void OnTriggerEnter(Collider col)
	{
		Level06Event02_EndPointTrigger band = col.gameObject.GetComponent<Level06Event02_EndPointTrigger>();

		if (band != null)
		{
			gameObject.SetActive (false);
		}
	}

	void OnCollisionEnter(Collision col)
	{
		Level06Event02_BandTile band = col.gameObject.GetComponent<Level06Event02_BandTile> ();

		if (band != null)
		{
			gameObject.GetComponent<Rigidbody>().velocity = band.gameObject.GetComponent<Rigidbody>().velocity;
		}
	}
}

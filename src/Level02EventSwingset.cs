/*
 * While active, the swing seat is pushed in cycles. Each cycle applies swingForce in ten tenths
 * over about one second, then rests. DeactivateSwing stops every coroutine on this component.
 */
using System.Collections;
using UnityEngine;

public class Level02EventSwingset : MonoBehaviour
{
	[SerializeField] private Rigidbody swingSeat;
	[SerializeField] private float timeBetweenSwings = 8f;
	[SerializeField] private Vector3 swingForce = new Vector3(1000f, 100f, 0f);

	public void ActivateSwing()
	{
		StartCoroutine(Swing());
	}

	public void DeactivateSwing()
	{
		StopAllCoroutines();
	}

	private IEnumerator Swing()
	{
		// The push already takes about a second, so with the default 8 s the cycle is 1 s of
		// pushing plus 7 s of rest. Each ActivateSwing call starts another loop.
		float waitTime = timeBetweenSwings - 1f;
		while (true)
		{
			for (int i = 0; i < 10; i++)
			{
				swingSeat.AddRelativeForce(swingForce * 0.1f);
				yield return new WaitForSeconds(0.1f);
			}
			
			yield return new WaitForSeconds(waitTime);
		}
	}
}

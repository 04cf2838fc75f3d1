/*
 * Drives legacy Animation clips for a character moved by a NavMeshAgent, using a small state
 * machine whose states are coroutines picked by name. Start caches the agent, turns off automatic
 * off-mesh-link traversal, configures the clips and starts UpdateLoop, which keeps running
 * whichever coroutine movementState names. The idle and move states blend idle, walk and run clips
 * by horizontal velocity. When the agent reaches an off-mesh link, SelectLinkAnimation records the
 * link endpoints and picks a jump or ladder coroutine, which moves the transform itself, completes
 * the link and returns to idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
[AddComponentMenu ("Obvaria/AI/Utils/Animation")]
public class AgentAnimations : MonoBehaviour
{
	/// <summary>
	/// When true, UpdateLoop stops starting state coroutines and only waits a frame at a time, and
	/// the idle and move loops exit at their next check.
	/// </summary>
	[HideInInspector] public bool overrideAnimations;
	public bool useAnimSpeedMultiplier;
	/// <summary>
	/// Agent speed at which the walk clip plays at speed 1; the midpoint with runAnimationSpeed is
	/// the walk/run switch, e.g. 0.5 and 1 give a threshold of 0.75.
	/// </summary>
	public float walkAnimationSpeed = 0.5f;
	public float runAnimationSpeed = 1f;
	public float animSpeedMultiplier = 1;
	public string[] anims;
	[System.Serializable]
	public class Selection 
	{
		public string name;
		public string animationClip;
		public int selectedID = 0;
		/// <summary>
		/// Starts at -1 so the first CheckSelection sees it differ from selectedID 0 and copies a
		/// clip name.
		/// </summary>
		public int prevID = -1;

		public Selection(string name)
		{
			this.name = name;
		}

		public void EqualizeIDs() 
		{
			prevID = selectedID;
		}

		public bool CompareIDs() 
		{
			return prevID == selectedID;
		}

		public void SetClipName(string clipName)
		{
			animationClip = clipName;
		}
	}
	public Selection idle = new Selection("Idle");
	public Selection walk = new Selection("Walk");
	public Selection run = new Selection("Run");
	public Selection ladderUp = new Selection("LadderUp");
	public Selection ladderDown = new Selection("LadderDown");
	public Selection jump = new Selection("Jump");

	private NavMeshAgent navMeshAgent;
	private Animation animations;	
	/// <summary>
	/// Name of the coroutine method UpdateLoop starts next; StartCoroutine(string) looks the method
	/// up by name, so each value must match a method exactly.
	/// </summary>
	string movementState = "LocomotionIdle";
	/// <summary>
	/// Set by SelectLinkAnimation and read by the jump and ladder coroutines.
	/// </summary>
	private Vector3 linkStart;
	private Vector3 linkEnd;
	private Quaternion linkRot;
	
	public void OnEnable()
    {
		// navMeshAgent is still null on the first enable, so the loop restarts here only on later
		// re-enables; Start launches the first run.
		if(this.navMeshAgent != null)
		{
			StartCoroutine(UpdateLoop());
		}
    }

	public void OnDisable()
    {
        StopAllCoroutines();
    }
	
	void Start()
	{	
		this.navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
		// Links are crossed by the link coroutines, which call CompleteOffMeshLink themselves.
		this.navMeshAgent.autoTraverseOffMeshLink = false;
		AnimationSetup();		
		StartCoroutine(UpdateLoop());
	}
	
	IEnumerator UpdateLoop()
	{		
		while(Application.isPlaying)
		{
			if(!overrideAnimations)
			{
				// Waits for the state coroutine to end; most states set movementState to their
				// successor before ending.
				yield return StartCoroutine(movementState);
			}
			else
			{
				yield return null;
			}
		}
	}
	
	IEnumerator LocomotionIdle()
	{
		// Runs at least one frame, then keeps going while the agent has no remaining distance and
		// no override is set.
		do
		{
			UpdateAnimationBlend();			
			yield return null;
		}
		while(navMeshAgent.remainingDistance==0 && !overrideAnimations);

		if(!overrideAnimations)
		{
			movementState = "LocomotionMove";
		}
	}

	IEnumerator LocomotionMove()
	{		
		do
		{
			UpdateAnimationBlend();			
			yield return null;
			
			// Checked after the yield; breaking leaves movementState on the link coroutine so the
			// next UpdateLoop pass runs it.
			if(navMeshAgent.isOnOffMeshLink)
			{
				movementState = SelectLinkAnimation();
				break;
			}		
		}
		while(navMeshAgent.remainingDistance!=0 && !overrideAnimations);
		
		// Rechecked here so a link break or an override leaves movementState unchanged.
		if(navMeshAgent.remainingDistance==0 && !overrideAnimations)
		{
			movementState = "LocomotionIdle";
		}
	}
	
	IEnumerator LocomotionJumpAnimation()
	{
		string linkAnimationName;
		// Falls back to the idle clip when no jump clip is set.
		if(!string.IsNullOrEmpty(jump.animationClip))
		{
			linkAnimationName = jump.animationClip;
		}
		else
		{
			linkAnimationName = idle.animationClip;
		}

		navMeshAgent.Stop();

		animations.CrossFade(linkAnimationName, 0.1f, PlayMode.StopAll);
		transform.rotation = linkRot;
		
		Vector3 posStartAnim = transform.position;
		
		do 
		{	
			// normalizedTime runs from 0 to 1 over the clip, and ClampForever from AnimationSetup
			// lets it reach 1 so the loop ends. The sine adds an arc: at tlerp 0.5 the height is
			// raised by 0.4.
			float tlerp = animations[linkAnimationName].normalizedTime;
			Vector3 newPos = Vector3.Lerp(posStartAnim, linkEnd, tlerp);
			newPos.y += 0.4f * Mathf.Sin(3.14159f * tlerp);			
			transform.position = newPos;
			
			yield return null;
		} 
		while(animations[linkAnimationName].normalizedTime < 1.0f);

		// After the clip, the agent completes the link, resumes its path and snaps to linkEnd.
		animations.Play(idle.animationClip);
		navMeshAgent.CompleteOffMeshLink();
		navMeshAgent.Resume();
		transform.position = linkEnd;
		movementState = "LocomotionIdle";
	}
	
	IEnumerator LocomotionLadderAnimation()
	{
		// Starting above the link's midpoint means climbing down; at or below it means climbing
		// up.
		Vector3 linkCenter = 0.5f * (linkEnd + linkStart);
		
		string linkAnimationName;
		if(transform.position.y > linkCenter.y)
		{
			if(!string.IsNullOrEmpty(ladderDown.animationClip))
			{
				linkAnimationName = ladderDown.animationClip;
			}
			else
			{
				linkAnimationName = idle.animationClip;
			}
		}		
		else
		{
			if(!string.IsNullOrEmpty(ladderUp.animationClip))
			{
				linkAnimationName = ladderUp.animationClip;
			}
			else
			{
				linkAnimationName = idle.animationClip;
			}
		}

		navMeshAgent.Stop();
		
		Quaternion startRot = transform.rotation;
		Vector3 startPos = transform.position;
		
		// Over 0.2 seconds the character is moved to linkStart and turned to linkRot; the loop
		// exits once tblend reaches blendTime, and position is then snapped exactly.
		float blendTime = 0.2f;
		float tblend = 0.0f;
		do 
		{
			transform.position = Vector3.Lerp(startPos, linkStart, tblend/blendTime);
			transform.rotation = Quaternion.Slerp(startRot, linkRot, tblend/blendTime);
			yield return null;
			tblend += Time.deltaTime;
		} 
		while(tblend<blendTime);

		transform.position = linkStart;		
		
		animations.CrossFade(linkAnimationName, 0.1f, PlayMode.StopAll);
		
		// The link is deactivated while the climb clip plays and activated again once it finishes.
		navMeshAgent.ActivateCurrentOffMeshLink(false);
		do 
		{
			yield return null;
		} 
		while(animations[linkAnimationName].normalizedTime < 1.0f);
		
		navMeshAgent.ActivateCurrentOffMeshLink(true);
		animations.Play(idle.animationClip);
		transform.position = linkEnd;

		//dont call this before link animation is done, otherwise the syncrotization breaks		
		navMeshAgent.CompleteOffMeshLink();
		navMeshAgent.Resume();
				
		movementState = "LocomotionIdle";
	}
	
	string SelectLinkAnimation()
	{		
		// The endpoint nearer the character is taken as the start, so a link works in either
		// direction.
		OffMeshLinkData data = navMeshAgent.currentOffMeshLinkData;

		//find direction of navMeshAgent
	    float distStart = (transform.position - data.startPos).magnitude;
		float distEnd   = (transform.position - data.endPos).magnitude;
				
		if (distStart<distEnd)
		{
			linkStart = data.startPos;
			linkEnd = data.endPos;
		}
		else
		{
			linkStart = data.endPos;
			linkEnd = data.startPos;
		}

		Vector3 dir = linkEnd-linkStart;
		// Height is dropped so the facing rotation stays upright on sloped or vertical links.
		dir.y = 0;
		linkRot = Quaternion.LookRotation(dir);
	
		//select link movement type
		if (data.linkType==OffMeshLinkType.LinkTypeManual)
		{
		    // Manual links are treated as ladders; every other link type uses the jump arc.
		    return "LocomotionLadderAnimation";
		}
		else 
		{
			return "LocomotionJumpAnimation";
		}
	}
	
	private void AnimationSetup()
	{
		// Walk and run share layer 1 and SyncLayer(1) keeps them in step while crossfading.
		animations = gameObject.GetComponent<Animation>();

		//Configurations for animations
		animations[walk.animationClip].layer = 1;
		animations[run.animationClip].layer = 1;
		animations.SyncLayer(1);

		// Optional clips get ClampForever so normalizedTime can reach and hold 1, which the link
		// loops wait for, and play at double speed.
		if(!string.IsNullOrEmpty(jump.animationClip))
		{
			animations[jump.animationClip].wrapMode = WrapMode.ClampForever;
			animations[jump.animationClip].speed = 2;
		}

		if(!string.IsNullOrEmpty(ladderUp.animationClip))
		{
			animations[ladderUp.animationClip].wrapMode = WrapMode.ClampForever;
			animations[ladderUp.animationClip].speed = 2.0f;
		}

		if(!string.IsNullOrEmpty(ladderDown.animationClip))
		{
			animations[ladderDown.animationClip].wrapMode = WrapMode.ClampForever;
			animations[ladderDown.animationClip].speed = 2.0f;
		}

		animations.CrossFade(idle.animationClip, 0.1f, PlayMode.StopAll);
	}
	
	/// <summary>
	/// Clip speeds follow velocity: at 0.5 with walkAnimationSpeed 0.5 and runAnimationSpeed 1,
	/// walk plays at 1 and run at 0.5. A non-positive setting gives speed 0 instead of dividing by
	/// it. Above the walk/run midpoint run plays, above 0.1 walk, at exactly 0 idle; between 0 and
	/// 0.1 the current clip is left playing.
	/// </summary>
	private void UpdateAnimationBlend()
	{
		float threshold = 0.1f;
		Vector3 relativeVelocity = new Vector3(navMeshAgent.velocity.x, 0f, navMeshAgent.velocity.z);
		float velocityMagnitude = relativeVelocity.magnitude;
		float animationSpeedMultiplier = useAnimSpeedMultiplier ? animSpeedMultiplier : 1;

		animations[run.animationClip].speed = (runAnimationSpeed <= 0 ? 0 : velocityMagnitude / runAnimationSpeed) * animationSpeedMultiplier;
		animations[walk.animationClip].speed = (walkAnimationSpeed <= 0 ? 0 : velocityMagnitude / walkAnimationSpeed) * animationSpeedMultiplier;

		if (velocityMagnitude > (walkAnimationSpeed + runAnimationSpeed) / 2f)
		{
			animations.CrossFade(run.animationClip, 0.1f, PlayMode.StopAll);			
		}
		else if (velocityMagnitude > threshold)
		{			
			animations.CrossFade(walk.animationClip, 0.1f, PlayMode.StopAll);
		}
		else if (velocityMagnitude <= 0f)
		{			
			animations.CrossFade(idle.animationClip, 0.1f, PlayMode.StopAll);
		}
	}

	/// <summary>
	/// Fills anims when empty and points every role at the first clip, so the Animation needs at
	/// least one clip.
	/// </summary>
	private void Reset()
	{
		if(anims == null || anims != null && anims.Length == 0)
		{
			UpdateAnimationList();
		}
		
		idle.SetClipName(anims[0]);
		walk.SetClipName(anims[0]);
		run.SetClipName(anims[0]);
		
		ladderUp.SetClipName(anims[0]);
		ladderDown.SetClipName(anims[0]);
		jump.SetClipName(anims[0]);
	}

	public string[] GetAnimationList()
	{
		if(anims == null || anims != null && anims.Length == 0)
		{
			UpdateAnimationList();
		}

		return anims;
	}

	/// <summary>
	/// Copies a clip name only when selectedID changed since the last sync; selectedID must index
	/// into anims.
	/// </summary>
	public void CheckSelection(Selection selection)
	{
		if(!selection.CompareIDs())
		{
			selection.SetClipName(anims[selection.selectedID]);
			selection.EqualizeIDs();
		}
	}

	/// <summary>
	/// Rebuilds anims from the Animation component's states, in enumeration order.
	/// </summary>
	public void UpdateAnimationList()
	{
		Debug.Log("Updating");
		List<string> animationList = new List<string>();
		Animation animation = gameObject.GetComponent<Animation>();
		foreach (AnimationState state in animation)
		{
			animationList.Add(state.name);
		}

		anims = animationList.ToArray();
	}
}

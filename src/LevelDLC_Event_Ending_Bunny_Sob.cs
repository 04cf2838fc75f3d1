/*
 * Plays looping bunny-doll sounds. After the player first enters its trigger, Update starts one
 * coroutine that alternates a sob clip and a cold clip, waiting the source's average clip length
 * plus one second after each. Once StartEndSequence is called, every iteration resets to the sob,
 * so only sobs play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = _Project.Code._Common.Random;

public class LevelDLC_Event_Ending_Bunny_Sob : EventBase {

		[SerializeField]
		public PlayerAudioSource	_bunnySob;

		[SerializeField]
		public PlayerAudioSource	_bunnyCold;

		private bool    _endSequence;
		private bool	_startPlayingDollSound;
		private bool 	_corutineStarted;

		private float 	_waitTime;

		private int 	_currentPlaying;

		public void StartEndSequence() {
				_endSequence = true;
		}

		void Start () {

		}


		void Update ()
		{
				if (_startPlayingDollSound && !_corutineStarted)
				{
						// Set before starting, so the coroutine is launched only once.
						_corutineStarted = true;
						StartCoroutine(LoopBunnySound());
				}
		}

		IEnumerator LoopBunnySound()
		{
				// Nothing in this class clears this flag, so the loop keeps running for as long as
				// the component runs coroutines.
				while (_startPlayingDollSound)
				{
						if (_endSequence)
						{
								_currentPlaying = 0;
						}
						switch (_currentPlaying)
						{
								case 0:
										_bunnySob.NewRandomizedClipAndPlay();
										_waitTime 		= _bunnySob.GetAverageLength() + 1.0f;
										_currentPlaying = 1;
										Debug.LogError("Sob");
										break;
								case 1:
										_bunnyCold.NewRandomizedClipAndPlay();
										_waitTime 		= _bunnyCold.GetAverageLength() + 1.0f;
										_currentPlaying = 0;
										Debug.LogError("Cold");
										break;
						}
						Debug.LogError(_waitTime);
						yield return new WaitForSeconds(_waitTime);
				}
		}

		protected override void PlayerEnteredTriggerOnce() {
				_startPlayingDollSound = true;
				base.PlayerEnteredTriggerOnce();

		}

}

/*
 * Plays an audio clip, and can also shake and turn the camera, when a named animation on the same
 * object starts. Each frame, Update checks every entry in sounds against the Animation component.
 * For an entry that has just started, it sets up the shared AudioSource and starts a coroutine
 * that waits the entry's delay, then plays the clip and triggers any camera effects. The started
 * set carries state between frames: an entry stays in it while its animation plays and leaves once
 * it stops, so each play of an animation starts its sound once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Obvaria/Animation Sounds")]
public class AnimationSounds : MonoBehaviour
{
  /// <summary>
  /// Settings for one animation. Update matches the name field, not the animation field, against
  /// the Animation component's clip names.
  /// </summary>
  [Serializable]
  public class AnimationSound
  {
    public string name = "Missing animation...";
    public bool foldout = true;
    public AnimationClip animation;
    public AudioClip audioClip;
    public float volume = 1;
    public float pitch = 1;
    public float delay;
    public bool loop;
    public bool addCameraShake;
    public Vector3 amount = Vector3.zero;
    public float time;
    public float shakeDelay;
    public float maxShakeDist = 5;
    public AnimationCurve rollof = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public Transform lookTarget;
    public float lookTime;

    public AnimationSound()
    {
    }

    /// <summary>
    /// Copies every field from prev. AnimationCurve, AnimationClip, AudioClip and Transform are
    /// reference types, so the copy shares those objects with prev.
    /// </summary>
    public AnimationSound(AnimationSound prev)
    {
      name = prev.name;
      foldout = prev.foldout;
      animation = prev.animation;
      audioClip = prev.audioClip;
      delay = prev.delay;
      volume = prev.volume;
      pitch = prev.pitch;
      loop = prev.loop;
      addCameraShake = prev.addCameraShake;
      amount = prev.amount;
      time = prev.time;
      shakeDelay = prev.shakeDelay;
      maxShakeDist = prev.maxShakeDist;
      rollof = prev.rollof;
      lookTarget = prev.lookTarget;
      lookTime = prev.lookTime;
    }
  }

  public List<AnimationSound> sounds = new List<AnimationSound>();

  private AudioSource source;

  private readonly HashSet<AnimationSound> started = new HashSet<AnimationSound>();

  private void Start()
  {
    source = GetComponent<AudioSource>();
  }

  private void Update()
  {
    if (GetComponent<Animation>().isPlaying)
    {
      for (int i = 0; i < sounds.Count; i++)
      {
        AnimationSound animSound = sounds[i];
        bool playing = GetComponent<Animation>().IsPlaying(animSound.name);
        if (!playing)
          started.Remove(animSound);
        // Remembering started entries stops a sound from restarting every frame; it can start again
        // once its animation has stopped.
        if (playing && started.Add(animSound))
        {
          source.clip = animSound.audioClip;
          source.Volume(AudioType.Effect, animSound.volume);
          source.pitch = animSound.pitch;
          source.loop = animSound.loop;
          StartCoroutine(CoroutinePlaySoundDelay(animSound));
        }
      }
    }
    else
    {
      // When no animation plays at all, every entry is forgotten, so each sound can start again on
      // the next play.
      started.Clear();
    }
  }

  private IEnumerator CoroutinePlaySoundDelay(AnimationSound animSound)
  {
    yield return new WaitForSeconds(animSound.delay);

    GetComponent<AudioSource>().Play();

    if (animSound.addCameraShake)
    {
      // Only the x component of amount is passed as the shake strength; y and z are not read here.
      AssetManager.CameraBehaviour.CameraShakeAngular(animSound.amount.x, animSound.time, animSound.shakeDelay, animSound.rollof);
      if (animSound.lookTarget != null)
        AssetManager.CameraBehaviour.LookAtTarget(animSound.lookTarget, animSound.lookTime, 0.1f);
    }

    yield break;
  }
}

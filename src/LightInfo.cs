/*
 * Measures brightness around this object by rendering a 16x16 image from the attached camera,
 * averaging its pixels and keeping a rolling history of results. Update starts one sample at a
 * time, and each sample waits delayBetweenSamplesSeconds before allowing the next.
 * IsPlayerInTheDark reflects only the latest sample, while NormalizedBrightnessAroundPlayer
 * averages the history.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obvaria;

public class LightInfo : MonoBehaviour
{
	// various light sensor variables

	private int texSize = 16;

	[SerializeField]
	private float darknessThreshold = 0.015f;

	[SerializeField]
	private float delayBetweenSamplesSeconds = 0.5f;

	[SerializeField]
	private float sampleDurationSeconds = 5f;

	private RenderTexture renderTarget;
	private Texture2D renderTargetTexture;

	private Camera renderTextureCamera;

	private CircularBuffer<float> brightnessHistory;

	private bool readyForNewLightInfo = true;

	// various light sensor properties
	public bool IsPlayerInTheDark { get; private set; }

	public float CurrentBrightnessAroundPlayer { get; private set; }

	public float NormalizedBrightnessAroundPlayer 
	{
		get
		{
			// Scales the history average and clamps it to 0..1. An average of 0.2 gives 0.5, and
			// anything from 0.4 up gives 1.
			return Mathf.Clamp01(CalculateAverageBrightness() * 2.5f);
		}
	}


	// sets up the render texture based on texture size, the renderTextureCamera and the brightness history buffer
	void Start()
	{
		renderTargetTexture = new Texture2D(texSize, texSize, TextureFormat.RGB24, false);
		renderTarget = new RenderTexture(texSize, texSize, 24);
		renderTextureCamera = GetComponent<Camera>();
		renderTextureCamera.targetTexture = renderTarget;

		// The history covers about sampleDurationSeconds: with the defaults, 5 / 0.5 gives 10
		// slots.
		int capacity = (int) (sampleDurationSeconds / delayBetweenSamplesSeconds);
		brightnessHistory = new CircularBuffer<float>(capacity);
	}

	void Update()
	{
		if(readyForNewLightInfo)
		{
			StartCoroutine(GatherNewLightInfo());
			readyForNewLightInfo = false;
		}
	}

	// self explained: the avg of the brightness.
	private float CalculateAverageBrightness()
	{
		if(brightnessHistory == null)
		{
			return 0f;
		}

		float totalBrightness = 0f;
		
		foreach(float brightnessLevel in brightnessHistory)
		{
			totalBrightness += brightnessLevel;
		}
		
		float averageBrightness = totalBrightness / brightnessHistory.Size;		
		return averageBrightness;
	}


	private IEnumerator GatherNewLightInfo()
	{
		renderTextureCamera.enabled = true;
		// Renders on demand into the render texture, then makes it the active target, because
		// ReadPixels copies from the active render texture into the CPU-side texture.
		renderTextureCamera.Render();
		RenderTexture.active = renderTarget;
		renderTargetTexture.ReadPixels(new Rect(0, 0, texSize, texSize), 0, 0);

		Color[] colors = renderTargetTexture.GetPixels();
		
		Color averageColor = Color.black;
		foreach(Color color in colors)
		{
			averageColor += color;
		}
		
		averageColor /= colors.Length;
		// Brightness is the mean of the average pixel's red, green and blue, doubled below. An
		// image with every channel at 0.25 gives 0.25, stored as 0.5.
		float brightness = (averageColor.r + averageColor.g + averageColor.b) / 3f;
		
		CurrentBrightnessAroundPlayer = brightness * 2.0f;
		
		brightnessHistory.Put(CurrentBrightnessAroundPlayer);
		
		// The test uses the doubled value. With the default threshold of 0.015, the player counts
		// as in the dark when the raw channel mean is below 0.0075.
		IsPlayerInTheDark = (CurrentBrightnessAroundPlayer < darknessThreshold);
		
		// Turning the camera off and clearing the active render texture keeps the camera from
		// rendering every frame between samples.
		renderTextureCamera.enabled = false;
		RenderTexture.active = null;
		
		yield return new WaitForSeconds(delayBetweenSamplesSeconds);
		// Only this line lets Update start the next sample.
		readyForNewLightInfo = true;
	}


}

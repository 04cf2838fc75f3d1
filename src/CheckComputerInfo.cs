/*
 * Gathers device, processor and graphics capability lines from SystemInfo in Awake and logs them
 * as one error-level message on every run. The same lines are then written to ComputerInfo.txt
 * under persistentDataPath, but only off desktop devices. An existing file stops the write, so it
 * happens once. In the editor the write happens only when _checkInEditor is set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class CheckComputerInfo : MonoBehaviour {

	/// <summary>
	/// When set, editor runs go on to the device-type and file checks instead of stopping after the
	/// log.
	/// </summary>
	[SerializeField]
	private bool _checkInEditor;

	private List<string> _info;

	// Use this for initialization
	void Awake () 
	{
		_info = new List<string>();

		_info.Add("Info version: 0.2");
		_info.Add("deviceModel: "+SystemInfo.deviceModel);
		_info.Add("deviceType: "+SystemInfo.deviceType.ToString());
		_info.Add("graphicsDeviceID: "+SystemInfo.graphicsDeviceID.ToString());
		_info.Add("graphicsDeviceName: "+SystemInfo.graphicsDeviceName);
		_info.Add("graphicsDeviceType: "+SystemInfo.graphicsDeviceType.ToString());
		_info.Add("graphicsDeviceVendor: "+SystemInfo.graphicsDeviceVendor);
		_info.Add("graphicsMemorySize: "+SystemInfo.graphicsMemorySize.ToString());
		_info.Add("graphicsMultiThreaded: "+SystemInfo.graphicsMultiThreaded.ToString());
		
		_info.Add("graphicsShaderLevel: "+SystemInfo.graphicsShaderLevel.ToString());
		_info.Add("operatingSystem: "+SystemInfo.operatingSystem);
		_info.Add("processorCount: "+SystemInfo.processorCount.ToString());
		
		_info.Add("processorFrequency: "+SystemInfo.processorFrequency.ToString());
		_info.Add("processorType: "+SystemInfo.processorType);
		_info.Add("systemMemorySize: "+SystemInfo.systemMemorySize.ToString());
		

		// Casts each integer from 0 to the count of enum names minus one to RenderTextureFormat
		// and adds one line per value with its support flag.
		int arrayLength = Enum.GetNames(typeof (RenderTextureFormat)).Length;
		for (int i = 0; i < arrayLength; i++)
		{
			_info.Add(((RenderTextureFormat)i).ToString()+" : "+SystemInfo.SupportsRenderTextureFormat((RenderTextureFormat)i).ToString());			
		}
		
		_info.Add("npotSupport: "+SystemInfo.npotSupport.ToString());
		
		_info.Add("supportedRenderTargetCount: "+SystemInfo.supportedRenderTargetCount.ToString());
		_info.Add("supports2DArrayTextures: "+SystemInfo.supports2DArrayTextures.ToString());
		_info.Add("supports3DRenderTextures: "+SystemInfo.supports3DRenderTextures.ToString());
		_info.Add("supports3DTextures: "+SystemInfo.supports3DTextures.ToString());
		
		_info.Add("supportsComputeShaders: "+SystemInfo.supportsComputeShaders.ToString());
		_info.Add("supportsCubemapArrayTextures: "+SystemInfo.supportsCubemapArrayTextures.ToString());
		
		_info.Add("supportsImageEffects: "+SystemInfo.supportsImageEffects.ToString());
		
		_info.Add("supportsInstancing: "+SystemInfo.supportsInstancing.ToString());
		
		_info.Add("supportsRawShadowDepthSampling: "+SystemInfo.supportsRawShadowDepthSampling.ToString());
		_info.Add("supportsRenderTextures: "+SystemInfo.supportsRenderTextures.ToString());
		_info.Add("supportsRenderToCubemap: "+SystemInfo.supportsRenderToCubemap.ToString());
		_info.Add("supportsShadows: "+SystemInfo.supportsShadows.ToString());
		
		_info.Add("supportsSparseTextures: "+SystemInfo.supportsSparseTextures.ToString());
		_info.Add("supportsStencil: "+SystemInfo.supportsStencil.ToString());


		// Each line is followed by CRLF, and the prefix shares the first line.
		string report = "SystemInfo: ";
		for (int i = 0; i < _info.Count; i++)
		{
			report += _info[i]+"\r\n";
		}

		Debug.LogError(report);

		if(Application.isEditor && !_checkInEditor)
			return;

		if(SystemInfo.deviceType == DeviceType.Desktop)
			return;

		// An existing file is never overwritten, so the file keeps whatever the first qualifying
		// run wrote.
		if(File.Exists(Application.persistentDataPath+"/ComputerInfo.txt"))
			return;

		File.WriteAllLines (Application.persistentDataPath+"/ComputerInfo.txt", _info.ToArray ());
	}
}

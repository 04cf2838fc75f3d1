/*
 * Holds the PS4 save loading state and logs each change with the new and old values. On any
 * platform other than PS4, the singleton instance switches itself off 0.1 seconds after enabling.
 */
using UnityEngine;

public class PS4IO : PersistentSingleton<PS4IO>
{
  public enum LoadingState
  {
    Ready,
    Loading,
    Failed,
    Succeeded,
  }


  const uint SCE_SAVE_DATA_ERROR_NOT_FOUND = 0x809F0008;
  public static LoadingState loadingState_;

  public static LoadingState loadingState
  {
    get { return loadingState_; }
    set
    {
      Debug.Log(string.Format("[PS4IOx] State: +{0} | -{1}", value, loadingState_));
      loadingState_ = value;
    }
  }

  static byte[] loadedData;

  void OnEnable()
  {
    if (Application.platform != RuntimePlatform.PS4)
    {
      DelayedExecution.AddDelayedCallback(0.1f, () => { PS4IO.Instance.enabled = false; });
    }
  }
}

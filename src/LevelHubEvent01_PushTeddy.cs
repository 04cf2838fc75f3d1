using UnityEngine;

/**
 * \class   LevelHubEvent01_PushTeddy   LevelHubEvent01_PushTeddy.cs "Assets/Game/Events/LevelHubEvent01_PushTeddy.cs"
 * \brief   This should activate subtitles once when player enters trigger.
 */
public class LevelHubEvent01_PushTeddy : EventBase
{
    /// <summary>
    /// Posts the subtitle collection once, with no delay or override.
    /// </summary>
    protected override void PlayerEnteredTriggerOnce()
    {
        ScreenTextManager.PostToScreen("PushTeddy", false, 0.0f, PostToScreenType.Subtitle, false, false);
    }
}

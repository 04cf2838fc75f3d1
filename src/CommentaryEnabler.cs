/*
 * Mirrors Settings.ShowCommentary onto the active state of every child returned by GetAllChildren,
 * polling each frame and reapplying only when the setting changes.
 */
using UnityEngine;

public class CommentaryEnabler : MonoBehaviour
{
    bool commentaryEnabled;

    void Start()
    {
        RefreshCommentary();
    }

    void RefreshCommentary()
    {
        commentaryEnabled = Settings.ShowCommentary;

        foreach (Transform trf in transform.GetAllChildren())
            trf.gameObject.SetActive(commentaryEnabled);
    }

    void Update()
    {
        if (commentaryEnabled != Settings.ShowCommentary)
            RefreshCommentary();
    }
}

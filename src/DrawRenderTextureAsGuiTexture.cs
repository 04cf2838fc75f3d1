/*
 * Makes this object's camera render into a screen-sized ARGB32 render texture with a 32-bit depth
 * buffer, and creates a new one during OnGUI when the screen width changes.
 */
using UnityEngine;

public class DrawRenderTextureAsGuiTexture : MonoBehaviour {

    public int x;
    public int y;

    RenderTexture renderTexture;

	// Use this for initialization
    void Start()
    {
        this.renderTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32);
        this.GetComponent<Camera>().targetTexture = renderTexture;
    }


    // Update is called once per frame
    void OnGUI () {
        // Only the width is compared, so a change in height alone keeps the old texture.
        if (Screen.width != renderTexture.width)
        {
            this.renderTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32);
            this.GetComponent<Camera>().targetTexture = renderTexture;
        }
   }
}

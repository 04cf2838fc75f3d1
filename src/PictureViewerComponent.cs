using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using InControl;

/// <summary>
/// Attach this on the picture/images in the gallery.
/// </summary>
public class PictureViewerComponent : MonoBehaviour
{
	[SerializeField]
	private List<Picture> picturesToShow;
	private List<Texture> pictures;
	private PlayerRaycaster raycaster;
	private Texture currenTexture;
	private Texture2D blackPixel;
	private float fadeAmount;
	[SerializeField]
	private float fadeInTime = 0.5f,fadeOutTime = 0.5f;
	private float fadeTime;
	private bool playerClicked;
	public bool view;
	private int currentPictureIndex;
	private int prevPictureIndex;
	private bool foundPicture;
	private bool hasChangedPicture;
	private bool forceQuitViewingMode;
	private ColoredCrosshair crosshair;
    private bool canInteract;
    private PictureViewerManager manager;

    /// <summary>
    /// Setting up all the input and texture2d references for the class. 
    /// </summary>
    void OnEnable ()
	{
        pictures = new List<Texture>(picturesToShow.Count);
        for(int i = 0; i < picturesToShow.Count; i++)
        {
            pictures.Add(picturesToShow[i].texture);
        }

        manager = PictureViewerManager.Instance;

		crosshair = AssetManager.CameraBehaviour.GetComponent<ColoredCrosshair>();

		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
		// The raycaster is switched to any-distance hits; the real range check is the interaction
		// distance below.
		raycaster.CheckForAnyDistance = true;

		ReferenceVerifier.VerifyAllReferences<PictureViewerComponent>(this,ReferenceVerifier.VariableMode.ShownInInspector);
		blackPixel = new Texture2D(1, 1);
		blackPixel.SetPixel(0, 0, Color.black);
		blackPixel.Apply();
	}
	
	/// <summary>
	/// Making the check if the correct texture was shown on screen.
	/// </summary>
	void Update ()
	{
		// Escape or the gamepad menu button sets forceQuitViewingMode for this frame only.
		bool esc = Input.GetKeyDown(KeyCode.Escape);
		InputDevice device = InputManager.ActiveDevice;
		esc |= device.MenuWasPressed;
		if (esc)
			forceQuitViewingMode = true;
		else
			forceQuitViewingMode = false;

		// While the viewer is open, picture detection is skipped until the manager clears view.
		if (view)
			return;
		
		foundPicture = false;

		// Detection waits until fadeAmount is under 0.1.
		if (raycaster.HasHitAnyDistance && fadeAmount < 0.1f)
		{
			
			for (int i = 0; i < picturesToShow.Count; i++)
			{
				if (raycaster.ClosestHitAnyDistance.collider == picturesToShow[i].collider)
				{
                    // Checks if the player is in distance from the object to open the viewer. 
					if (Vector3Extension.DistanceSquared(picturesToShow[i].gameObject.transform.position, AssetManager.Player.transform.position) < Mathf.Pow(manager.GetInteractionDistance(), 2))
					{
						currentPictureIndex = i;
						prevPictureIndex = currentPictureIndex;
						currenTexture = picturesToShow[i].texture;
						foundPicture = true;
						break;
					}
				}
			}
		}

		if (foundPicture)
		{
			crosshair.pictureViewerActive = true;
		}

		// Shows the viewer when the player has selected the picture and clicked input button. 
		if (!view && InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse) && foundPicture)
		{
            // The full list is passed so the viewer can page through every picture starting from
            // the clicked one.
            manager.DisplayPictures(pictures, currentPictureIndex, picturesToShow[currentPictureIndex].collider, this);
			view = true;
		}

	}
}

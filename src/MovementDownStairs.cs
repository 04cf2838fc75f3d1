/*
 * Plays a stair-descent clip whose playback speed the move-left and move-right keys push up or
 * down, then hands control back to the player object when the clip stops. Releasing either key
 * lets the speed drift back toward zero. Once the named clip is no longer playing, the player is
 * placed at the target's position and yaw, activated with its motor control list cleared, and this
 * object deactivates itself.
 */
using UnityEngine;

public class MovementDownStairs : MonoBehaviour
{
    bool moveleft, moveright;
    public float speed = 1;
    public string animationclipname = string.Empty;
    public GameObject playerPrefab;
    public GameObject target;
	// Use this for initialization
	void Start ()
    {
       
	}


	// Update is called once per frame
	void Update ()
    {
        InputHandler.KeyState left = InputHandler.GetKeyStateForAction(KeybindingsMapper.Action.MoveLeft);
        InputHandler.KeyState right = InputHandler.GetKeyStateForAction(KeybindingsMapper.Action.MoveRight);
        // Applies the speed left by the previous frame; the changes below take effect next frame.
        GetComponent<Animation>()[animationclipname].speed = speed;
        // The check happens before the add, so 1.5 still passes and becomes 1.6; the cap is about
        // ±1.6.
        if ((left & InputHandler.KeyState.KeyPressed) != 0 && speed <= 1.5f)
        {
            speed += 0.1f;
            moveleft = true;
        }
        if ((right & InputHandler.KeyState.KeyPressed) != 0 && speed >= -1.5f)
        {
                speed -= 0.1f;
                moveright = true;
        }

        bool leftreleased = (left & InputHandler.KeyState.KeyReleased) != 0;
        bool rightreleased = (right & InputHandler.KeyState.KeyReleased) != 0;

        if (leftreleased || rightreleased)
        {
            moveright = false;
            moveleft = false;
        }
        // Decay per frame: 0.35 → 0.25 → 0.15 → 0.05, and any value strictly between −0.1 and 0.1
        // snaps to 0.
        if (!moveleft && !moveright)
        {
            if (speed > 0.1 && speed < 2)
            {
                speed = speed - 0.1f;
            }
            if (speed > -2 && speed < -0.1)
            {
                speed = speed + 0.1f;
            }
            if (speed > -0.1 && speed < 0.1)
            {
                speed = 0;
            }
        }
        
        // Checks the configured clip name, animationclipname.
        if (!GetComponent<Animation>().IsPlaying(animationclipname))
        {
            playerPrefab.transform.position = target.transform.position;
            playerPrefab.transform.eulerAngles = new Vector3(0, target.transform.eulerAngles.y, 0);
            playerPrefab.SetActive(true);
            playerPrefab.GetComponent<CharacterMotor>().canControl.Clear();
            this.gameObject.SetActive(false);
        }

    }
}

using UnityEngine;

/// <summary>
/// The setup of one of Level 2's coloured drawers. On Awake the drawer joins its colour's group in
/// Level02Eventxx_Drawers, with its Rigidbody, and as the group's master when isMaster is set.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class DrawerColor : MonoBehaviour
{
	public enum DrawerColors
	{
		Red,
		Green,
		Blue,
	}

	[SerializeField]
	private DrawerColors drawerColor = DrawerColors.Red;
	[SerializeField]
	private bool isMaster;

	/// <summary>
	/// A locked drawer locks its whole group for the level.
	/// </summary>
	public bool isLocked;

	private void Awake()
	{
		Level02Eventxx_Drawers.ColorDrawer group = GetGroup();
		Rigidbody body = GetComponent<Rigidbody>();

		// The groups are static and outlive the scene, so entries of destroyed drawers and a
		// previous registration of this drawer are dropped first.
		group.list.RemoveAll(item => item.rigidbody == null || item.setup == null || item.rigidbody == body);
		group.list.Add(new Level02Eventxx_Drawers.ColorDrawerListContent(body, this));

		if (isMaster)
		{
			group.master = body;
			group.setup = this;
		}
	}

	private Level02Eventxx_Drawers.ColorDrawer GetGroup()
	{
		switch (drawerColor)
		{
			case DrawerColors.Green:
				return Level02Eventxx_Drawers.greenDrawer;
			case DrawerColors.Blue:
				return Level02Eventxx_Drawers.blueDrawer;
			default:
				return Level02Eventxx_Drawers.redDrawer;
		}
	}
}

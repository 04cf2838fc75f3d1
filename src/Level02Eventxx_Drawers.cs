/*
 * Links groups of drawer rigidbodies by color, so that when a group's master drawer moves, its
 * followers move the opposite way. The three groups are static, so they are shared by every
 * instance of this component. Start locks a group if any member's setup is locked. FixedUpdate
 * then runs MoveDrawer on each unlocked group, copying the master's kinematic state and velocity
 * to the followers.
 */
using System.Collections.Generic;

using System;

using Random = UnityEngine.Random;
using UnityEngine;

using System.Linq;

public class Level02Eventxx_Drawers : MonoBehaviour {
    public static ColorDrawer redDrawer = new ColorDrawer();
    public static ColorDrawer greenDrawer = new ColorDrawer();
    public static ColorDrawer blueDrawer = new ColorDrawer();

    /// <summary>
    /// Pairs a follower body with its DrawerColor setup, which is read in Start for its lock flag.
    /// </summary>
    public class ColorDrawerListContent {
        public Rigidbody rigidbody;
        public DrawerColor setup;

        public ColorDrawerListContent() { }

        public ColorDrawerListContent(Rigidbody rigidbody, DrawerColor setup) {
            this.rigidbody = rigidbody;
            this.setup = setup;
        }
    }

    [Serializable]
    public class ColorDrawer {
        public Rigidbody master;
        public DrawerColor setup;
        public bool isLocked;
        /// <summary>
        /// isReset is not serialized, so each group starts unreset and gets one synchronizing pass.
        /// </summary>
        [NonSerialized]
        public bool isReset;
        public List<ColorDrawerListContent> list = new List<ColorDrawerListContent>();
    }

    void Start() {
        redDrawer.isLocked = redDrawer.list.Any(item => item.setup.isLocked);
        greenDrawer.isLocked = greenDrawer.list.Any(item => item.setup.isLocked);
        blueDrawer.isLocked = blueDrawer.list.Any(item => item.setup.isLocked);
    }

    void FixedUpdate() {
        MoveDrawer(ref redDrawer, false, Color.red);
        MoveDrawer(ref greenDrawer, false, Color.green);
        MoveDrawer(ref blueDrawer, false, Color.blue);
    }

    /// <summary>
    /// Each group keeps its own isReset, so one group's state does not decide another's.
    /// </summary>
    void MoveDrawer(ref ColorDrawer colorDrawer, bool moveSameWay = false, Color col = default(Color)) {
        if (colorDrawer.master == null || colorDrawer.list.Count <= 0 || colorDrawer.isLocked) {
            return;
        }

        // While the master is kinematic, the group is skipped once isReset is set. For example,
        // with the master kinematic and isReset false, one pass makes the followers kinematic and
        // sets isReset to true, and later steps do nothing until the master is released.
        if (!colorDrawer.master.isKinematic || !colorDrawer.isReset) {
            Debug.Log("Moving drawer");
            foreach (var item in colorDrawer.list) {
                // The master may appear in its own list, and it is skipped so it is not given its
                // own negated velocity.
                if (colorDrawer.master == item.rigidbody) {
                    continue;
                }

                item.rigidbody.isKinematic = colorDrawer.master.isKinematic;
                if (item.rigidbody.isKinematic) {
                    continue;
                }

                // Followers get the negated world-space master velocity times 5, applied as a
                // world velocity.
                item.rigidbody.velocity = -colorDrawer.master.velocity * 5;
                item.rigidbody.WakeUp();
            }
        }

        colorDrawer.isReset = colorDrawer.master.isKinematic;
    }
}

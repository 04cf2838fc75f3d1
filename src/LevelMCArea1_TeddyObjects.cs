/*
 * Each frame, when the gravity gun holds an object within 0.5 units of the teddy, attaches that
 * object to a gear point on the teddy. The object's name picks the point: "Teddygear_Hat" goes to
 * the child "Gearpoint_Hat". Names without "Teddygear_" are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelMCArea1_TeddyObjects: MonoBehaviour {

    private enum enMenuObject {
        Hat, Sword, Extras
    }

    public GravityGunSingular gravityGun;
    public GameObject teddy;


    GameObject currentObj;

    void Start( ) {

    }

    void Update( ) {

        if (gravityGun.CurrentObject != null) {
            currentObj = gravityGun.CurrentObject.gameObject;
            if (Vector3.Distance(teddy.transform.position, gravityGun.CurrentObject.transform.position) < .5f) {
                EquipTeddy(currentObj, gravityGun.CurrentObject.name);
            }
        }
    }

    void EquipTeddy(GameObject gear, string name) {
        if (name.Contains("Teddygear_")) {
            // Strips the 10-character prefix: "Teddygear_Sword" becomes "Sword".
            string gearPointObject = name.Remove(0, "Teddygear_".Length);

            gear.transform.parent = GameObjectUtils.FindChild(teddy, "Gearpoint_" + gearPointObject).transform;
            Debug.Log("equippingTeddy");

            // Releases the object from the gun before placing it, so the gun stops moving it.
            gravityGun.StopHoldingObject();

            Vector3 originalScale = gear.transform.localScale;

            // Kinematic keeps physics from pulling the gear off the point; zero local position and
            // rotation snap it onto the point.
            gear.transform.GetComponent<Rigidbody>().isKinematic = true;
            gear.transform.localPosition = Vector3.zero;
            gear.transform.localRotation = Quaternion.identity;
            gear.transform.localScale = originalScale;
        }
    }
}

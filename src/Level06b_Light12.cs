/*
 * Chain link that turns on Light13 with the base behaviour unchanged.
 */
using UnityEngine;

public class Level06b_Light12 : Level06b_LightBase<Level06b_Light13> {
}

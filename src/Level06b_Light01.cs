/// <summary>
/// Chain link that turns on Light02 with the base behaviour unchanged.
/// </summary>
public class Level06b_Light01 : Level06b_LightBase<Level06b_Light02> {
}

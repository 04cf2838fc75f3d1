/// <summary>
/// Chain link that turns on Light14 with the base behaviour unchanged.
/// </summary>
public class Level06b_Light13 : Level06b_LightBase<Level06b_Light14> {
}

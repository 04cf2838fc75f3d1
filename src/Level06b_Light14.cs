/// <summary>
/// Chain link that turns on Light15 with the base behaviour unchanged.
/// </summary>
public class Level06b_Light14 : Level06b_LightBase<Level06b_Light15> {
}

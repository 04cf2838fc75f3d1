/*
 * Level loader whose level comes from the serialized _levelLoaderID, raising ScenePreloaded with
 * it after the base enable setup.
 */
using UnityEngine;

public class GenericLevelLoader : LevelLoader
{
    [SerializeField]
    private GameLevel _levelLoaderID;

    public override GameLevel CurrentLevel
    {
        get { return _levelLoaderID; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (ScenePreloaded != null) ScenePreloaded(CurrentLevel);
    }
}

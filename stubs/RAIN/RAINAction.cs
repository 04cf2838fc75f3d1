// Stand-in for RAIN's custom action base class (RAIN.Action), which a behaviour-tree node written in code derives from.
namespace RAIN.Action
{
    public abstract class RAINAction
    {
    }
}

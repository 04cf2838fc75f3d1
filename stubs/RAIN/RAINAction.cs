// Stand-in for RAIN's custom action base class (RAIN.Action): what a behaviour-tree node written in code overrides.
using RAIN.Core;

namespace RAIN.Action
{
    public abstract class RAINAction
    {
        public enum ActionResult
        {
            SUCCESS,
            RUNNING,
            FAILURE
        }

        public virtual void Start(AI ai)
        {
        }

        public virtual ActionResult Execute(AI ai)
        {
            return ActionResult.SUCCESS;
        }

        public virtual void Stop(AI ai)
        {
        }
    }
}

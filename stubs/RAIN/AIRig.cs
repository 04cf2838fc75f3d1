// Stand-in for RAIN's AIRig (RAIN.Core): the component that holds an AI; its AI exists as soon as the rig does.
using UnityEngine;

namespace RAIN.Core
{
    public class AIRig : MonoBehaviour
    {
        private AI ai;

        public AI AI
        {
            get
            {
                if (ai == null)
                {
                    ai = new AI(this);
                }
                return ai;
            }
        }

        // A copy gets its own AI: same memory contents and sensor settings, nothing shared.
        internal override void EngineCloned(Component original)
        {
            AIRig source = original as AIRig;
            ai = new AI(this);
            if (source != null && source.ai != null)
            {
                ai.CopyFrom(source.ai);
            }
        }
    }
}

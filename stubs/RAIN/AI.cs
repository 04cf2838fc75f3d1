// Stand-in for RAIN's AI (RAIN.Core): the parts src/ reads (memory, mind, navigator, senses) and the body it controls.
using UnityEngine;
using RAIN.Memory;
using RAIN.Minds;
using RAIN.Navigation;
using RAIN.Perception;

namespace RAIN.Core
{
    public class AI
    {
        private readonly AIRig rig;
        private GameObject body;

        internal AI(AIRig rig)
        {
            this.rig = rig;
            WorkingMemory = new RAINMemory();
            Mind = new RAINMind();
            Navigator = new BasicNavigator(this);
            Senses = new RAINSenses(this);
            Senses.AddSensor(new RAIN.Perception.Sensors.RAINSensor("Visual Sensor"));
        }

        public RAINMemory WorkingMemory { get; private set; }

        public RAINMind Mind { get; private set; }

        public RAINNavigator Navigator { get; private set; }

        public RAINSenses Senses { get; private set; }

        /// <summary>
        /// The GameObject the AI controls: the rig's parent, as the rig sits on a child of the creature; the rig's own
        /// object when it has no parent. Can be set.
        /// </summary>
        public GameObject Body
        {
            get
            {
                if (body != null)
                {
                    return body;
                }
                if (rig == null)
                {
                    return null;
                }
                Transform parent = rig.transform.parent;
                return parent != null ? parent.gameObject : rig.gameObject;
            }
            set
            {
                body = value;
            }
        }

        internal void CopyFrom(AI other)
        {
            WorkingMemory.CopyFrom(other.WorkingMemory);
            Senses.CopyFrom(other.Senses);
        }
    }
}

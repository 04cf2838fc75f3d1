// Stand-in for UnityEngine's Behaviour: enabled (raising OnEnable/OnDisable) and isActiveAndEnabled.
namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                EngineEnabledChanged();
                Engine.EnabledChanged(this);
            }
        }

        // The component's own reaction to enabled being switched (NavMeshAgent).
        internal virtual void EngineEnabledChanged()
        {
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}

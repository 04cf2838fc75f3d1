// Stand-in for UnityEngine's TextAsset (a text file loaded by Resources.Load) and ScriptableObject.
using System;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string m_Text = "";

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Neither Awake nor OnEnable runs here, unlike Unity's CreateInstance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}

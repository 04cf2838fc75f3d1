// Stand-in for UnityEngine's TextEditor (the text-field editing state; Copy puts the text on the in-memory clipboard).
namespace UnityEngine
{
    public class TextEditor
    {
        bool allSelected;

        public GUIContent content = new GUIContent();

        public void SelectAll()
        {
            allSelected = true;
        }

        public void Copy()
        {
            if (allSelected && content != null)
            {
                GUIUtility.systemCopyBuffer = content.text ?? string.Empty;
            }
        }

        public void MoveCursorToPosition(Vector2 position)
        {
            allSelected = false;
        }
    }
}

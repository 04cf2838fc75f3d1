// Stand-in for UnityEngine's Canvas and CanvasGroup (uGUI roots: they hold their settings; a disabled canvas hides
// the UI texts below it from the frame's recorded text).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

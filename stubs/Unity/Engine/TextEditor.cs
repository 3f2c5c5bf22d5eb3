// Stand-in for UnityEngine.TextEditor and the system clipboard (Unity engine), written for this
// project's callers: Copy puts the selected text on a clipboard the host and tests can read.
namespace UnityEngine
{
    public class TextEditor
    {
        private bool selected;

        public string text = "";

        public void SelectAll() => selected = true;

        public void Copy()
        {
            if (selected) GUIUtility.systemCopyBuffer = text;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}

// Stand-in for Ookii.Dialogs (the Ookii dialogs package), written for this project's callers: the
// program only imports the namespace, so this holds one file dialog that answers "cancelled" unless
// the host has set the next answer.
namespace Ookii.Dialogs
{
    public class VistaOpenFileDialog
    {
        /// <summary>Host API: the path the next dialog gives, or null for "cancelled".</summary>
        public static string NextAnswer { get; set; }

        public string Title { get; set; }
        public string Filter { get; set; }
        public string FileName { get; set; }

        public bool? ShowDialog()
        {
            if (NextAnswer == null)
            {
                return false;
            }
            FileName = NextAnswer;
            NextAnswer = null;
            return true;
        }
    }
}

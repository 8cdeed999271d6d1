// Stand-in for LibVLCSharp 4.x's dialog types (the VLC Unity asset's binding), handed on to LibVLCSharp 3.8.5.
using System.Threading;
using System.Threading.Tasks;
using Shared = LibVLCSharp.Shared;

namespace LibVLCSharp
{
    public enum DialogQuestionType
    {
        Normal = 0,
        Warning = 1,
        Critical = 2
    }

    public delegate Task DisplayError(string title, string text);

    public delegate Task DisplayLogin(Dialog dialog, string title, string text, string defaultUsername, bool askStore, CancellationToken token);

    public delegate Task DisplayQuestion(Dialog dialog, string title, string text, DialogQuestionType type, string cancelText, string firstActionText, string secondActionText, CancellationToken token);

    public delegate Task DisplayProgress(Dialog dialog, string title, string text, bool indeterminate, float position, string cancelText, CancellationToken token);

    public delegate Task UpdateProgress(Dialog dialog, float position, string text);

    public class Dialog
    {
        private readonly Shared.Dialog native;

        internal Dialog(Shared.Dialog native)
        {
            this.native = native;
        }

        /// <summary>Closes the dialog without an answer.</summary>
        public bool Dismiss()
        {
            return native.Dismiss();
        }
    }
}

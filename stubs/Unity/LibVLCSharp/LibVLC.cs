// Stand-in for LibVLCSharp 4.x's LibVLC (the VLC Unity asset's binding), handed on to LibVLCSharp 3.8.5.
// The native instance always renders to dummy video and audio outputs; dialogs reach the loop thread.
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Shared = LibVLCSharp.Shared;

namespace LibVLCSharp
{
    public class LibVLC : IDisposable
    {
        internal readonly Shared.LibVLC native;

        public LibVLC(bool enableDebugLogs, params string[] options)
        {
            string[] all = (options ?? new string[0]).Concat(new[] { "--vout=dummy", "--aout=dummy" }).ToArray();
            native = new Shared.LibVLC(enableDebugLogs, all);
        }

        /// <summary>Registers the dialog callbacks; VLC raises them on its own threads, they run on the loop thread.</summary>
        public void SetDialogHandlers(DisplayError error, DisplayLogin login, DisplayQuestion question, DisplayProgress displayProgress, UpdateProgress updateProgress)
        {
            native.SetDialogHandlers(
                (title, text) =>
                {
                    Engine.Post(() => error(title, text));
                    return Task.CompletedTask;
                },
                (dialog, title, text, defaultUsername, askStore, token) =>
                {
                    Dialog d = new Dialog(dialog);
                    Engine.Post(() => login(d, title, text, defaultUsername, askStore, token));
                    return Task.CompletedTask;
                },
                (dialog, title, text, type, cancelText, firstActionText, secondActionText, token) =>
                {
                    Dialog d = new Dialog(dialog);
                    Engine.Post(() => question(d, title, text, (DialogQuestionType)type, cancelText, firstActionText, secondActionText, token));
                    return Task.CompletedTask;
                },
                (dialog, title, text, indeterminate, position, cancelText, token) =>
                {
                    Dialog d = new Dialog(dialog);
                    Engine.Post(() => displayProgress(d, title, text, indeterminate, position, cancelText, token));
                    return Task.CompletedTask;
                },
                (dialog, position, text) =>
                {
                    Dialog d = new Dialog(dialog);
                    Engine.Post(() => updateProgress(d, position, text));
                    return Task.CompletedTask;
                });
        }

        public void Dispose()
        {
            native.Dispose();
        }
    }
}

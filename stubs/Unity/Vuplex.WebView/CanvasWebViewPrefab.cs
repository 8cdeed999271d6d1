// Stand-in for Vuplex 3D WebView's CanvasWebViewPrefab, IWebView and EventArgs<T>: a browser that keeps the
// page or URL it is given and emits the messages the host raises for the page. Nothing is rendered.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class EventArgs<T> : EventArgs
    {
        public readonly T Value;

        public EventArgs(T value)
        {
            Value = value;
        }
    }

    public interface IWebView
    {
        bool IsInitialized { get; }
        string Url { get; }
        event EventHandler<EventArgs<string>> MessageEmitted;
        void LoadHtml(string html);
        void LoadUrl(string url);
    }

    /// <summary>The web view behind the prefab. The host reads Html/Url and raises page messages with EmitMessage.</summary>
    public class StandInWebView : IWebView
    {
        public bool IsInitialized { get; internal set; }
        public string Url { get; private set; } = "";
        /// <summary>The page last given to LoadHtml.</summary>
        public string Html { get; private set; } = "";
        public event EventHandler<EventArgs<string>> MessageEmitted;

        public void LoadHtml(string html)
        {
            Html = html ?? "";
            Url = "about:blank";
        }

        public void LoadUrl(string url)
        {
            Html = "";
            Url = url ?? "";
        }

        /// <summary>What the page's window.vuplex.postMessage does: raises MessageEmitted.</summary>
        public void EmitMessage(string message)
        {
            MessageEmitted?.Invoke(this, new EventArgs<string>(message));
        }
    }

    public class CanvasWebViewPrefab : MonoBehaviour
    {
        [NonSerialized] private StandInWebView webView;

        public event EventHandler Initialized;

        /// <summary>The web view, null until the prefab is initialized.</summary>
        public IWebView WebView
        {
            get { return webView; }
        }

        private void Start()
        {
            Init();
        }

        /// <summary>Initializes the web view if that has not happened yet; the task is then complete.</summary>
        public Task WaitUntilInitialized()
        {
            Init();
            return Task.CompletedTask;
        }

        private void Init()
        {
            if (webView != null) return;
            webView = new StandInWebView();
            webView.IsInitialized = true;
            Initialized?.Invoke(this, EventArgs.Empty);
        }
    }
}

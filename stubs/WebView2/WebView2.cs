// Stand-in for the Microsoft.Web.WebView2 package, for running and testing B2BPanel off Windows.
// No WebView2 runtime exists there, so this renders no page and runs no script: the control
// paints the address it holds, Navigate sets Source and raises NavigationCompleted on the UI
// thread. Its page side (PostWebMessageFromPage, ScriptHandler) lets a test or a try act as
// the page: deliver a chrome.webview.postMessage message, or answer ExecuteScriptAsync.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        private readonly string mesaj;

        public CoreWebView2WebMessageReceivedEventArgs(string mesaj)
        {
            this.mesaj = mesaj;
        }

        public string TryGetWebMessageAsString()
        {
            return mesaj;
        }
    }

    public class CoreWebView2
    {
        private readonly Microsoft.Web.WebView2.WinForms.WebView2 kontrol;

        internal CoreWebView2(Microsoft.Web.WebView2.WinForms.WebView2 kontrol)
        {
            this.kontrol = kontrol;
        }

        public string Source { get; private set; } = "about:blank";

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>Page side: answers ExecuteScriptAsync as the page would (JSON text). Without it the answer is "null".</summary>
        public Func<string, string> ScriptHandler { get; set; }

        public void Navigate(string uri)
        {
            Source = uri;
            kontrol.GezintiBitti();
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            return Task.FromResult(ScriptHandler?.Invoke(javaScript) ?? "null");
        }

        public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
        {
            return Task.FromResult(Guid.NewGuid().ToString());
        }

        /// <summary>Page side: delivers a message as the page's chrome.webview.postMessage would.</summary>
        public void PostWebMessageFromPage(string mesaj)
        {
            WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(mesaj));
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private Uri bekleyenAdres;

        public CoreWebView2 CoreWebView2 { get; private set; }
        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; } = Color.White;
        public double ZoomFactor { get; set; } = 1D;

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public Uri Source
        {
            get { return CoreWebView2 != null ? new Uri(CoreWebView2.Source) : bekleyenAdres; }
            set
            {
                if (CoreWebView2 != null)
                    CoreWebView2.Navigate(value.ToString());
                else
                    bekleyenAdres = value;
            }
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(this);
                if (bekleyenAdres != null)
                    CoreWebView2.Navigate(bekleyenAdres.ToString());
            }
            return Task.FromResult(true);
        }

        public void Reload()
        {
            CoreWebView2?.Navigate(CoreWebView2.Source);
        }

        internal void GezintiBitti()
        {
            Invalidate();
            EventHandler bitir = (s, e) => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
            if (IsHandleCreated)
                BeginInvoke(bitir, this, EventArgs.Empty);
            else
                bitir(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(DefaultBackgroundColor);
            TextRenderer.DrawText(e.Graphics, Source?.ToString() ?? "", Font, new Point(8, 8), Color.Black);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

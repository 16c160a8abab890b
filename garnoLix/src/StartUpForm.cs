/*
 * Puts an icon with an Exit item in the tray, creates the shared SageInterface, then starts an
 * HttpListener on a prefix built from the EzVariables settings. Requests are handled one after
 * another: the next GetContextAsync is awaited only after ProcessAPI has finished with the current
 * one. Closing the form stops the listener, and that ends the loop.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace garnoLix
{
    /// <summary>
    /// The program's main form: it serves the HTTP API, one request at a time, and sits in the tray
    /// with an Exit item.
    /// </summary>
    public class StartUpForm : Form
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly NotifyIcon _notifyIcon = new NotifyIcon();

        public StartUpForm()
        {
            Text = "garnoLix";
            _notifyIcon.Icon = SystemIcons.Application;
            _notifyIcon.Text = "garnoLix";
            _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            _notifyIcon.ContextMenuStrip.Items.Add("Exit", null, (sender, e) => Close());
            _notifyIcon.Visible = true;

            // This must be set before Listen runs, because every request is passed to this
            // instance.
            EzVariables.SageInterface = new SageInterface();
            _listener.Prefixes.Add($"{(EzVariables.G_UseHTTPS ? "https" : "http")}://{EzVariables.G_SysHostName}:{EzVariables.G_SysPort}/");
            _listener.Start();
            // Listen is async void, so the constructor returns at its first await while the loop
            // goes on.
            Listen();
        }

        private async void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    // Stop ends the wait for the next request.
                    return;
                }
                // The header is added before ProcessAPI, because HttpListener sends headers with
                // the first bytes of the body and can't change them afterwards.
                context.Response.AppendHeader("Access-Control-Allow-Origin", EzVariables.G_AllowedDomains);
                await EzVariables.SageInterface.ProcessAPI(context.Request, context.Response);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stop makes IsListening false and fails the pending GetContextAsync, which the
            // exception filter in Listen turns into a return.
            _listener.Stop();
            _notifyIcon.Dispose();
            base.OnFormClosed(e);
        }
    }
}

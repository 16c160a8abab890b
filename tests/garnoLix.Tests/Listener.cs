using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace garnoLix.Tests
{
    /// <summary>
    /// The program's StartUpForm, run on its own thread and listening on a free loopback port.
    /// </summary>
    public sealed class Listener : IDisposable
    {
        private readonly Thread thread;
        private StartUpForm form;

        public Listener()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            EzVariables.G_SysPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = $"http://localhost:{EzVariables.G_SysPort}";

            var shown = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                form = new StartUpForm();
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.Wait(TimeSpan.FromSeconds(30));
        }

        public string Address { get; }

        public void Dispose()
        {
            form.Invoke((Action)form.Close);
            thread.Join();
        }
    }
}

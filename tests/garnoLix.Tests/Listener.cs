/*
 * Hosts StartUpForm for the duration of a test and exposes the address it listens on. The
 * constructor finds a free loopback port and creates a separate application domain. It passes the
 * port in through domain data and starts the form there on an STA thread, blocking until the form
 * is shown. Dispose runs Stop inside that same domain to close the form and join the thread, then
 * unloads the domain.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace garnoLix.Tests
{
    /// <summary>
    /// The program's StartUpForm on a free loopback port, run in an application domain of its own as in
    /// its own process: under Mono, System.Web's HttpUtility takes over the domain's appSettings.
    /// </summary>
    public sealed class Listener : IDisposable
    {
        /// <summary>
        /// These statics belong to whichever domain runs Start, so Stop finds them only when it is
        /// called back into that same domain.
        /// </summary>
        private static Thread thread;
        private static StartUpForm form;
        private readonly AppDomain domain = AppDomain.CreateDomain("garnoLix", null, AppDomain.CurrentDomain.SetupInformation);

        public Listener()
        {
            // Binding to port 0 makes the system pick a free port, which is read back and released
            // for the form to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = $"http://localhost:{port}";
            // DoCallBack runs a static method in the other domain that cannot capture locals, so
            // the port travels as domain data.
            domain.SetData("port", port);
            domain.DoCallBack(Start);
        }

        public string Address { get; }

        private static void Start()
        {
            EzVariables.G_SysPort = (int)AppDomain.CurrentDomain.GetData("port");
            var shown = new ManualResetEventSlim();
            Exception failure = null;
            thread = new Thread(() =>
            {
                try
                {
                    form = new StartUpForm();
                    form.Shown += (sender, e) => shown.Set();
                    Application.Run(form);
                }
                catch (Exception e)
                {
                    failure = e;
                    shown.Set();
                }
            });
            // Windows Forms needs a single-threaded apartment for its message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The wait ends on Shown or on a startup exception. A timeout or a captured exception
            // both throw, with the exception as the inner one.
            if (!shown.Wait(TimeSpan.FromSeconds(30)) || failure != null)
            {
                throw new InvalidOperationException("StartUpForm did not come up", failure);
            }
        }

        private static void Stop()
        {
            // Close must run on the form's own thread, and once Application.Run returns the thread
            // ends, so Join does not block.
            form.Invoke((Action)form.Close);
            thread.Join();
        }

        public void Dispose()
        {
            domain.DoCallBack(Stop);
            AppDomain.Unload(domain);
        }
    }
}

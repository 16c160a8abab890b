using System.Configuration;
using System;
using System.Windows.Forms;

namespace garnoLix
{
    internal static class Program
    {
        static string G_DownloadFloder;

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Ensure single instance of the application
            bool createdNew;
            // The first process to create this named mutex owns it; every later launch gets
            // createdNew false while the first is alive.
            var mutex = new System.Threading.Mutex(true, "garnoLixApp", out createdNew);

            if (!createdNew)
            {
                // If not created new, another instance is already running
                MessageBox.Show("The application is already running. Please check the taskbar to find it.",
                                "Instance Check",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                // Returns before any configuration or form setup, so a second launch touches no
                // settings.
                return;
            }

            // Read EzConfig.json
            string configFilePath = "EzConfig.json";
            // Without the file, both settings keep their prior values.
            if (System.IO.File.Exists(configFilePath))
            {
                // Deserializing a file containing only null yields null, hence the null checks
                // below.
                EzConfigClass configData = Newtonsoft.Json.JsonConvert.DeserializeObject<EzConfigClass>(System.IO.File.ReadAllText(configFilePath));
                Configuration exeConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                exeConfig.AppSettings.Settings.Remove("SageDataPath");
                exeConfig.AppSettings.Settings.Add("SageDataPath", configData?.SageDataPath ?? "");
                exeConfig.Save();
                ConfigurationManager.RefreshSection("appSettings");
                // Download folder
                EzVariables.G_DownloadFloder = configData?.DownloadFloder ?? "";
            }

            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();

            // Run the application
            try
            {
                // Starts minimized and hidden from the taskbar, so the window stays out of sight
                // at launch.
                Application.Run(new StartUpForm()
                { WindowState = FormWindowState.Minimized, ShowInTaskbar = false });
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Release the mutex when the application exits
                mutex.ReleaseMutex();
                // Release comes first because only the owning thread may release, and Main's
                // thread created it.
                mutex.Dispose();
            }
        }

    }
}

/*
 * Starts garnoLix.exe as a separate process from a freshly built folder. The folder holds the test
 * output's assemblies, the exe and its config, and the sample company.json under Books.
 * EzConfig.json points SageDataPath at Books relative to the working directory. The test polls
 * port 9001 until the program answers, then posts to /api/NominalCode and expects the sample code
 * 4000 back. The process is killed whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace garnoLix.Tests
{
    /// <summary>
    /// The program as a user starts it: garnoLix.exe in a folder of its own, on http://localhost:9001/.
    /// </summary>
    public class StartTests : Company
    {
        [Fact]
        public void StartUsesTheDataPathOfEzConfig()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(output, "Start");
            // The folder is removed first so no file from an earlier run is read and File.Copy
            // does not hit an existing target.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(Path.Combine(folder, "Books"));
            foreach (string file in Directory.GetFiles(output, "*.dll"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(output, "garnoLix.exe"), Path.Combine(folder, "garnoLix.exe"));
            File.Copy(Path.Combine(output, "garnoLix.exe.config"), Path.Combine(folder, "garnoLix.exe.config"));
            File.Copy(Path.Combine(output, "SampleCompany", "company.json"), Path.Combine(folder, "Books", "company.json"));
            File.WriteAllText(Path.Combine(folder, "EzConfig.json"), "{\"SageDataPath\": \"Books\", \"DownloadFloder\": \"dl\"}");

            // WorkingDirectory is the folder itself, so the relative "Books" path resolves to the
            // copied company.
            using (var program = Process.Start(new ProcessStartInfo(Path.Combine(folder, "garnoLix.exe")) { WorkingDirectory = folder, UseShellExecute = false }))
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                try
                {
                    // The loop polls about once a second. It fails after 60 tries or as soon as
                    // the process exits, whichever comes first.
                    for (int wait = 0; !Answers(client); wait++)
                    {
                        Assert.False(program.HasExited || wait == 60, "garnoLix.exe did not answer on port 9001");
                        Thread.Sleep(1000);
                    }
                    Assert.Contains("\"SACODE\":\"4000\"", Post("http://localhost:9001", "/api/NominalCode").Content.ReadAsStringAsync().Result);
                }
                finally
                {
                    // Kill runs in finally so a failed assertion still stops the process holding
                    // port 9001.
                    program.Kill();
                }
            }
        }

        private static bool Answers(HttpClient client)
        {
            try
            {
                // Blocking on Result wraps a refused connection or timeout in AggregateException,
                // which counts as not answering yet.
                return client.GetAsync("http://localhost:9001/").Result.IsSuccessStatusCode;
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}

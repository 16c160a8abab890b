using System.Windows.Forms;

namespace garnoLix
{
    /// <summary>
    /// The start-up settings of a net48 form: visual styles and GDI+ text rendering.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}

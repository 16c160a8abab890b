/*
 * Holds process-wide settings as mutable static properties with defaults: port 9001, host
 * localhost, domains "*" and no HTTPS. It also holds one shared SageInterface and a helper that
 * makes a string usable as a file name.
 */
using System;
using System.Net.Http;
using Sage50.Entities;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using System.Windows.Forms;


namespace garnoLix
{
    public static class EzVariables
    {
        public static string G_DownloadFloder { get; set; } = "";
        public static string G_SageDataPath { get; set; } = "";
        public static int G_SysPort { get; set; } = 9001;
        public static string G_AllowedDomains { get; set; } = "*";
        public static string G_SysHostName { get; set; } = "localhost";
        public static bool G_UseHTTPS { get; set; } = false;

        public static SageInterface SageInterface { get; set; }

        /// <summary>
        /// Removes every invalid file-name and path character and treats null as empty. When limit
        /// is true it then cuts the result to 30 characters, so a 40-character clean name keeps its
        /// first 30.
        /// </summary>
        public static string GetCleanFileName(string Name, bool limit = true)
        {
            string stringForCleaning = new string(System.IO.Path.GetInvalidFileNameChars()) + new string(System.IO.Path.GetInvalidPathChars());
            Name = Name ?? "";
            foreach (char character in stringForCleaning)
            {
                Name = Name.Replace(character.ToString(), "");
            }
            if (limit)
            {
                if (Name.Length > 30)
                {
                    Name = Name.Substring(0, 30);
                }
            }
            return Name;
        }
    }
}

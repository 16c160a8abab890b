/*
 * Base for repositories sharing one Sage 50 workspace, created in the constructor and connected to
 * the data path from app settings; the connect methods set the public connection flag.
 */
using System;
using SageDataObject320;

namespace Sage50.Data.Implementation
{
    public abstract class BaseRepository
    {
        private readonly string sageDataPath;
        public SDOEngine SageEngine = new SDOEngine();
        public WorkSpace SageWorkSpace; 
        public bool isSageConnected;

        public BaseRepository()
        {
            sageDataPath = System.Configuration.ConfigurationManager.AppSettings["sageDataPath"];
            SageWorkSpace = (WorkSpace)SageEngine.Workspaces.Add("Sage50API");
        }

        public void DisconnectSage()
        {
            SageWorkSpace.Disconnect();
            this.isSageConnected = false;
        }

        public bool ConnectToSage(string userName, string pass)
        {
            SageWorkSpace.Disconnect();
            this.isSageConnected = ((IWorkSpace)SageWorkSpace).Connect(sageDataPath,userName,pass, "Sage 50 SDK API");
            // Disconnects right after connecting, so the return value only reports whether the
            // credentials opened the data; the workspace ends closed.
            SageWorkSpace.Disconnect();
            return this.isSageConnected;
        }

        public bool ConnectSage(string userName, string pass)
        {
            // Unlike ConnectToSage, this leaves the connection open for later calls.
            SageWorkSpace.Disconnect();
            this.isSageConnected = ((IWorkSpace)this.SageWorkSpace).Connect(sageDataPath, userName, pass, "Sage 50 SDK API");
            return this.isSageConnected;
        }
    }
}

/*
 * Checks whether Sage 50 can be reached in one of two ways. The first signs in with the given
 * credentials through the base repository's connection. The second opens its own workspace using
 * app settings and reads one currency record. Both return a Result<bool> rather than throwing: any
 * exception is caught and kept with its message.
 */
using Sage50.Core.Objects;
using Sage50.Data.Interface;
using SageDataObject320;
using System;
using System.Configuration;

namespace Sage50.Data.Implementation
{
    public class LoginRepository : BaseRepository, ILoginRepository
    {
        /// <summary>
        /// The outcome depends only on what ConnectToSage returns, and Data and HasData both mirror
        /// it; a false return adds a fixed fail message but sets no Error.
        /// </summary>
        public IResult<bool> CheckLogin(string userName, string pass)
        {
            var result = new Result<bool>();
            try
            {
                var doLogin = ConnectToSage(userName, pass);
                result.HasData = doLogin;
                result.Data = doLogin;
                if (!doLogin)
                {
                    result.FailMessage = "Unable to connect to Sage";
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.Data = false;
                result.Error = ex;
                result.FailMessage = ex.Message;
            }
            return result;
        }

        public IResult<bool> CheckConnection()
        {
            var result = new Result<bool>();
            // Declared outside the try so the catch can disconnect it; it stays null if creating
            // the engine or workspace throws, which the null-conditional call in the catch allows
            // for.
            WorkSpace SDOws = null;
            try
            {
                SDOEngine sdoEngine = new SDOEngine();
                SDOws = (WorkSpace)sdoEngine.Workspaces.Add("Example");
                var path = ConfigurationManager.AppSettings["sageDataPath"]; //The path to your data must point to the data folder
                var sageUN = ConfigurationManager.AppSettings["SageUser"];
                var sagePW = ConfigurationManager.AppSettings["SagePass"];
                SDOws.Connect(path, sageUN, sagePW, "SDO EXAMPLE");
                CurrencyData currencyData = (SageDataObject320.CurrencyData)SDOws.CreateObject("CurrencyData");
                // The connection counts as working only if a GBP currency record is found and its
                // NAME field is non-null; if there is no GBP record, neither HasData nor Data is
                // set here.
                if (currencyData.FindFirst("CODE", "GBP"))
                {
                    var strCurrency = currencyData.Fields["NAME"].Value;
                    result.HasData = strCurrency != null;
                    result.Data = strCurrency != null;
                }
                // Not reached when an earlier call throws; the catch then disconnects.
                SDOws.Disconnect();
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.Data = false;
                result.Error = ex;
                result.FailMessage = ex.Message;
                SDOws?.Disconnect();
            }
            return result;
        }
    }
}

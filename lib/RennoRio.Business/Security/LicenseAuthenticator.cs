using System;
using RennoRio.Business;
using RennoRio.Business.ServiceReference1;

namespace RennoRio.Security
{
    /// <summary>
    /// Authenticates the licence key with the online service and records which games it
    /// authorises. Authentication always ends: a service that refuses or cannot be reached
    /// authorises nothing.
    /// </summary>
    public static class LicenseAuthenticator
    {
        public static void Authenticate(string licenseKey)
        {
            try
            {
                int games = string.IsNullOrEmpty(licenseKey) ? 0 : new AuthUpdateSoapClient().Authenticate(licenseKey, typeof(LicenseAuthenticator).Assembly.GetName().Version.ToString());
                GlobalController.IsHoldemAuthorized = (games & 1) != 0;
                GlobalController.IsOmahaAuthorized = (games & 2) != 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Licence authentication failed: " + ex.Message, true);
                GlobalController.IsHoldemAuthorized = false;
                GlobalController.IsOmahaAuthorized = false;
            }
            finally
            {
                GameCoordinator.IsAuthenticationComplete = true;
            }
        }
    }
}

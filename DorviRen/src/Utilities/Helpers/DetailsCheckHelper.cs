using System;
using Newtonsoft.Json;
using DorviRen.Models;

namespace DorviRen.Utilities.Helpers
{
    /// <summary>
    /// Whether the settings hold the company and engineer details that the forms mark required.
    /// </summary>
    public static class DetailsCheckHelper
    {
        #region Methods
        /// <summary>
        /// The company details page requires the name, address line 1, town, postcode and e-mail.
        /// </summary>
        public static bool CheckCompanyDetailsAreValid(SettingsModel settings)
        {
            return !string.IsNullOrEmpty(settings.sCompanyName)
                && !string.IsNullOrEmpty(settings.sCompanyAddress1)
                && !string.IsNullOrEmpty(settings.sCompanyTown)
                && !string.IsNullOrEmpty(settings.sCompanyPostcode)
                && !string.IsNullOrEmpty(settings.sCompanyEmails);
        }

        /// <summary>
        /// The engineer details page requires the name and a signature with at least one point.
        /// </summary>
        public static bool CheckEngineerDetailsAreValid(SettingsModel settings)
        {
            if (string.IsNullOrEmpty(settings.sEngineerName) || string.IsNullOrEmpty(settings.sEngineerSignatureData))
            {
                return false;
            }
            try
            {
                SignatureModel signature = JsonConvert.DeserializeObject<SignatureModel>(settings.sEngineerSignatureData);
                return signature?.pointsArray?.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}

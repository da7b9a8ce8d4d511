using System;
using Pribedex.PrintableCal.Common.Licensing;

namespace Pribedex.PrintableCal.Data.Licensing
{
    /// <summary>
    /// The licence in force. A licence is granted only by the licence server, signed with a key
    /// this build does not hold, so none is ever present here: the type stays Empty and every
    /// paid feature stays locked.
    /// </summary>
    public class LicenseValidator
    {
        public static LicenseValidator Instance { get; } = new LicenseValidator();

        public LicenseType LicenseType { get; } = LicenseType.Empty;

        /// <summary>
        /// Customizing templates needs the Professional edition.
        /// </summary>
        public bool IsFeatureAvailable(FeatureType feature)
        {
            switch (feature)
            {
                case FeatureType.CanCustomizeTemplates:
                    return LicenseType == LicenseType.Professional;
            }
            return false;
        }
    }

    public class TrialActivation
    {
        public DateTime Expiration_Date { get; set; }
        public string Subscription_Code { get; set; }
    }
}

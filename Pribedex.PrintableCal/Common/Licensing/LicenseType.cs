using System.ComponentModel;

namespace Pribedex.PrintableCal.Common.Licensing
{
    /// <summary>
    /// The kind of licence in force; each description completes "not available in ...".
    /// </summary>
    public enum LicenseType
    {
        [Description("the unlicensed version")]
        Empty = 0,
        [Description("the Standard edition")]
        Standard = 1,
        [Description("the Professional edition")]
        Professional = 2
    }

    public enum FeatureType
    {
        CanCustomizeTemplates
    }
}

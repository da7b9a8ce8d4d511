/*
 * Holds the add-in's ThisAddIn and Office Factory in static fields, and each setter throws
 * NotSupportedException once its field is non-null. Ribbons is built on its first read from the
 * factory's ribbon factory and then reused, so Factory must be set before anything reads Ribbons.
 */
namespace PrintableCalPowerPoint
{
    /// <summary>
    /// The add-in's shared objects: each is set once, while the add-in starts.
    /// </summary>
    internal sealed partial class Globals
    {
        private static ThisAddIn _thisAddIn;
        private static Microsoft.Office.Tools.Factory _factory;
        private static ThisRibbonCollection _thisRibbonCollection;

        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return _thisAddIn;
            }
            set
            {
                // A second assignment throws even when it passes the same object.
                if (_thisAddIn != null)
                {
                    throw new System.NotSupportedException();
                }
                _thisAddIn = value;
            }
        }

        internal static Microsoft.Office.Tools.Factory Factory
        {
            get
            {
                return _factory;
            }
            set
            {
                if (_factory != null)
                {
                    throw new System.NotSupportedException();
                }
                _factory = value;
            }
        }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if (_thisRibbonCollection == null)
                {
                    // Built only on the first read; later reads return this same instance.
                    _thisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _thisRibbonCollection;
            }
        }
    }
}

using System;
using System.Windows.Forms;
using System.Windows.Threading;

namespace Pribedex.PrintableCal.UI
{
    /// <summary>
    /// Shows an error to the user. While Dispatcher is set (a calendar is being generated), the
    /// message is shown on that dispatcher's thread, so a worker thread can report too.
    /// </summary>
    public static class FormError
    {
        public static Dispatcher Dispatcher { get; set; }

        public static void ShowError(Exception ex)
        {
            var dispatcher = Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action(() => ShowError(ex)));
                return;
            }
            MessageBox.Show(ex.Message, "PrintableCal - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}

/*
 * Turns clicks on the add-in's ribbon into calls on Globals.ThisAddIn. Four toggle buttons each
 * show or hide one task pane, picked by its title, and pass their new Checked state as the wanted
 * visibility; their Checked states are also exposed as properties. The Quick Calendar split button
 * and its menu both go through ProgramSettings. A menu pick first stores its label as
 * DefaultTemplateTitle and then generates a calendar, and RefreshQuickCalendarButton relabels the
 * menu from RecentTemplateTitles.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Pribedex.PrintableCal.UI;

namespace PrintableCalPowerPoint
{
    public partial class PrintableCalRibbon
    {
        #region Properties

        /// <summary>
        /// Assigning this only moves the check mark; the pane itself is shown or hidden by the
        /// Click handler, so other code can use this to keep the toggle in step with its pane.
        /// </summary>
        public bool IsCreateCalendarChecked
        {
            get { return toggleButtonShow.Checked; }
            set { toggleButtonShow.Checked = value; }
        }

        public bool IsInsertDateChecked
        {
            get { return toggleButtonDatePicker.Checked; }
            set { toggleButtonDatePicker.Checked = value; }
        }

        public bool IsInsertLegendChecked
        {
            get { return toggleButtonLegend.Checked; }
            set { toggleButtonLegend.Checked = value; }
        }

        public bool IsInsertMiniCalendarChecked
        {
            get { return toggleButtonMiniCalendar.Checked; }
            set { toggleButtonMiniCalendar.Checked = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Quick Calendar re-runs the most recent template; its menu lists the recent templates,
        /// most recent first, and picking one makes it the template that is re-run.
        /// </summary>
        public void RefreshQuickCalendarButton()
        {
            var settings = Globals.ThisAddIn.ProgramSettings;
            splitButtonQuickCalendar.ScreenTip = settings.DefaultTemplateTitle;
            // The number of menu slots is fixed by the split button's existing items. With five
            // items and three recent titles, items 0 to 2 get the titles and items 3 and 4 are
            // hidden with empty labels; titles beyond the item count are not shown.
            for (var i = 0; i < splitButtonQuickCalendar.Items.Count; i++)
            {
                var button = (RibbonButton)splitButtonQuickCalendar.Items[i];
                button.Visible = i < settings.RecentTemplateTitles.Count;
                button.Label = button.Visible ? settings.RecentTemplateTitles[i] : "";
            }
        }

        /// <summary>
        /// Asks whether to upgrade; a yes goes on to the purchase.
        /// </summary>
        public async Task UpgradeAsync(string message)
        {
            // Only a Yes awaits the purchase; otherwise the returned task is already complete.
            if (MessageBox.Show(message, "Upgrade PrintableCal", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                await Globals.ThisAddIn.Purchase.PurchaseAsync();
            }
        }

        private static void ShowTaskPane(string title, bool visible)
        {
            try
            {
                // GetTaskPane also gets the wanted visibility. A null result means there is no
                // pane to change, and any exception is shown in the error form rather than
                // escaping the ribbon handler.
                var taskPane = Globals.ThisAddIn.GetTaskPane(title, visible);
                if (taskPane != null)
                {
                    taskPane.Visible = visible;
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        #endregion

        #region Event Handlers

        private void toggleButtonShow_Click(object sender, RibbonControlEventArgs e)
        {
            ShowTaskPane("PrintableCal - Create Calendar", toggleButtonShow.Checked);
        }

        private void toggleButtonDatePicker_Click(object sender, RibbonControlEventArgs e)
        {
            ShowTaskPane("PrintableCal - Insert Date", toggleButtonDatePicker.Checked);
        }

        private void toggleButtonLegend_Click(object sender, RibbonControlEventArgs e)
        {
            ShowTaskPane("PrintableCal - Insert Legend", toggleButtonLegend.Checked);
        }

        private void toggleButtonMiniCalendar_Click(object sender, RibbonControlEventArgs e)
        {
            ShowTaskPane("PrintableCal - Insert Mini Calendar", toggleButtonMiniCalendar.Checked);
        }

        private void splitButtonQuickCalendar_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.GenerateCalendar();
        }

        private void recentTemplateButton_Click(object sender, RibbonControlEventArgs e)
        {
            // The clicked item's label is the template title. It is stored before generating so
            // the pick becomes the quick calendar's default; this handler does not refresh the
            // ScreenTip.
            Globals.ThisAddIn.ProgramSettings.DefaultTemplateTitle = ((RibbonButton)sender).Label;
            Globals.ThisAddIn.GenerateCalendar();
        }

        private void buttonOptions_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.ShowOptions();
        }

        #endregion
    }
}

/*
 * Builds the insert panes for a date, a mini calendar and a legend, plus the PaneLayout helpers
 * that lay out labelled controls in top-down columns. The panes write most choices straight into
 * ProgramSettings as they change, with no apply step, and each Insert button only raises an event
 * for the host. Every helper that takes a change callback gives its control the starting value
 * before hooking the handler, so no callback runs while a pane is being built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Interfaces;
using UI.Wpf.ViewModel;

namespace Pribedex.PrintableCal.UI
{
    /// <summary>
    /// Picks a date to insert; its format, "Short" or "Long", is kept in InsertDateFormat.
    /// </summary>
    public class InsertDatePaneControl : UserControl
    {
        private static readonly string[] _formats = { "Short", "Long" };

        public InsertDatePaneControl(ProgramSettings programSettings, bool showInsertButton)
        {
            var panel = PaneLayout.Column(this);
            // Keeps only the day, so SelectedDate stays at midnight whatever time the picker
            // carries.
            panel.AddDate("Date:", SelectedDate, value => SelectedDate = value.Date);
            // Any stored format other than "Short", null included, shows as "Long"; the options
            // window lists the same two strings in the other order, which does not matter because
            // the string itself is what gets stored.
            panel.AddChoice("Format:", _formats, programSettings.InsertDateFormat == "Short" ? 0 : 1, index => programSettings.InsertDateFormat = _formats[index]);
            // AddButton returns the button so its visibility can be set; while it is hidden, this
            // pane cannot raise the event.
            panel.AddButton("Insert", (s, e) => InsertDateCommanded?.Invoke(this, EventArgs.Empty)).Visible = showInsertButton;
        }

        public event EventHandler InsertDateCommanded;

        public DateTime SelectedDate { get; private set; } = DateTime.Today;
    }

    public class InsertMiniCalendarPaneControl : UserControl
    {
        public InsertMiniCalendarPaneControl(ProgramSettings programSettings)
        {
            var settings = programSettings.MiniCalendarSettings;
            var panel = PaneLayout.Column(this);
            // Stores the first of the chosen month at midnight: picking the 17th of a month keeps
            // the ticks of that month's 1st.
            panel.AddDate("First month:", new DateTime(settings.FirstMonthTicks), value => settings.FirstMonthTicks = new DateTime(value.Year, value.Month, 1).Ticks);
            // The casts undo the decimal that NumericUpDown works in; the cast to int drops any
            // fraction, so 3.7 becomes 3.
            panel.AddNumber("Columns:", settings.NumberOfColumns, value => settings.NumberOfColumns = (int)value);
            panel.AddNumber("Rows:", settings.NumberOfRows, value => settings.NumberOfRows = (int)value);
            panel.AddNumber("Font size:", (decimal)settings.FontSize, value => settings.FontSize = (double)value);
            panel.AddChoice("Flow:", settings.Flow, index => settings.Flow = (MiniCalendarFlow)index);
            panel.AddButton("Insert", (s, e) => InsertMiniCalendarCommanded?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler InsertMiniCalendarCommanded;
    }

    public class InsertLegendPaneControl : UserControl
    {
        public InsertLegendPaneControl(IEnumerable<Lazy<ICalendarSource, ICalendarSourceType>> calendarSourceTypes, ICalendarCollection collection, Calendars calendars, CategoriesViewModel categories, ProgramSettings programSettings, bool showInsertButton)
        {
            var settings = programSettings.LegendSettings;
            var panel = PaneLayout.Column(this);
            var items = PaneLayout.Column();
            // Rebuilds the list under the choice: the calendar checkboxes when the legend is by
            // data source, otherwise one checkbox for each category.
            Action fill = () =>
            {
                items.Clear();
                if (settings.LegendType == LegendType.ByDataSource)
                {
                    items.AddCalendars(collection);
                    return;
                }
                foreach (var category in categories.Categories)
                {
                    items.AddCheck(category.Name, category.IsChecked, value =>
                    {
                        category.IsChecked = value;
                        categories.ToCommonCategories();
                    });
                }
            };
            panel.AddChoice("Legend:", settings.LegendType, index =>
            {
                settings.LegendType = (LegendType)index;
                fill();
            });
            // A null label adds the items column with no heading, straight under the legend
            // choice.
            panel.Add(null, items);
            panel.AddNumber("Columns:", settings.MaxColumns, value => settings.MaxColumns = (int)value);
            panel.AddColor("Text colour:", settings.ForegroundColorARGB, argb => settings.ForegroundColorARGB = argb);
            panel.AddColor("Background colour:", settings.BackgroundColorARGB, argb => settings.BackgroundColorARGB = argb);
            panel.AddColor("Border colour:", settings.BorderColorARGB, argb => settings.BorderColorARGB = argb);
            panel.AddButton("Insert", (s, e) => InsertLegendCommanded?.Invoke(this, EventArgs.Empty)).Visible = showInsertButton;
            fill();
            // calendars or categories may have been added elsewhere meanwhile, and every generate
            // rebuilds the category view models
            VisibleChanged += (s, e) => fill();
            categories.Categories.CollectionChanged += (s, e) => fill();
        }

        public event EventHandler InsertLegendCommanded;
    }

    internal static class PaneLayout
    {
        // given a pane, the column fills and scrolls it
        public static FlowLayoutPanel Column(Control pane = null)
        {
            // Without a pane, the column grows to fit its contents, so it can sit inside another
            // column as a single item.
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = pane == null, AutoScroll = pane != null, Dock = pane == null ? DockStyle.None : DockStyle.Fill };
            pane?.Controls.Add(panel);
            return panel;
        }

        public static T Add<T>(this Control panel, string label, T control) where T : Control
        {
            if (label != null)
            {
                // The label is added first so that the top-down flow puts it above its control.
                panel.Controls.Add(new Label { Text = label, AutoSize = true });
            }
            panel.Controls.Add(control);
            return control;
        }

        public static Button AddButton(this Control panel, string text, EventHandler click)
        {
            var button = panel.Add(null, new Button { Text = text, AutoSize = true });
            button.Click += click;
            return button;
        }

        public static void AddCheck(this Control panel, string text, bool isChecked, Action<bool> changed)
        {
            var box = panel.Add(null, new CheckBox { Text = text, Checked = isChecked, AutoSize = true });
            // CheckedChanged fires only on a real change, because Checked is set before this
            // handler is added.
            box.CheckedChanged += (s, e) => changed(box.Checked);
        }

        // the collection's host saves the calendars when told of a change
        public static void AddCalendars(this Control panel, ICalendarCollection collection)
        {
            foreach (var source in collection)
            {
                panel.AddCheck(source.CalendarName, source.IsSelected, value =>
                {
                    source.IsSelected = value;
                    collection.Update(source);
                });
            }
        }

        public static void Clear(this Control panel)
        {
            // Copied to a list first, because disposing a control removes it from its parent's
            // Controls, which would change the collection being looped over.
            foreach (var control in panel.Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }
        }

        public static void AddChoice(this Control panel, string label, string[] texts, int index, Action<int> changed)
        {
            var combo = panel.Add(label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            combo.Items.AddRange(texts);
            combo.SelectedIndex = index;
            combo.SelectedIndexChanged += (s, e) => changed(combo.SelectedIndex);
        }

        // an enum's values (0, 1, ...) by their descriptions
        public static void AddChoice(this Control panel, string label, Enum value, Action<int> changed)
        {
            // Convert.ToInt32 gives the value's number, which is then used as the index into the
            // descriptions.
            panel.AddChoice(label, Enum.GetValues(value.GetType()).Cast<Enum>().Select(item => item.GetDescription()).ToArray(), Convert.ToInt32(value), changed);
        }

        public static void AddNumber(this Control panel, string label, decimal value, Action<decimal> changed)
        {
            // Minimum is 1 and the maximum is NumericUpDown's default of 100, so the starting
            // value must lie in that range.
            var number = panel.Add(label, new NumericUpDown { Minimum = 1, Value = value });
            number.ValueChanged += (s, e) => changed(number.Value);
        }

        public static void AddDate(this Control panel, string label, DateTime value, Action<DateTime> changed)
        {
            var picker = panel.Add(label, new DateTimePicker { Value = value });
            picker.ValueChanged += (s, e) => changed(picker.Value);
        }

        public static void AddColor(this Control panel, string label, int argb, Action<int> changed)
        {
            // Color.FromArgb and ToArgb round-trip the stored int, so the button's back colour
            // shows the saved colour.
            var button = panel.Add(label, new Button { BackColor = Color.FromArgb(argb) });
            button.Click += (s, e) =>
            {
                using (var dialog = new ColorDialog { Color = button.BackColor })
                {
                    // Cancelling the dialog leaves both the button and the setting as they were.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        button.BackColor = dialog.Color;
                        changed(dialog.Color.ToArgb());
                    }
                }
            };
        }
    }
}

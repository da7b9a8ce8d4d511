/*
 * Builds a two-step pane: first a template list, then a step with calendar checkboxes,
 * add-calendar buttons and one control for each date or yes/no template option. Both steps are
 * columns filling this control, and ShowStep shows one and hides the other. The locals template
 * and settings are shared by the local functions. ShowOptions sets them from the selected
 * template's style, and SaveOptions writes the option values into settings and adds it to
 * programSettings.TemplateSettings. Generate saves first and then raises an event for the host to
 * produce the calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;
using UI.Wpf.ViewModel;

namespace Pribedex.PrintableCal.UI
{
    /// <summary>
    /// Pick a template, then calendars and options. As for Quick Calendar, only persistent options
    /// take their saved value; all are kept in TemplateSettings as they change and on Generate.
    /// </summary>
    public class CreateCalendarPaneControl : UserControl
    {
        public CreateCalendarPaneControl(IEnumerable<Lazy<ITemplate, ITemplateType>> templates, IEnumerable<Lazy<ICalendarSource, ICalendarSourceType>> calendarSourceTypes, ICalendarCollection collection, Calendars calendars, CategoriesViewModel categories, ProgramSettings programSettings, AddInType addInType)
        {
            CreateCalendar = new CreateCalendarViewModel(programSettings);
            // Both stay null until the first Next; ShowOptions sets them and SaveOptions reads
            // them.
            ITemplate template = null;
            TemplateSettings settings = null;
            var selectTemplateStep = PaneLayout.Column(this);
            var optionsStep = PaneLayout.Column(this);
            var calendarList = optionsStep.Add("Calendars:", PaneLayout.Column());
            // Created here but added to optionsStep further down, after the add-calendar buttons,
            // so it sits below them.
            var options = PaneLayout.Column();

            void ShowStep(bool selectTemplate)
            {
                selectTemplateStep.Visible = selectTemplate;
                optionsStep.Visible = !selectTemplate;
                (selectTemplate ? SelectTemplateStepShown : SelectTemplateStepHidden)?.Invoke(this, EventArgs.Empty);
            }
            void FillCalendars()
            {
                calendarList.Clear();
                calendarList.AddCalendars(collection);
            }
            void SaveOptions()
            {
                // With no matching template nothing is saved, and a newly made settings object
                // then never reaches the list.
                if (template != null)
                {
                    // Replaces the saved list with every option's current value as bytes,
                    // persistent or not; the Contains check means a new settings object is added
                    // on its first save only.
                    settings.ExtendedOptions = template.TemplateOptions.Select(option => new ExtendedOption { Label = option.Label, Value = DataUtils.ObjectToByteArray(option.Value) }).ToList();
                    if (!programSettings.TemplateSettings.Contains(settings))
                    {
                        programSettings.TemplateSettings.Add(settings);
                    }
                }
            }
            void ShowOptions()
            {
                var style = SelectedTemplate.File.Type;
                template = templates.FirstOrDefault(item => item.Metadata.Style == style)?.Value;
                // A style with no saved settings gets a fresh object, which SaveOptions adds on
                // the first change or on Generate.
                settings = programSettings.TemplateSettings.Find(item => item.Style == style) ?? new TemplateSettings { Style = style, OutputOptions = new OutputOptions() };
                FillCalendars();
                options.Clear();
                foreach (var option in template?.TemplateOptions ?? new List<TemplateOption>())
                {
                    // Resetting first means a non-persistent option starts from its default every
                    // time, even when bytes for it were saved; only a persistent option with a
                    // saved entry of the same label takes the saved value.
                    option.ResetValue();
                    var saved = settings.ExtendedOptions.Find(item => item.Label == option.Label);
                    if (saved != null && option.IsPersistent)
                    {
                        option.Value = DataUtils.ByteArrayToObject(saved.Value);
                    }
                    // Only DateTime and bool values get a control; options of other types keep
                    // their value and are still saved, but can't be edited here.
                    if (option.Value is DateTime date)
                    {
                        options.AddDate(option.Label + ":", date, value =>
                        {
                            option.Value = value.Date;
                            SaveOptions();
                        });
                    }
                    else if (option.Value is bool isChecked)
                    {
                        options.AddCheck(option.Label, isChecked, value =>
                        {
                            option.Value = value;
                            SaveOptions();
                        });
                    }
                }
                ShowStep(false);
            }

            var list = selectTemplateStep.Add("Template:", new ListBox { DisplayMember = "Title", Width = 300, Height = 300 });
            // The list and the view model follow each other: picking an item sets
            // SelectedTemplate, and any PropertyChanged from the view model, whatever the
            // property, puts its selection back into the list.
            list.Items.AddRange(CreateCalendar.Templates.ToArray());
            list.SelectedItem = CreateCalendar.SelectedTemplate;
            list.SelectedIndexChanged += (s, e) => CreateCalendar.SelectedTemplate = (SelectableTemplateViewModel)list.SelectedItem;
            CreateCalendar.PropertyChanged += (s, e) => list.SelectedItem = CreateCalendar.SelectedTemplate;
            selectTemplateStep.AddButton("Next >", (s, e) =>
            {
                if (SelectedTemplate != null)
                {
                    ShowOptions();
                }
            });

            // Starts on the template step without calling ShowStep, so SelectTemplateStepShown is
            // not raised for this first showing.
            optionsStep.Visible = false;
            foreach (var sourceType in calendarSourceTypes)
            {
                optionsStep.AddButton("Add " + sourceType.Metadata.SourceName + " Calendar...", (s, e) =>
                {
                    sourceType.Value.ShowAddCalendarForm(collection);
                    // Rebuilt after ShowAddCalendarForm returns, so a calendar added there gets
                    // its checkbox.
                    FillCalendars();
                });
            }
            optionsStep.Add("Options:", options);
            optionsStep.AddButton("< Back", (s, e) => ShowStep(true));
            optionsStep.AddButton("Generate", (s, e) =>
            {
                // Saving first makes programSettings hold the shown values by the time the event's
                // handlers run.
                SaveOptions();
                GenerateCalendarCommanded?.Invoke(this, EventArgs.Empty);
            });
            optionsStep.AddButton("Customize Template", (s, e) => CustomizeTemplateCommanded?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler GenerateCalendarCommanded;
        public event EventHandler CustomizeTemplateCommanded;
        public event EventHandler SelectTemplateStepShown;
        public event EventHandler SelectTemplateStepHidden;

        public CreateCalendarViewModel CreateCalendar { get; }

        public SelectableTemplateViewModel SelectedTemplate => CreateCalendar.SelectedTemplate;
    }
}

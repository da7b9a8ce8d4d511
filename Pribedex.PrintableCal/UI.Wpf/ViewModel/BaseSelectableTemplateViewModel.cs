/*
 * Lists the template workbooks found in the templates folder for picking and tracks the chosen
 * one. The first choice follows the default title in ProgramSettings. The example-carousel flag is
 * read from and written straight to ProgramSettings, so every view model instance shares it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;

namespace UI.Wpf.ViewModel
{
    /// <summary>
    /// A template file as listed for picking.
    /// </summary>
    public class SelectableTemplateViewModel
    {
        public SelectableTemplateViewModel(TemplateFile file)
        {
            File = file;
        }

        public TemplateFile File { get; }
        public string Title => File.Title;
    }

    /// <summary>
    /// The template files to pick from and the picked one. Turning the example carousel on or off
    /// is kept in ProgramSettings and announced through the static ExampleCarouselOptionChanged.
    /// </summary>
    public abstract class BaseSelectableTemplateViewModel : ViewModelBase
    {
        public static event EventHandler ExampleCarouselOptionChanged;

        private readonly ProgramSettings _programSettings;
        private SelectableTemplateViewModel _selectedTemplate;

        protected BaseSelectableTemplateViewModel(ProgramSettings programSettings)
        {
            _programSettings = programSettings;
            Templates = new ObservableCollection<SelectableTemplateViewModel>(DataUtils.GetTemplateFiles().Select(file => new SelectableTemplateViewModel(file)));
            // Falls back to the first file when the saved title is not found; with no template
            // files the selection is null.
            SelectedTemplate = Templates.FirstOrDefault(template => template.Title == programSettings.DefaultTemplateTitle) ?? Templates.FirstOrDefault();
        }

        public ObservableCollection<SelectableTemplateViewModel> Templates { get; }

        public SelectableTemplateViewModel SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                Set(ref _selectedTemplate, value);
            }
        }

        public bool ShowExampleCarousel
        {
            get
            {
                return _programSettings.ShowExampleCarousel;
            }
            set
            {
                // Only a real change writes the setting and notifies, so rebinding the same value
                // raises nothing.
                if (_programSettings.ShowExampleCarousel != value)
                {
                    _programSettings.ShowExampleCarousel = value;
                    RaisePropertyChanged();
                    // Static, so listeners hear changes from any instance; the sender is the
                    // instance that changed.
                    ExampleCarouselOptionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public class CreateCalendarViewModel : BaseSelectableTemplateViewModel
    {
        public CreateCalendarViewModel(ProgramSettings programSettings) : base(programSettings)
        {
        }
    }
}

/*
 * Edits the user's categories with a working list of CategoryViewModel objects.
 * FromCommonCategories fills this list from ProgramSettings.Categories, and the constructor calls
 * it. ToCommonCategories writes the list back as new CategoryData records. Checked filters the
 * list on every enumeration.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;

namespace UI.Wpf.ViewModel
{
    public class CategoryViewModel : ViewModelBase
    {
        private bool _isChecked;

        public CategoryViewModel(CategoryData data)
        {
            Name = data.Name;
            // Source is set to the category name so the appearance is tagged with the category it
            // colours.
            Appearance = new Appearance(data.Appearance) { Source = data.Name };
            // Assigned to the field, not the property, so construction raises no change
            // notification.
            _isChecked = data.Checked;
        }

        public string Name { get; }
        public Appearance Appearance { get; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                Set(ref _isChecked, value);
            }
        }
    }

    /// <summary>
    /// The user's categories. The common copy is ProgramSettings.Categories: ToCommonCategories
    /// writes the edited list there before a calendar is generated, FromCommonCategories reads it
    /// back afterwards. Add makes a checked category with a random appearance, as a new calendar
    /// gets one; an empty name adds nothing.
    /// </summary>
    public class CategoriesViewModel : ViewModelBase
    {
        private readonly ProgramSettings _programSettings;

        public CategoriesViewModel(ProgramSettings programSettings)
        {
            _programSettings = programSettings;
            FromCommonCategories();
            AddCommand = new RelayCommand(() =>
            {
                if (!string.IsNullOrWhiteSpace(NewCategoryName))
                {
                    Categories.Add(new CategoryViewModel(new CategoryData { Name = NewCategoryName, Appearance = DrawUtils.GetRandomAppearance().Data, Checked = true }));
                }
            });
            RemoveCommand = new RelayCommand(() => Categories.Remove(SelectedCategory));
        }

        public ObservableCollection<CategoryViewModel> Categories { get; } = new ObservableCollection<CategoryViewModel>();
        public string NewCategoryName { get; set; }
        public CategoryViewModel SelectedCategory { get; set; }
        public RelayCommand AddCommand { get; }
        public RelayCommand RemoveCommand { get; }

        /// <summary>
        /// Lazy query: each enumeration sees the current check marks.
        /// </summary>
        public IEnumerable<CategoryViewModel> Checked => Categories.Where(category => category.IsChecked);

        public void ToCommonCategories()
        {
            // Replaces the settings list with a fresh one, so removed categories drop out and the
            // check marks are saved.
            _programSettings.Categories = Categories.Select(category => new CategoryData { Name = category.Name, Appearance = category.Appearance.Data, Checked = category.IsChecked }).ToList();
        }

        public void FromCommonCategories()
        {
            // Cleared first, so repeated calls do not duplicate entries; unsaved edits are
            // discarded.
            Categories.Clear();
            foreach (var data in _programSettings.Categories)
            {
                Categories.Add(new CategoryViewModel(data));
            }
        }
    }
}

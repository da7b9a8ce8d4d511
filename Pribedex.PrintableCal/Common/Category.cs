/*
 * A named category whose appearance wraps the given colours, or defaults when they are null, and
 * records the category name as its Source.
 */
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Common
{
    public class Category : ICategory
    {
        public Category(string name, AppearanceData appearance)
        {
            Name = name;
            Appearance = new Appearance(appearance) { Source = name };
        }

        public string Name { get; }
        public IAppearance Appearance { get; }
    }
}

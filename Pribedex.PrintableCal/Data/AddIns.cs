/*
 * Collects the add-in parts. The constructor builds a MEF container over the given catalog and
 * composes this object, which fills both ImportMany lists with lazy exports whose metadata can be
 * read before a part is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Data
{
    /// <summary>
    /// The templates and calendar source types that MEF finds in the catalog.
    /// </summary>
    public class AddIns
    {
        private readonly CompositionContainer _container;

        public AddIns(ComposablePartCatalog catalog)
        {
            _container = new CompositionContainer(catalog);
            // Both lists are set by this call, so they are usable once the constructor returns.
            // Each part is created only when its Lazy's Value is read.
            _container.ComposeParts(this);
        }

        [ImportMany]
        public IEnumerable<Lazy<ITemplate, ITemplateType>> Templates { get; set; }

        [ImportMany]
        public IEnumerable<Lazy<ICalendarSource, ICalendarSourceType>> CalendarSourceTypes { get; set; }
    }
}

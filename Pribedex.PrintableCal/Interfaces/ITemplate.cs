using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Pribedex.PrintableCal.Common;

namespace Pribedex.PrintableCal.Interfaces
{
    /// <summary>
    /// A calendar template: fills the template workbook from the selected calendars, using its
    /// options.
    /// </summary>
    public interface ITemplate
    {
        List<TemplateOption> TemplateOptions { get; }

        void Generate(Workbook workbook, ICalendarCollection calendars, Status status);
    }

    /// <summary>
    /// MEF metadata of an exported ITemplate: the Style that template files name as their Type.
    /// </summary>
    public interface ITemplateType
    {
        string Style { get; }
    }
}

using System;

namespace Pribedex.PrintableCal.Common
{
    /// <summary>
    /// One option of a template. A persistent option keeps its saved value for Quick Calendar; the
    /// others go back to their default on ResetValue.
    /// </summary>
    public class TemplateOption
    {
        private readonly Func<object> _defaultValue;

        public TemplateOption(string label, Func<object> defaultValue, bool isPersistent)
        {
            Label = label;
            IsPersistent = isPersistent;
            _defaultValue = defaultValue;
            ResetValue();
        }

        public string Label { get; }
        public bool IsPersistent { get; }
        public object Value { get; set; }

        public void ResetValue()
        {
            Value = _defaultValue();
        }
    }
}

using System.ComponentModel;

namespace Pribedex.PrintableCal.Common
{
    /// <summary>
    /// Progress of a running operation, shown by the status window; it may be moved from any
    /// thread.
    /// </summary>
    public class Status : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Message { get; private set; } = "";
        public int Maximum { get; private set; } = 100;
        public int Value { get; private set; }

        public void StartOperation(string message, int maximum)
        {
            Message = message;
            Maximum = maximum;
            Value = 0;
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Moves the operation one step on, never past its maximum.
        /// </summary>
        public void Increment()
        {
            if (Value < Maximum)
            {
                Value++;
                OnPropertyChanged(nameof(Value));
            }
        }

        public void EndOperation()
        {
            Value = Maximum;
            OnPropertyChanged(nameof(Value));
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

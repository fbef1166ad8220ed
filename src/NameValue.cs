/*
 * Holds a name paired with a long value, as a class implementing INotifyPropertyChanged.
 */
namespace MDCAdminTool {
    using System.ComponentModel;

    public class NameValue : INotifyPropertyChanged {
        private string _Name;
        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }

        private long _Value;
        public long Value {
            get { return _Value; }
            set { _Value = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name only when at least one handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string prop) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}

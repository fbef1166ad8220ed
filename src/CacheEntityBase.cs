/*
 * Abstract base for every node in the cache admin tree. It holds a type, a name and a service
 * status that raise PropertyChanged when set, and it declares the start, stop, add, remove, load
 * and save operations that each node implements. Restart and Reload are built from those
 * operations in a fixed order. Log writes into the ListBox that App exposes as Output.
 */
using System.Windows.Controls;
using System.ComponentModel;

using Mirodor.Client;

namespace MDCAdminTool
{
    public abstract class CacheEntityBase : ICacheCommand, INotifyPropertyChanged
    {
        #region Member Variables

        private string _Name;
        private Microsoft.Data.Caching.AdminApi.ServiceStatus _Status;
        private CacheType _CacheType;

        #endregion

        #region Property

        public CacheType Type
        {
            get { return _CacheType; }
            set
            {
                _CacheType = value;
                OnPropertyChanged("Type");
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public Microsoft.Data.Caching.AdminApi.ServiceStatus Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        public CacheEntityBase Parent { get; set; }
        #endregion

        #region Public Method

        public abstract void Start();

        public abstract void Stop();

        public abstract void Add(CacheEntityBase item);

        public abstract void Remove(CacheEntityBase item);

        public abstract CacheStats LoadStatistics();

        public abstract void LoadChildren();

        public abstract void LoadConfig();

        public abstract void SaveConfig();

        /// <summary>
        /// Stop runs to completion before Start, and an exception from Stop means Start never runs.
        /// </summary>
        public virtual void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>
        /// Runs the three loads in this order and discards the statistics result, so only the side
        /// effects on the node's properties remain.
        /// </summary>
        public virtual void Reload()
        {
            LoadConfig();
            LoadStatistics();
            LoadChildren();
        }
        #endregion

        #region Protected Method

        /// <summary>
        /// Any exception while adding is swallowed, for example a null Output or an access from a
        /// thread that does not own the ListBox, so logging never interrupts the caller.
        /// </summary>
        protected void Log(object item)
        {
            try
            {
                Output.Items.Add(item);
                Output.SelectedItem = item;
            }
            catch { }
        }
        protected ListBox Output { get { return App.Output; } }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The string passed must match the property name exactly, or bindings on that property are
        /// not refreshed.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}

// Stand-in for the shell's view model bases (Brimerel.MIP.UI.App.WpfUI.Common.ViewModels).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Brimerel.MIP.UI.App.WpfUI.Common.Commands;

namespace Brimerel.MIP.UI.App.WpfUI.Common.ViewModels
{
    public interface IViewModelBase
    {
    }

    public interface IDirectoryDataViewModel
    {
    }

    public interface IPlateTemplatesViewModel
    {
    }

    /// <summary>Keeps property values by name and raises PropertyChanged when one is set.</summary>
    public class NotifyBaseClass : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            lock (_values)
            {
                object value;
                return _values.TryGetValue(propertyName, out value) ? (T)value : default(T);
            }
        }

        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            lock (_values)
            {
                _values[propertyName] = value;
            }
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }

    /// <summary>
    /// A child window's view model: the accept command runs the accept callback with AcceptCallBackParameter while
    /// CanExecuteAcceptCommand() holds, the cancel command runs Cancel(parameter); both close the window.
    /// </summary>
    public abstract class ChildWindowViewModelBase<T> : NotifyBaseClass
    {
        protected bool _disposed;

        private readonly Action<T> _acceptCallback;
        private readonly Action<T> _cancelCallback;

        protected ChildWindowViewModelBase(Action<T> acceptCallback, Guid id)
            : this(acceptCallback, null, id)
        {
        }

        protected ChildWindowViewModelBase(Action<T> acceptCallback, Action<T> cancelCallback, Guid id)
        {
            _acceptCallback = acceptCallback;
            _cancelCallback = cancelCallback;
            AcceptCommand = new RelayCommand(o => Accept(), o => CanExecuteAcceptCommand());
            CancelCommand = new RelayCommand(Cancel);
            PropertyChanged += (s, e) => AcceptCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand AcceptCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public T AcceptCallBackParameter { get; set; }

        public bool IsBusy
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsOpen
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string Theme
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public abstract bool CanExecuteAcceptCommand();

        public virtual void Close()
        {
            IsOpen = false;
        }

        public virtual void SetViewModelIsSelected(bool selected)
        {
        }

        protected virtual void Cancel(object parameter)
        {
            if (_cancelCallback != null)
            {
                _cancelCallback(AcceptCallBackParameter);
            }
            IsOpen = false;
        }

        protected virtual void Dispose(bool disposing)
        {
            _disposed = true;
        }

        private void Accept()
        {
            if (!CanExecuteAcceptCommand())
            {
                return;
            }
            if (_acceptCallback != null)
            {
                _acceptCallback(AcceptCallBackParameter);
            }
            IsOpen = false;
        }
    }
}

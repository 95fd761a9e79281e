// Stand-in for System.Mvvm (not served by any registry): the view-model base with its change,
// completion, error, busy and validation notifications, the delegate command, the UI helpers and
// the platform service that shows alerts and confirmations.
using System.Collections;
using System.ComponentModel;
using System.Mvvm.Ui;
using System.Mvvm.Ui.Wpf;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace System.Mvvm
{
    public abstract class ViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private bool _isBusy;
        private readonly Dictionary<string, List<(string message, Func<bool> isValid)>> _validators = new();
        private readonly Dictionary<string, string> _errors = new();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<bool> OnComplete;
        public event EventHandler<bool> OnIsBusyChanged;
        public event EventHandler<Exception> OnErrorOccurred;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                NotifyPropertyChanged(nameof(IsBusy), false);
                OnIsBusyChanged?.Invoke(this, value);
            }
        }

        public bool IsLoaded { get; set; }

        /// <summary>
        /// Set by a change notified as a data change (a plain NotifyPropertyChanged), cleared by the
        /// owner once saved.
        /// </summary>
        public bool DataHasChanged { get; set; }

        public bool HasErrors => _errors.Count > 0;

        public void NotifyPropertyChanged(string name) => NotifyPropertyChanged(name, true);

        public void NotifyPropertyChanged(string name, bool dataChanged)
        {
            if (dataChanged) DataHasChanged = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Refreshes the named bindings without marking a data change.
        /// </summary>
        public void NotifyPropertiesChanged(params string[] names)
        {
            foreach (var name in names) NotifyPropertyChanged(name, false);
        }

        public void NotifyAllPropertiesDidChange() => NotifyPropertyChanged(string.Empty, false);

        public void NotifyOnComplete(bool result) => OnComplete?.Invoke(this, result);

        public void NotifyErrorOccurred(Exception ex) => NotifyErrorOccurred(ex, ex.Message);

        /// <summary>
        /// Raises OnErrorOccurred, and shows the message when nothing handles it.
        /// </summary>
        public void NotifyErrorOccurred(Exception ex, string message)
        {
            if (OnErrorOccurred != null) OnErrorOccurred(this, ex);
            else _ = UI.ShowAlertAsync("Error", message);
        }

        public void AddValidator(string propertyName, string message, Func<bool> isValid)
        {
            if (!_validators.TryGetValue(propertyName, out var list)) _validators[propertyName] = list = new();
            list.Add((message, isValid));
        }

        public void ValidateProperty(string propertyName)
        {
            var failed = _validators.TryGetValue(propertyName, out var list) ? list.FirstOrDefault(x => !x.isValid()).message : null;
            if (failed == null) _errors.Remove(propertyName); else _errors[propertyName] = failed;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public IEnumerable GetErrors(string propertyName) => propertyName != null && _errors.TryGetValue(propertyName, out var error) ? new[] { error } : Array.Empty<string>();
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public DelegateCommand(Action execute) : this(_ => execute(), (Func<object, bool>)null) { }
        public DelegateCommand(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute()) { }
        public DelegateCommand(Action execute, Func<object, bool> canExecute) : this(_ => execute(), canExecute) { }
        public DelegateCommand(Action<object> execute, Func<bool> canExecute) : this(execute, _ => canExecute()) { }

        private DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public static class UI
    {
        public static void InvokeOnUIThread(Action action) => Application.Current.Dispatcher.Invoke(action);

        // Alerts and confirmations open windows, so they are shown on the UI thread whichever
        // thread asks for them.
        public static Task<bool> ShowConfirmationDialogAsync(string title, string message) => Application.Current.Dispatcher.InvokeAsync(() => Services.Get<IWPFPlatformUIProvider>().ShowConfirmAsync(title, message)).Task.Unwrap();

        public static Task ShowAlertAsync(string title, string message) => Application.Current.Dispatcher.InvokeAsync(() => Services.Get<IWPFPlatformUIProvider>().ShowAlertAsync(title, message)).Task.Unwrap();
    }

    /// <summary>
    /// The services of the platform, found in the assemblies registered with it.
    /// </summary>
    public static class Services
    {
        private static readonly List<Assembly> _assemblies = new();
        private static readonly Dictionary<Type, object> _instances = new();

        public static void Register(Assembly assembly)
        {
            if (!_assemblies.Contains(assembly)) _assemblies.Add(assembly);
        }

        public static T Get<T>()
        {
            if (!_instances.TryGetValue(typeof(T), out var instance))
            {
                var type = _assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                    ?? throw new InvalidOperationException($"No service registered for {typeof(T).Name}");
                _instances[typeof(T)] = instance = Activator.CreateInstance(type);
            }
            return (T)instance;
        }
    }

    public static class MvvmManager
    {
        public static void Init() => Services.Register(typeof(WPFPlatformUIProvider).Assembly);
    }
}

namespace System.Mvvm.Ui
{
    public interface IWPFPlatformUIProvider
    {
        Func<string, string, Task> ShowAlertOverideFunction { set; }
        Func<string, string, Task<bool>> ShowConfirmOverideFunction { set; }
        Application CurrentApplication { get; }
        Task ShowAlertAsync(string title, string message);
        Task<bool> ShowConfirmAsync(string title, string message);
    }
}

namespace System.Mvvm.Ui.Wpf
{
    /// <summary>
    /// Shows alerts and confirmations through the overrides the application sets, else in a
    /// message box.
    /// </summary>
    public class WPFPlatformUIProvider : IWPFPlatformUIProvider
    {
        private Func<string, string, Task> _alert;
        private Func<string, string, Task<bool>> _confirm;

        public Func<string, string, Task> ShowAlertOverideFunction { set => _alert = value; }
        public Func<string, string, Task<bool>> ShowConfirmOverideFunction { set => _confirm = value; }
        public Application CurrentApplication => Application.Current;

        public Task ShowAlertAsync(string title, string message)
        {
            if (_alert != null) return _alert(title, message);
            MessageBox.Show(message, title);
            return Task.CompletedTask;
        }

        public Task<bool> ShowConfirmAsync(string title, string message) =>
            _confirm != null ? _confirm(title, message) : Task.FromResult(MessageBox.Show(message, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes);
    }
}

// Stand-in for MahApps.Metro (not served by any registry): the window, transition control,
// date-time picker and in-window dialogs the console uses, on plain WPF.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class TransitioningContentControl : ContentControl
    {
    }

    /// <summary>
    /// Picks a date and a time: a date picker and, beside it, the time of day as text. Culture
    /// decides how they are shown and read; a time that cannot be read keeps the one before.
    /// </summary>
    public class DateTimePicker : StackPanel
    {
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            nameof(SelectedDateTime), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).Show()));

        private readonly DatePicker _date = new();
        private readonly TextBox _time = new() { MinWidth = 60, Margin = new Thickness(4, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center };
        private bool _showing;
        private string _shownTime;

        public DateTimePicker()
        {
            Orientation = Orientation.Horizontal;
            Children.Add(_date);
            Children.Add(_time);
            _date.SelectedDateChanged += (s, e) => Pick();
            _time.LostFocus += (s, e) => Pick();
        }

        public DateTime? SelectedDateTime
        {
            get => (DateTime?)GetValue(SelectedDateTimeProperty);
            set => SetValue(SelectedDateTimeProperty, value);
        }

        public CultureInfo Culture
        {
            get => Language.GetSpecificCulture();
            set => Language = XmlLanguage.GetLanguage(value.IetfLanguageTag);
        }

        private void Show()
        {
            _showing = true;
            _date.SelectedDate = SelectedDateTime?.Date;
            _time.Text = _shownTime = SelectedDateTime?.ToString("t", Culture) ?? string.Empty;
            _showing = false;
        }

        private void Pick()
        {
            if (_showing || _date.SelectedDate is not { } date) return;
            // The time is read only when it was edited, so the seconds it does not show are kept.
            var time = _time.Text != _shownTime && DateTime.TryParse(_time.Text, Culture, DateTimeStyles.NoCurrentDateDefault, out var read) ? read.TimeOfDay : SelectedDateTime?.TimeOfDay ?? TimeSpan.Zero;
            if (date.Date + time != SelectedDateTime) SelectedDateTime = date.Date + time;
            else Show();
        }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(BaseMetroDialog));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        internal Window Host { get; set; }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }

    /// <summary>
    /// Shows a dialog over its window, in a window of its own owned by it.
    /// </summary>
    public static class DialogManager
    {
        public static Task ShowMetroDialogAsync(MetroWindow window, BaseMetroDialog dialog)
        {
            dialog.Host = new Window { Owner = window, Content = dialog, Title = dialog.Title, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.Host.Show();
            return Task.CompletedTask;
        }

        public static Task HideMetroDialogAsync(MetroWindow window, BaseMetroDialog dialog)
        {
            dialog.Host?.Close();
            if (dialog.Host != null) dialog.Host.Content = null;
            dialog.Host = null;
            return Task.CompletedTask;
        }
    }
}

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
    /// Picks a date and a time; Culture decides how they are shown.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            nameof(SelectedDateTime), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DatePicker)d).SelectedDate = (DateTime?)e.NewValue));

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

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedDate.HasValue && SelectedDate.Value.Date != SelectedDateTime?.Date)
                SelectedDateTime = SelectedDate.Value.Date + (SelectedDateTime?.TimeOfDay ?? TimeSpan.Zero);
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

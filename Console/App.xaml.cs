using Velribex.DevOps.Local;
using Velribex.DevOps.Logic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BrineRel;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using Console.Pages.Dialogs;
using MahApps.Metro.Controls;
using System.Mvvm;
using System.Mvvm.Ui;

namespace Console;

public partial class App : System.Windows.Application
{
    #region Constructor(s)

    public App()
    {

        // The host is built here so that ServiceHost.Host already exists when OnStartup starts it.
        ServiceHost.Host = new HostBuilder()
            .ConfigureServices((context, services) =>
            {
                ConfigureServices(context.Configuration, services);
            })
            .Build();
    }

    #endregion



    #region Event Handlers


    /// <summary>
    /// As async void, this returns at the first await, and the StartupUri window opens then; the
    /// configuration and the language are set before it, since the window reads them.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Set the secrets up so we can start to collect telemetry
        AppCenter.Start("APP_CENTER_SECRET", typeof(Analytics), typeof(Crashes));

        StorageConfiguration.SetCompanyAndProduct(BrineRel.Constants.CompanyName, BrineRel.Constants.ProductName);

        base.OnStartup(e);
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        MvvmManager.Init();
        Services.Register(typeof(LocalStoageProvider).Assembly);

        var platformUIProvider = Services.Get<IWPFPlatformUIProvider>();
        // Alerts and confirmations from the platform UI provider go to the dialogs below. Set
        // these before anything shows one.
        platformUIProvider.ShowAlertOverideFunction = ShowAlertWindow;
        platformUIProvider.ShowConfirmOverideFunction = ShowConfirmationDialog;

        var config = ServiceHost.GetRequiredService<IConfigurationHelper>();
        config.Load();

        // Bindings format dates and numbers with FrameworkElement.Language, which otherwise
        // defaults to en-US. OverrideMetadata can only run once per type, and before any element
        // exists.
        FrameworkElement.LanguageProperty.OverrideMetadata(
             typeof(FrameworkElement),
             new FrameworkPropertyMetadata(
                 XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

        await ServiceHost.Host.StartAsync();
    }

    public static async Task ShowAlertWindow(string title, string message)
    {
        var platformUIProvider = Services.Get<IWPFPlatformUIProvider>();
        // First() throws when no MetroWindow is open. The dialog is owned by the first MetroWindow
        // in the list, which may not be the active one.
        var mw = System.Windows.Application.Current.Windows.OfType<MetroWindow>().First();
        var wnd = new MessageWindow(title, message);
        wnd.Owner = mw;
        wnd.ShowDialog();
        await Task.CompletedTask;
    }

    public static Task<bool> ShowConfirmationDialog(string title, string message)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        var platformUIProvider = Services.Get<IWPFPlatformUIProvider>();
        // The task completes only after the modal dialog on the UI thread closes.
        UI.InvokeOnUIThread(() =>
        {
            var mw = System.Windows.Application.Current.Windows.OfType<MetroWindow>().First();
            var wnd = new MessageWindow(title, message, isConfirmation: true);
            wnd.Owner = mw;
            var result = wnd.ShowDialog();
            tcs.SetResult(result.Value);
        });

        return tcs.Task;
    }

    protected override void OnExit(ExitEventArgs e)
    {
        using (ServiceHost.Host)
        {
            // Waits up to five seconds for hosted services to stop, then disposes the host, before
            // the process exits.
            Task.Run(() => ServiceHost.Host.StopAsync(TimeSpan.FromSeconds(5))).GetAwaiter().GetResult();
        }
    }
    #endregion
}

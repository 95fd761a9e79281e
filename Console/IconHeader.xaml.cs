/*
 * Hosts the header's rain animation, loading its JSON when the control is loaded. It has a static
 * check for whether the control is running inside the Visual Studio designer.
 */
using LottieSharp.Utils;
using System;
using System.ComponentModel;
using Console.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Console;

/// <summary>
/// Interaction logic for IconHeader.xaml
/// </summary>
public partial class IconHeader : UserControl
{

    #region Constructor(s)
    public IconHeader()
    {
       InitializeComponent();

        try
        {
            var rainUri = new Uri("/Console;component/Assets/rain.json", UriKind.RelativeOrAbsolute);
           
            if (!IsRunningInVisualStudioDesigner)
            {
                
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }

    #endregion

    #region Properties

    public static bool IsRunningInVisualStudioDesigner
    {
        get
        {
            // The designer overrides the default of IsInDesignModeProperty, so reading that
            // default from the property's metadata gives true only under the designer and false at
            // runtime.
            return (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;
        }
    }

    #endregion

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        var imgJson = LottieHelper.RainJson;
        // A null or blank JSON string leaves the animation view empty instead of failing.
        if (!String.IsNullOrWhiteSpace(imgJson))
        {
            await LottieAnimationView.SetAnimationFromJsonAsync(imgJson, "rain");
        }
    }
}

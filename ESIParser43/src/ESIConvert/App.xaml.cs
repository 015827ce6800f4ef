/*
 * If the first argument is -BaseDevicesConvert, converts the files at the given path into the
 * output path and exits; otherwise startup proceeds unchanged.
 */
using System;
using System.Linq;
using System.Windows;

namespace ESIConvert
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.FirstOrDefault() == "-BaseDevicesConvert")
            {
                // Requires three arguments; with fewer, indexing throws IndexOutOfRangeException.
                var esiFilesPath = e.Args[1];
                var outputPath = e.Args[2];
                BaseDeviceXmlConverter.ConvertBaseDevicesXmls(esiFilesPath, outputPath);
                Environment.Exit(0);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;

namespace SolidWorksAddIn.UI
{
    using Application = System.Windows.Application;

    /// <summary>
    /// Provides helper methods for managing application-wide resources and styles.
    /// </summary>
    public static class ApplicationResourceHelper
    {
        // A list of resource dictionary paths that need to be loaded at the application level.
        // This is crucial for ensuring that styles used within the application are available globally.
        private static readonly List<string> ApplicationLevelResourcePaths =
            ["SolidWorksAddIn;component/UI/Styles/UIControlStyles.xaml", "SolidWorksAddIn;component/UI/Controls/Converters.xaml"];

        /// <summary>
        /// Ensures that necessary application resources for styles are loaded into the application's resource dictionaries.
        /// This method should be called at the beginning of the application lifecycle, such as in the startup method or
        /// within the OnApplicationLoaded method when the first UI element is added to the task pane to prevent the error
        /// message: 'QApplication: invalid style override passed, ignoring it.'
        /// </summary>
        public static void EnsureApplicationResources()
        {
            // Resources are merged only when this code creates the Application. If one already
            // exists, nothing is added.
            if (Application.Current == null)
            {
                try
                {
                    //Instantiate a new WPF Application to act as the host for resources if no existing application context is found.
                    _ = new Application();
                    // OnExplicitShutdown stops the shared Application from shutting down when its
                    // last WPF window closes.
                    Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                }
                catch (Exception)
                {
                    // If no Application can be created, the styles are not loaded and the failure
                    // is not reported.
                    return;
                }
                // Iterate through predefined resource paths and merge their resource dictionaries into the application's resources.
                // This centralization simplifies resource management and ensures consistency across the application's UI components.
                foreach (var path in ApplicationLevelResourcePaths)
                {
                    // These are pack-relative "assembly;component/path" URIs, and LoadComponent
                    // throws if a dictionary is missing.
                    Application.Current.Resources.MergedDictionaries.Add((Application.LoadComponent(new Uri(path, UriKind.Relative)) as ResourceDictionary)!);
                }
            }
        }
    }
}

/*
 * Ensures a WPF Application object exists so that the add-in's styles and converters resolve as
 * application-level resources when no Application has been created yet.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolidWorksAddIn.UI
{
    using Application = System.Windows.Application;

    public static class ApplicationRessourceHelper
    {
        private static readonly List<String> ApplicationLevelResourcePaths = new List<String>()
        {
            "SolidWorksAddIn;component/UI/Styles/UIControlStyles.xaml",
            "SolidWorksAddIn;component/UI/Controls/Converters.xaml"
            
        };

        public static void EnsureApplicationResources()
        {
            // Resources are merged only when this call creates the Application; if one already
            // exists, nothing is loaded. Explicit shutdown keeps it alive when windows close, and
            // if construction throws, the method returns without merging.
            if (Application.Current == null)
            {
                // create the Application object
                try
                {
                    new Application() { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                }
                catch (Exception)
                {
                    return;
                }

                // merge in the resources
                foreach (var resources in ApplicationLevelResourcePaths)
                {
                    Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(resources, UriKind.Relative)) as ResourceDictionary);
                }
            }
        }
    }
}

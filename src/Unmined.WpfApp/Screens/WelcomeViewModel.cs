/*
 * Fills the welcome screen's build date, version text and home page address when the screen
 * initializes.
 */
using System;
using System.Reflection;
using Caliburn.Micro;

namespace Unmined.WpfApp.Screens
{
    public class WelcomeViewModel : Screen
    {
        public WelcomeViewModel()
        {
            // Design-time previews get no conductor initialization, so the values are filled here
            // instead.
            if (Execute.InDesignMode)
            {
                OnInitialize();
            }
        }

        public DateTime BuildDate { get; private set; }

        public string HomePageUrl { get; private set; }

        public string Version { get; private set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            BuildDate = BuildInfo.BuildDate;
            Version = String.Format("{0}.{1}.{2}dev", Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build);
            // The version text becomes the campaign value in the address's query string.
            HomePageUrl = String.Format("http://www.mapviewer.example/?utm_source=unmined&utm_medium=welcome&utm_campaign={0}", Version);
        }
    }
}

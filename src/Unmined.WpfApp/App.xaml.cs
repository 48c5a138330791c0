/*
 * Sets the default WPF element language from the current culture at startup, and announces each
 * application activation on the shared event aggregator.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Caliburn.Micro;

namespace Unmined.WpfApp
{
	public partial class App
	{
		public class AppOnActivatedMessage  {}

		//  EVENTS  //

		protected override void OnStartup(StartupEventArgs e)
		{
			// Without this override, WPF bindings format numbers and dates as en-US instead of in
			// the user's culture.
			FrameworkElement.LanguageProperty.OverrideMetadata(
				typeof (FrameworkElement),
				new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

			base.OnStartup(e);
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			AggregatorProvider.Aggregator.PublishOnCurrentThread(new AppOnActivatedMessage());
		}
	}
}

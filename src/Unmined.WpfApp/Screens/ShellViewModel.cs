/*
 * Acts as the main conductor, titled with the assembly's major, minor and build numbers followed
 * by "dev". On initialization it subscribes to the event aggregator and opens a BrowserViewModel
 * as its active item. Each time the application is activated, it refreshes every folder item in
 * the browser.
 */
using System.ComponentModel.Composition;
using System.Reflection;
using BizKit.Wpf.AppFramework;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.WpfApp.Screens.Browser;
using Unmined.WpfApp.Screens.Browser.BrowserItems;

namespace Unmined.WpfApp.Screens
{
	public sealed class ShellViewModel : Conductor<Screen>.Collection.OneActive, IHandle<App.AppOnActivatedMessage>
	{
		public ShellViewModel()
		{
			DisplayName = string.Format("uNmINeD {0}.{1}.{2}dev",
				Assembly.GetExecutingAssembly().GetName().Version.Major,
				Assembly.GetExecutingAssembly().GetName().Version.Minor,
				Assembly.GetExecutingAssembly().GetName().Version.Build);

			// The shell activates itself here only in design mode.
			if (Execute.InDesignMode)
			{
				((IActivate) this).Activate();
			}
		}

		public BrowserViewModel Browser { get; set; }

		[Import]
		public UnminedInstance UnminedInstance { get; set; }

		public void Handle(App.AppOnActivatedMessage message)
		{
			// Activation can arrive before OnInitialize has created the browser.
			if (Browser == null) return;
			Browser.Items.Apply(item =>
			{
				var regFolder = item as FolderBrowserItem;
				if (regFolder != null) regFolder.RefreshItems();
			});

		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			AggregatorProvider.Aggregator.Subscribe(this);

			var browser = IoC.Get<BrowserViewModel>();
			Browser = browser;
			Items.Add(browser);
			ActivateItem(browser);
		}
	}
}

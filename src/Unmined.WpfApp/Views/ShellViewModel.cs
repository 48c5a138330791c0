/*
 * Main window view model that conducts one active screen at a time; on initialization it resolves
 * the browser screen from the IoC container, adds it and makes it active.
 */
using System.ComponentModel.Composition;
using System.Reflection;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.WpfApp.Views.Browser;

namespace Unmined.WpfApp.Views
{
    public sealed class ShellViewModel : Conductor<Screen>.Collection.OneActive
    {
        public ShellViewModel()
        {
            DisplayName = string.Format("uNmINeD {0}.{1}.{2}dev", Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build);
            if (Execute.InDesignMode)
            {
                ((IActivate) this).Activate();
            }
        }

        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            var browser = IoC.Get<BrowserViewModel>();
            Items.Add(browser);
            ActivateItem(browser);
        }
    }
}

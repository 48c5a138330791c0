/*
 * Starts the WPF application under Caliburn.Micro with a MEF container that holds one model
 * factory and one UnminedInstance built on it, and then shows the shell view model. Compose also
 * points Caliburn's IoC at the container, so lookups made outside the bootstrapper resolve the
 * same way as GetInstance here.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.WpfApp.Screens;

namespace Unmined.WpfApp
{
	public class AppBootstrapper : BootstrapperBase
	{
		private CompositionContainer _container;

		public AppBootstrapper()
		{
			Initialize();
		}

		// A shared part is returned as it is; any other class is created and its imports filled.
		public static CompositionContainer Compose(string dataPath)
		{
			var factory = new ModelFactory();
			var batch = new CompositionBatch();
			batch.AddExportedValue<IFactory>(factory);
			batch.AddExportedValue(new UnminedInstance(factory, dataPath));
			var container = new CompositionContainer();
			container.Compose(batch);

			// Set inside Compose, so any caller of Compose, not only Configure, redirects the
			// global IoC lookups to the container it returns.
			IoC.GetInstance = (service, key) => GetInstance(container, service, key);
			return container;
		}

		protected override void Configure()
		{
			// Data is read from a "Data" folder under the application's base directory.
			_container = Compose(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
		}

		protected override object GetInstance(Type service, string key)
		{
			return GetInstance(_container, service, key);
		}

		protected override void OnStartup(object sender, EventArgs e)
		{
			DisplayRootViewFor<ShellViewModel>();
		}

		private static object GetInstance(CompositionContainer container, Type service, string key)
		{
			// A given key is used as the contract name in place of the type's, and only the first
			// export is taken.
			var exported = container.GetExportedValues<object>(key ?? AttributedModelServices.GetContractName(service)).FirstOrDefault();
			if (exported != null) return exported;
			// Needs a public parameterless constructor and creates a new instance on every call.
			var instance = Activator.CreateInstance(service);
			container.SatisfyImportsOnce(instance);
			return instance;
		}
	}
}

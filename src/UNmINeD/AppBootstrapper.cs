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
    /// <summary>
    /// Starts the program: composes the shared parts and shows the shell.
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        public AppBootstrapper()
        {
            Initialize();
        }

        /// <summary>
        /// Builds the container of the shared parts (the factory, and the instance reading the data folder) and
        /// points IoC at it: a shared part is returned as it is, any other class is created and its imports filled.
        /// </summary>
        public static CompositionContainer Compose(string dataPath)
        {
            var factory = new ModelFactory();
            var batch = new CompositionBatch();
            batch.AddExportedValue<IFactory>(factory);
            batch.AddExportedValue(new UnminedInstance(factory, dataPath));
            var container = new CompositionContainer();
            container.Compose(batch);

            IoC.GetInstance = (service, key) =>
            {
                var exported = container.GetExportedValues<object>(key ?? AttributedModelServices.GetContractName(service)).FirstOrDefault();
                if (exported != null) return exported;
                var instance = Activator.CreateInstance(service);
                container.SatisfyImportsOnce(instance);
                return instance;
            };
            IoC.GetAllInstances = service => container.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
            IoC.BuildUp = container.SatisfyImportsOnce;
            return container;
        }

        protected override void Configure()
        {
            Compose(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
        }

        protected override void OnStartup(object sender, EventArgs e)
        {
            DisplayRootViewFor<ShellViewModel>();
        }
    }
}

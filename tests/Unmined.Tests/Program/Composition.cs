using System;
using System.IO;
using Caliburn.Micro;
using Unmined.WpfApp;

namespace Unmined.Tests.Program
{
    // The program's composition, made once as the start makes it, with the user's folders (XDG_DATA_HOME and
    // XDG_CONFIG_HOME, which Mono follows) in a new temporary folder.
    internal static class Composition
    {
        /// <summary>
        /// This runs once per test process, before the first Get. The variables must be set before
        /// Compose, so that settings read and written at start go to the temporary folder.
        /// </summary>
        static Composition()
        {
            var userFolder = Path.Combine(Path.GetTempPath(), "unmined-user-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(userFolder, "local"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(userFolder, "roaming"));
            // CodeBase is a URI, and LocalPath turns it into a file path. Data is looked for next
            // to the test assembly.
            var binFolder = Path.GetDirectoryName(new Uri(typeof(Composition).Assembly.CodeBase).LocalPath);
            AppBootstrapper.Compose(Path.Combine(binFolder, "Data"));
        }

        public static T Get<T>()
        {
            return IoC.Get<T>();
        }

        public static T Activate<T>(T screen)
        {
            ((IActivate)screen).Activate();
            return screen;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // WaitFor gives up silently after 30 seconds, polling every 20 ms. The assertion after
            // each wait reports the failure.
            var deadline = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < deadline)
                System.Threading.Thread.Sleep(20);
        }
    }
}

// The start: a short WPF host that does the shell's part for the Session Browser module and no more.
// It composes the module with MEF, handing in the stand-ins, shows the view the module returns on
// ActivateModule, closes it on CloseModule, and prints what the module publishes for the shell.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.SessionBrowserModule;
using Microsoft.Practices.Prism.Events;

namespace SessionBrowser.Example
{
    public static class Program
    {
        private const string Usage = "usage: SessionBrowser.Example [--version Standard|DDE|Administration] [--cloud <address>] [--comment-required] (import <file> | cloud)";

        [STAThread]
        public static int Main(string[] args)
        {
            var version = ApplicationVersion.Standard;
            string cloudUrl = "";
            bool commentRequired = false;
            Tuple<SessionBrowserViewType, object> screen = null;
            // Options may come in any order and the last screen word wins. Any unknown argument,
            // or an option whose value is missing (its `when` guard fails), drops to default. That
            // clears screen and stops the loop, so "--cloud" as the final argument prints the
            // usage and returns 2.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--version" when i + 1 < args.Length:
                        // The name match ignores case, so "dde" selects DDE. A name that is not in
                        // the enum makes Enum.Parse throw, and nothing here catches it.
                        version = (ApplicationVersion)Enum.Parse(typeof(ApplicationVersion), args[++i], true);
                        break;
                    case "--cloud" when i + 1 < args.Length:
                        cloudUrl = args[++i];
                        break;
                    case "--comment-required":
                        commentRequired = true;
                        break;
                    case "import" when i + 1 < args.Length:
                        // The import screen carries the file path as its parameter, while the
                        // cloud screen carries null.
                        screen = Tuple.Create(SessionBrowserViewType.ImportData, (object)args[++i]);
                        break;
                    case "cloud":
                        screen = Tuple.Create(SessionBrowserViewType.CloudLibrary, (object)null);
                        break;
                    default:
                        screen = null;
                        i = args.Length;
                        break;
                }
            }
            if (screen == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var events = new EventAggregator();
            var user = new User { Id = Guid.NewGuid(), DomainName = Environment.UserDomainName + "\\" + Environment.UserName };
            var facades = new FacadeFactory(new SessionBrowserFacade(), new SettingsFacade(cloudUrl, commentRequired), new LoginFacade(user));

            // Every value the module imports is composed into the container before
            // GetExportedValue asks for the module, so its imports can be satisfied from them.
            var container = new CompositionContainer(new AssemblyCatalog(typeof(SessionBrowserModule).Assembly));
            container.ComposeExportedValue<IEventAggregator>(events);
            container.ComposeExportedValue<ILog>(new ConsoleLog());
            container.ComposeExportedValue<IFacadeFactory>(facades);
            // The version is exported under the ApplicationVersion type as its contract, since no
            // type argument is given.
            container.ComposeExportedValue(version);
            container.ComposeExportedValue<IAuthorization>(new HostAuthorization());
            var module = container.GetExportedValue<SessionBrowserModule>();
            // Initialize runs before the Application exists, so whatever it sets up is in place
            // before Startup publishes OpenSessionBrowser.
            module.Initialize();

            Window window = null;
            // Each activation builds a new window whose content comes from invoking the module's
            // Action delegate with the event's parameters. Only the latest window is kept in
            // window.
            events.GetEvent<ActivateModule>().Subscribe(p =>
            {
                window = new Window
                {
                    Title = "Session Browser",
                    Width = p.Width,
                    Height = p.Height,
                    Content = module.ModuleInfo.Action.DynamicInvoke(p.Parameters)
                };
                window.Show();
            });
            events.GetEvent<CloseModule>().Subscribe(p =>
            {
                // The check covers a close that arrives before any activation and a window the
                // user has already closed.
                if (window != null && window.IsVisible)
                {
                    window.Close();
                }
            });
            // A download with no DownloadedBy user prints "-" in its place.
            events.GetEvent<DownloadNewSession>().Subscribe(p =>
                Console.WriteLine("DownloadNewSession: " + p.Url + " by " + (p.DownloadedBy == null ? "-" : p.DownloadedBy.DomainName) + ", message: " + p.Msg));
            events.GetEvent<OpenSessionView>().Subscribe(p => Console.WriteLine("OpenSessionView: " + p.Session.Name));
            events.GetEvent<SendMessage>().Subscribe(p => Console.WriteLine("SendMessage (" + p.SendMessageType + "): " + p.Message));

            var app = new Application();
            // The screen chosen on the command line is published only once the WPF application has
            // started.
            app.Startup += (s, e) => events.GetEvent<OpenSessionBrowser>().Publish(screen);
            // Under WPF's default shutdown mode, Run returns after the last window closes, and its
            // result becomes the process exit code.
            return app.Run();
        }

        /// <summary>
        /// Writes the level, message and only the exception's message, and ignores source.
        /// </summary>
        private class ConsoleLog : ILog
        {
            public void Write(LogLevel level, string message, Exception exception, string source = null)
            {
                Console.WriteLine(level + ": " + message + (exception == null ? "" : " (" + exception.Message + ")"));
            }
        }

        private class HostAuthorization : IAuthorization
        {
        }
    }
}

// Stand-in for the shell's module base, its events and their payloads (Brimerel.MIP.UI.App.WpfUI.Common).
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.UI.App.WpfUI.Common
{
    public enum SessionBrowserViewType
    {
        ImportData,
        CloudLibrary
    }

    public class CategoryModel
    {
    }

    /// <summary>Holds the actions a module registers for the shell to run.</summary>
    public class ModuleInfo
    {
        public Delegate Action { get; private set; }

        public Delegate PreLoadAction { get; private set; }

        public Delegate CloseAction { get; private set; }

        public void SetAction(Delegate action)
        {
            Action = action;
        }

        public void SetPreLoadAction(Delegate preLoadAction)
        {
            PreLoadAction = preLoadAction;
        }

        public void SetCloseAction(Delegate closeAction)
        {
            CloseAction = closeAction;
        }
    }

    public abstract class ModuleBase
    {
        protected ModuleBase(string name, string id, IEventAggregator eventAggregator, ILog log, ApplicationVersion applicationVersion, IAuthorization authorization)
        {
            ModuleId = id;
            ModuleInfo = new ModuleInfo();
            EventAggregator = eventAggregator;
            Log = log;
            ApplicationVersion = applicationVersion;
        }

        public string ModuleId { get; private set; }

        public ModuleInfo ModuleInfo { get; private set; }

        public IEventAggregator EventAggregator { get; private set; }

        public ILog Log { get; private set; }

        public ApplicationVersion ApplicationVersion { get; private set; }

        public virtual void Initialize()
        {
        }
    }

    public class ModuleActionParameters
    {
        public string ModuleId { get; set; }

        public string ViewId { get; set; }

        public bool UseStyle { get; set; }

        public object[] Parameters { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }
    }

    public class DownloadNewSessionPayload
    {
        public string Url { get; set; }

        public User DownloadedBy { get; set; }

        public string Msg { get; set; }
    }

    public class OpenSessionViewPayload
    {
        public Session Session { get; set; }
    }

    public class SendMessagePayload
    {
        public enum MessageType
        {
            Warning,
            Success
        }

        public string Message { get; set; }

        public MessageType SendMessageType { get; set; }
    }

    public class OpenSessionBrowser : CompositePresentationEvent<Tuple<SessionBrowserViewType, object>>
    {
    }

    public class ActivateModule : CompositePresentationEvent<ModuleActionParameters>
    {
    }

    public class CloseModule : CompositePresentationEvent<ModuleActionParameters>
    {
    }

    public class SetToRibbon : CompositePresentationEvent<List<CategoryModel>>
    {
    }

    public class DownloadNewSession : CompositePresentationEvent<DownloadNewSessionPayload>
    {
    }

    public class OpenSessionView : CompositePresentationEvent<OpenSessionViewPayload>
    {
    }

    public class SendMessage : CompositePresentationEvent<SendMessagePayload>
    {
    }

    public static class DispatcherHelper
    {
        /// <summary>Runs the action on the application's UI thread.</summary>
        public static void Execute(Action action)
        {
            var dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}

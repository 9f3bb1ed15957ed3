/*
 * Registers the session browser as a MEF-exported Prism module and builds its two views, an
 * import-data wizard and a cloud library, on demand. Initialize subscribes to OpenSessionBrowser,
 * which turns a (view type, payload) pair into an ActivateModule request; ModuleInfo is then
 * handed GetView, DoPreload and CloseView as callbacks. GetView creates a fresh view and view
 * model per call from the injected facade factory. Each view gets a close action that publishes
 * CloseModule for this module. ChildSelector lets a DevExpress tree walk DirectoryData items
 * through their Childs collection.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;
using Brimerel.MIP.UI.SessionBrowserModule.Views;
using Brimerel.MIP.UI.SessionBrowserModule.ViewModels;

namespace Brimerel.MIP.UI.SessionBrowserModule
{
    public class ChildSelector : IChildNodesSelector
    {
        /// <summary>
        /// Only DirectoryData items have children; returning null for any other item, including
        /// null, makes it a leaf.
        /// </summary>
        public System.Collections.IEnumerable SelectChildren(object item)
        {
            if (item is DirectoryData)
                return ((DirectoryData)item).Childs;
            else
                return null;
        }
    }

    [ModuleExport(typeof(SessionBrowserModule))]
    public class SessionBrowserModule : ModuleBase
    {
        /// <summary>
        /// Fixed module identifier passed to the base class; it is also used as both ModuleId and
        /// ViewId in the activation and close requests below.
        /// </summary>
        const string MODULE_ID = "0df77565-8cc7-49c2-a1ed-3cb2de12b20a";

        private readonly IFacadeFactory _facadeFactory;
        private readonly ApplicationVersion _version;


        [ImportingConstructor]
        public SessionBrowserModule(IEventAggregator eventAggregator, ILog log, IFacadeFactory facade, ApplicationVersion applicationVersion, IAuthorization authorization) :
            base("SessionBrowser", MODULE_ID, eventAggregator, log, applicationVersion, authorization)
        {
            _facadeFactory = facade;
            _version = applicationVersion;
        }

        public override void Initialize()
        {
            // The event payload is a tuple: Item1 selects the view type and Item2 is passed on as
            // the view's payload, so both travel in Parameters in that order.
            EventAggregator.GetEvent<OpenSessionBrowser>().Subscribe((e) =>
            {
                var viewType = e.Item1;
                var payload = e.Item2;

                var moduleActionParameters = new ModuleActionParameters()
                {
                    ModuleId = ModuleId,
                    ViewId = ModuleId,
                    UseStyle = true,
                    Parameters = new object[] { viewType, payload },
                };
                // Only the two known view types get a fixed size, 1000 wide by 470 high for the
                // import wizard and by 600 for the cloud library; any other type publishes without
                // a size.
                switch (viewType)
                {
                    case SessionBrowserViewType.ImportData:
                        moduleActionParameters.Height = 470;
                        moduleActionParameters.Width = 1000;
                        break;
                    case SessionBrowserViewType.CloudLibrary:
                        moduleActionParameters.Height = 600;
                        moduleActionParameters.Width = 1000;
                        break;
                }
                EventAggregator.GetEvent<ActivateModule>().Publish(moduleActionParameters);
            });

            // The callbacks are registered before base.Initialize runs.
            Func<SessionBrowserViewType, object, UserControl> getView = GetView;
            ModuleInfo.SetAction(getView);

            Func<IEnumerable<UserControl>> doPreload = DoPreload;
            ModuleInfo.SetPreLoadAction(doPreload);

            Func<Guid, bool> closeView = CloseView;
            ModuleInfo.SetCloseAction(closeView);

            base.Initialize();
        }

        public UserControl GetView(SessionBrowserViewType type, object payload)
        {
            // A new id is made for each view and captured by the close action, so the CloseModule
            // request carries the id of the view that asked to close.
            Guid currentFacadeId = Guid.NewGuid();
            var sessionBrowserFacade = _facadeFactory.GetSessionBrowserFacade() as ISessionBrowserFacade;
            Action close = () =>
            {
                var moduleActionParameters = new ModuleActionParameters()
                {
                    ModuleId = ModuleId,
                    ViewId = ModuleId,
                    Parameters = new object[] { currentFacadeId }
                };
                EventAggregator.GetEvent<CloseModule>().Publish(moduleActionParameters);
            };
            switch (type)
            {
                // The payload is read as an optional starting path; a non-string payload becomes
                // null.
                case SessionBrowserViewType.ImportData:
                    {
                        string desiredInitialPath = payload as string;
                        return new ImportDataWizardView()
                        {
                            DataContext = new ImportDataWizardViewModel(sessionBrowserFacade, _facadeFactory.GetSettingsFacade(""), close, EventAggregator, _facadeFactory.GetLoginFacade(), Log, ApplicationVersion, desiredInitialPath)
                            {
                                IsUserMessageRequired = IsUserMessageRequired()
                            }
                        };
                    }
                case SessionBrowserViewType.CloudLibrary:
                    {
                        return new CloudLibraryView()
                        {
                            DataContext = new CloudLibraryViewModel(sessionBrowserFacade, _facadeFactory.GetSettingsFacade(""), close, EventAggregator, ApplicationVersion, Log, _facadeFactory.GetLoginFacade())
                        };
                    }
                // Unknown view types produce no view.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Nothing is preloaded; an empty list is returned rather than null.
        /// </summary>
        public IEnumerable<UserControl> DoPreload()
        {
            return new List<UserControl>();
        }

        /// <summary>
        /// Close requests are accepted for any id.
        /// </summary>
        private bool CloseView(Guid id)
        {
            return true;
        }

        /// <summary>
        /// Outside the Administration version no user message is required. In Administration the
        /// default is true and is replaced by the CommentRequired setting when the settings task is
        /// available, so a null task leaves it required.
        /// </summary>
        private bool IsUserMessageRequired()
        {
            if (_version != ApplicationVersion.Administration)
            {
                return false;
            }
            bool isRequired = true;
            using (var t = _facadeFactory.GetSettingsFacade("").GetApplicationSettings())
            {
                if (t != null)
                {
                    // Blocks the calling thread until the application settings have been fetched.
                    t.Wait();
                    if (t.IsCompleted)
                    {
                        isRequired = t.Result.CommentRequired;
                    }
                }
            }
            return isRequired;
        }
    }
}

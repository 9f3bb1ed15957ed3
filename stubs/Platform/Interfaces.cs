// Stand-in for the platform's service contracts (Brimerel.MIP.Platform.Domain) that the shell hands to the module.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Common;

namespace Brimerel.MIP.Platform.Domain
{
    public interface ILog
    {
        void Write(LogLevel level, string message, Exception exception, string source = null);
    }

    public interface IAuthorization
    {
    }

    public interface IFacade
    {
        event EventHandler<ExceptionEvent> ExceptionCaught;
    }

    public interface ISessionBrowserFacade : IFacade
    {
        event EventHandler<GenericEvent<IEnumerable<Session>>> XmlImportedEvent;

        event EventHandler<GenericEvent<IEnumerable<ImportItem>>> GetImportItemsEvent;

        void GetImportItems(string path, ImportFileType importFileType);

        Task<IEnumerable<Session>> ImportSessions(User user, string path, IEnumerable<ImportItem> items, ImportFileType importFileType, string message);

        Task<bool> GetIsPredefinedCloudSearchStringsSet();

        void SetIsPredefinedCloudSearchStringsSet(bool isSet);

        Task<IEnumerable<string>> GetCloudSearchStrings();

        void SetCloudSearchStrings(IEnumerable<string> searchStrings);

        Task<IEnumerable<PlateTemplate>> GetPlateTemplates();
    }

    public interface ISettingsFacade
    {
        string GetCloudUrl(bool onlineFolder);

        bool IsCloudSessionsEnabled();

        Task<ApplicationSettings> GetApplicationSettings();
    }

    public interface ILoginFacade
    {
        User CurrentUser { get; }
    }

    public interface IFacadeFactory
    {
        IFacade GetSessionBrowserFacade();

        ISettingsFacade GetSettingsFacade(string name);

        ILoginFacade GetLoginFacade();
    }
}

// Stand-ins for the platform facades the shell hands to the module (Brimerel.MIP.Platform.Domain):
// a session-browser facade kept in memory, settings given at start, the signed-in user, and a factory of the three.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Brimerel.MIP.Platform.Domain
{
    public class SessionBrowserFacade : ISessionBrowserFacade
    {
        private readonly List<Session> _sessions = new List<Session>();
        private readonly List<PlateTemplate> _plateTemplates;
        private List<string> _cloudSearchStrings = new List<string>();
        private bool _isPredefinedCloudSearchStringsSet;

        public SessionBrowserFacade(IEnumerable<PlateTemplate> plateTemplates = null)
        {
            _plateTemplates = plateTemplates == null ? new List<PlateTemplate>() : plateTemplates.ToList();
        }

        public event EventHandler<ExceptionEvent> ExceptionCaught;

        public event EventHandler<GenericEvent<IEnumerable<Session>>> XmlImportedEvent;

        public event EventHandler<GenericEvent<IEnumerable<ImportItem>>> GetImportItemsEvent;

        /// <summary>Reads one session name per non-blank line of the file; raises its event after the caller has gone on, as a read does.</summary>
        public async void GetImportItems(string path, ImportFileType importFileType)
        {
            await Task.Yield();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception e)
            {
                ExceptionCaught?.Invoke(this, new ExceptionEvent { ErrorMessage = e.Message });
                return;
            }

            var items = lines.Where(l => !string.IsNullOrWhiteSpace(l))
                .Select(l => new ImportItem { Name = l.Trim(), FilePath = path, Validated = true, CanImport = true })
                .ToList();
            GetImportItemsEvent?.Invoke(this, new GenericEvent<IEnumerable<ImportItem>> { Success = items.Any(), Result = items.Any() ? items : null });
        }

        public Task<IEnumerable<Session>> ImportSessions(User user, string path, IEnumerable<ImportItem> items, ImportFileType importFileType, string message)
        {
            var imported = items.Select(i => new Session { Id = Guid.NewGuid(), Name = i.Name, User = user, CreationTime = DateTime.Now }).ToList();
            _sessions.AddRange(imported);
            XmlImportedEvent?.Invoke(this, new GenericEvent<IEnumerable<Session>> { Success = true, Result = imported });
            return Task.FromResult<IEnumerable<Session>>(imported);
        }

        public Task<bool> GetIsPredefinedCloudSearchStringsSet()
        {
            return Task.FromResult(_isPredefinedCloudSearchStringsSet);
        }

        public void SetIsPredefinedCloudSearchStringsSet(bool isSet)
        {
            _isPredefinedCloudSearchStringsSet = isSet;
        }

        public Task<IEnumerable<string>> GetCloudSearchStrings()
        {
            return Task.FromResult<IEnumerable<string>>(_cloudSearchStrings.ToList());
        }

        public void SetCloudSearchStrings(IEnumerable<string> searchStrings)
        {
            _cloudSearchStrings = searchStrings.ToList();
        }

        public Task<IEnumerable<PlateTemplate>> GetPlateTemplates()
        {
            return Task.FromResult<IEnumerable<PlateTemplate>>(_plateTemplates.ToList());
        }
    }

    public class SettingsFacade : ISettingsFacade
    {
        private readonly string _cloudUrl;
        private readonly bool _commentRequired;

        /// <param name="cloudUrl">The cloud library's address; its list is served at "index.json" below it. Empty: no cloud sessions.</param>
        public SettingsFacade(string cloudUrl, bool commentRequired)
        {
            _cloudUrl = (cloudUrl ?? string.Empty).TrimEnd('/');
            _commentRequired = commentRequired;
        }

        public string GetCloudUrl(bool onlineFolder)
        {
            return onlineFolder ? _cloudUrl + "/index.json" : _cloudUrl;
        }

        public bool IsCloudSessionsEnabled()
        {
            return _cloudUrl.Length > 0;
        }

        public Task<ApplicationSettings> GetApplicationSettings()
        {
            return Task.FromResult(new ApplicationSettings { CommentRequired = _commentRequired });
        }
    }

    public class LoginFacade : ILoginFacade
    {
        /// <param name="currentUser">The signed-in user; null when no one is signed in.</param>
        public LoginFacade(User currentUser)
        {
            CurrentUser = currentUser;
        }

        public User CurrentUser { get; private set; }
    }

    public class FacadeFactory : IFacadeFactory
    {
        private readonly ISessionBrowserFacade _sessionBrowserFacade;
        private readonly ISettingsFacade _settingsFacade;
        private readonly ILoginFacade _loginFacade;

        public FacadeFactory(ISessionBrowserFacade sessionBrowserFacade, ISettingsFacade settingsFacade, ILoginFacade loginFacade)
        {
            _sessionBrowserFacade = sessionBrowserFacade;
            _settingsFacade = settingsFacade;
            _loginFacade = loginFacade;
        }

        public IFacade GetSessionBrowserFacade()
        {
            return _sessionBrowserFacade;
        }

        public ISettingsFacade GetSettingsFacade(string name)
        {
            return _settingsFacade;
        }

        public ILoginFacade GetLoginFacade()
        {
            return _loginFacade;
        }
    }
}

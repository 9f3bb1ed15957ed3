// Stand-in for the shell's sign-in (Brimerel.MIP.UI.App.WpfUI.Common.Login): no sign-in dialog or
// directory service; it signs in the login facade's current user, and refuses when no one is signed in.
using System;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.UI.App.WpfUI.Common.Login
{
    public class WindowsLogin
    {
        private readonly ILog _log;
        private readonly ILoginFacade _loginFacade;

        public WindowsLogin(ILog log, ILoginFacade loginFacade)
        {
            _log = log;
            _loginFacade = loginFacade;
        }

        /// <summary>Runs the action for the signed-in user; false when the sign-in is refused.</summary>
        public Task<bool> AuthenticateForAction<T>(Action<User, T> action, T parameter, Activity activity)
        {
            User user = _loginFacade == null ? null : _loginFacade.CurrentUser;
            if (user == null)
            {
                if (_log != null)
                {
                    _log.Write(LogLevel.Error, "Sign-in refused for " + activity, null);
                }
                return Task.FromResult(false);
            }
            action(user, parameter);
            return Task.FromResult(true);
        }
    }
}

/*
 * Decides how a user's credentials reach the player. A plain login is handed straight to the
 * player. The special Windows user name, or an account of the form account@domain, is first
 * checked through LoginForm.AuthenticateAsync. Only a successful result that arrives within five
 * seconds passes authentication data instead of the raw pair. Every other path falls back to the
 * plain user name and password.
 */
using System;
using qualelia.CaptureCAM;
using System.Threading.Tasks;

internal class CLoginHelper
{
    CCPlayer m_player;

    internal CLoginHelper(CCPlayer player)
    {
        m_player = player;
    }

    internal void SetLogin(string usr, string pwd)
    {
        int i;

        Task<LoginForm.AuthenticationResponseData> t = null;
        LoginForm.AuthenticationResponseData result;
        bool bRes;
        LoginData loginMgr = new LoginData(usr, pwd);
        // The marker name is matched without regard to case.
        bool windowsLogin = String.Equals(usr, "*WINDOWSCCAUTH*", StringComparison.OrdinalIgnoreCase);
        if (!windowsLogin && !loginMgr.IsDomainAccount)
        {
            m_player.SetLogin(usr, pwd);
            return;
        }

        t = null;
        if (windowsLogin)
        {
            bRes = LoginForm.AuthenticateAsync(String.Empty, String.Empty, true, false, pwd, out t);
        }
        else
        {
            // split domain from account -> assumption last '@' is delimiter between account and domain
            i = usr.LastIndexOf('@');
            if (i <= -1)
            {
                m_player.SetLogin(usr, pwd);
                return;
            }

            string acc = usr.Substring(0, i);
            i = i + 1;
            // "bob@" has its '@' at index 3, so i becomes 4, which equals the length. There is no
            // domain, so the raw pair is used.
            if (i >= usr.Length)
            {
                m_player.SetLogin(usr, pwd);
                return;
            }

            string domain = usr.Substring(i);

            bRes = LoginForm.AuthenticateAsync(acc, pwd, false, false, domain, out t);
        }
        if (!bRes)
        {
            m_player.SetLogin(usr, pwd);
        }
        else
        {
            // Blocks the caller for up to 5000 ms; a timeout counts as a failed check.
            if (!t.Wait(5000))
            {
                m_player.SetLogin(usr, pwd);
                return;
            }
            result = t.Result;
            if (!result.Result.Successful)
            {
                m_player.SetLogin(usr, pwd);
                return;
            }
            m_player.SetLogin(result.AuthenticationData);
        }
    }
}

/*
 * Runs one GetCjForIxp call as a self-contained session. It initializes this user process as a
 * Win32 application from the login arguments and passes the ixp and log path to a GWsRssClient
 * bound to itself. The G-typed results are converted into plain Int32 and String out values. The
 * process is released in a finally block whether the call succeeded or not, and exceptions that
 * are not already GException are wrapped before being rethrown.
 */
using System;
using System.Reflection;
using Telvovio.General;
using Telvovio.General.WinApplication;

namespace Telvovio.Int.Client
{
    /// <summary>
    /// Klientský uživatelský proces pro komponentu GWsRssClient
    /// </summary>
    public class GWsRssClientUserProcess : GGenericUserProcess
    {
        #region Private propeties

		/// <summary>
		/// Assembly komponenty
		/// </summary>
		private static Assembly ThisAssembly
		{
			get
			{
				return typeof(GWsRssClientUserProcess).Assembly;
			}
		}

		private GWsRssClient m_coClientLogic = null;
		private GWsRssClient ClientLogic
		{
			get
			{
				if (m_coClientLogic == null)
				{
					// Built lazily, so the client is only created once GetCjForIxp has initialized
					// the process it is bound to.
					m_coClientLogic = new GWsRssClient(this);
				}
				return m_coClientLogic;
			}
		}

        #endregion

        /// <summary>
        /// Získá číslo jednací pro zadaný externí systém.
        /// </summary>
        public void GetCjForIxp(
            string faze,
            string user,
            string licence,
            int logPorCislo,
            string datumPrihlaseni,
            string profile,
            string loginDb,
            string passwordDb,
            String a_ixp, String a_log_path,
            out Int32 a_rssNumber,
            out Int32 a_cj_por_cislo,
            out Int32 a_cj_rok,
            out String a_cj_den)
        {
            try
            {
                // The login arguments are not checked for blank values here; datumPrihlaseni goes
                // through GDateTime.Parse and its Value is passed on.
                base.InitializeAsWin32Application(
                    faze,
                    user,
                    licence,
                    logPorCislo,
                    GDateTime.Parse(datumPrihlaseni).Value,
                    profile,
                    loginDb,
                    passwordDb);

                GInt32 a_rssNumberObject;
                GInt32 a_cj_por_cisloObject;
                GInt32 a_cj_rokObject;
                GString a_cj_denObject;

                this.ClientLogic.GetCjForIxp(
                    a_ixp,
                    a_log_path,
                    out a_rssNumberObject, out a_cj_por_cisloObject, out a_cj_rokObject, out a_cj_denObject
                    );
                a_rssNumber = a_rssNumberObject.BaseValue;
                a_cj_por_cislo = a_cj_por_cisloObject.BaseValue;
                a_cj_rok = a_cj_rokObject.BaseValue;
                // A null day becomes an empty string and other values are trimmed; the three
                // numeric results above are read through BaseValue without such a null check.
                a_cj_den = a_cj_denObject == null ? String.Empty : a_cj_denObject.BaseValueTrimmed;
            }
            catch (Exception exc)
            {
                if (!(exc is GException))
                    exc = new GException(24500002, ThisAssembly, exc);
                throw exc;
            }
            finally
            {
                // Release runs only when IsInitialized is true, and it also runs after an
                // exception, so nothing is released if initialization did not complete.
                if (this.IsInitialized)
                    this.Release();
            }
        }
    }
}

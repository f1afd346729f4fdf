/*
 * Runs each databanking operation as a self-contained session: it initializes this process as a
 * Win32 application from the login arguments, calls the matching GDatabanking method and releases
 * the process afterwards. All five methods share this pattern and differ only in the forwarded
 * arguments and the GException code used for wrapping. Failures of any kind, including parsing the
 * login date, surface as a GException, with other exceptions kept as the inner exception. The
 * GDatabanking instance is created once and reused across calls, while initialization and release
 * happen on every call.
 */
using System;
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.General.ApplicationClient;


namespace Telvovio.Int.Client
{
    #region GDatabankingUserProcess

    /// <summary>
    /// Represents user process manager for the Databanking Library
    /// </summary>
    public class GDatabankingUserProcess : GGenericUserProcess
    {
        #region Private properties

        private static System.Reflection.Assembly ThisAssembly { get { return System.Reflection.Assembly.GetExecutingAssembly(); } }

        /// <summary>
        /// Created on first use of ClientLogic and never reset by these methods, so it outlives
        /// each Release and serves the next session as well.
        /// </summary>
        private GDatabanking m_coClientLogic;

        private GDatabanking ClientLogic
        {
            get
            {
                if (m_coClientLogic == null)
                {
                    m_coClientLogic = new GDatabanking(this);
                }
                return m_coClientLogic;
            }
        }

        #endregion
        #region Methods

        public void GetAccountStatements(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile, string loginDb, string passwordDb, Int32 rok, String ico, String ucs, String uus, String buVl, String skVl, String datOd, String datDo, Boolean onlyNew, String url, String debugDir)
        {
            try
            {
                // Initialization must come before ClientLogic is used, because its lazily created
                // inner object is obtained through this process. datumPrihlaseni is parsed inside
                // the try, so a malformed date is caught and wrapped like any other failure.
                this.InitializeAsWin32Application(faze, user, licence, logPorCislo, GDateTime.Parse(datumPrihlaseni).Value, profile, loginDb, passwordDb);

                ClientLogic.GetAccountStatements(rok, ico, ucs, uus, buVl, skVl, datOd, datDo, onlyNew, url, debugDir);
            }
            catch (Exception exc)
            {
                // GException instances are rethrown as they are; any other exception is wrapped
                // with this method's code and kept as the inner exception. Because throw exc is
                // used rather than a bare throw, the rethrown exception's stack trace restarts
                // here.
                if (exc is GException == false)
                    exc = new GException(23200002, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                // Release runs after both success and failure, but only when IsInitialized reports
                // true, so an initialization that did not complete is not released.
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        public void GetAccountBalances(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile, string loginDb, string passwordDb, String rc, String ico, String url, String debugDir)
        {
            try
            {
                this.InitializeAsWin32Application(faze, user, licence, logPorCislo, GDateTime.Parse(datumPrihlaseni).Value, profile, loginDb, passwordDb);

                ClientLogic.GetAccountBalances(rc, ico, url, debugDir);
            }
            catch (Exception exc)
            {
                // Same wrapping rule as GetAccountStatements, using this method's own code so
                // callers can tell which operation failed.
                if (exc is GException == false)
                    exc = new GException(23200005, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        public void CreateDomesticPaymentOrders(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile, string loginDb, string passwordDb, Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir)
        {
            try
            {
                this.InitializeAsWin32Application(faze, user, licence, logPorCislo, GDateTime.Parse(datumPrihlaseni).Value, profile, loginDb, passwordDb);

                ClientLogic.CreateDomesticPaymentOrders(rok, ico, ucs, uus, skVl, maxOrders, url, debugDir);
            }
            catch (Exception exc)
            {
                // Same wrapping rule as the other methods, with the code specific to domestic
                // payment orders.
                if (exc is GException == false)
                    exc = new GException(23200003, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        public void CreateCleanPaymentOrders(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile, string loginDb, string passwordDb, Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir)
        {
            try
            {
                this.InitializeAsWin32Application(faze, user, licence, logPorCislo, GDateTime.Parse(datumPrihlaseni).Value, profile, loginDb, passwordDb);

                ClientLogic.CreateCleanPaymentOrders(rok, ico, ucs, uus, skVl, maxOrders, url, debugDir);
            }
            catch (Exception exc)
            {
                // Same wrapping rule as the other methods, with the code specific to clean payment
                // orders.
                if (exc is GException == false)
                    exc = new GException(23200004, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        public void GetRequestStatus(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile, string loginDb, string passwordDb,  Int32 requestId, String rc, String ico, String url, String debugDir, out String timestamp, out String status, out Int32 errorCode, out String errorMsg)
        {
            try
            {
                this.InitializeAsWin32Application(faze, user, licence, logPorCislo, GDateTime.Parse(datumPrihlaseni).Value, profile, loginDb, passwordDb);

                // The out values are assigned only by this inner call; when an exception occurs
                // the method throws instead of returning them.
                ClientLogic.GetRequestStatus(requestId, rc, ico, url, debugDir, out timestamp, out status, out errorCode, out errorMsg);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(23200006, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                // Release again depends on IsInitialized, so this runs whether the status query
                // succeeded or failed.
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        #endregion
    }

    #endregion

}

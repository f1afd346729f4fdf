/*
 * Exposes three ABOK operations (GetProtokol, GetVypis and LoadDavka) in two forms, and both hand
 * the work to a GAbok client logic object that is created lazily. The instance methods initialize
 * the process as an unauthorized Win32 application. The static "2" variants instead validate a
 * full set of login arguments, create a fresh process and initialize it with the supplied user,
 * licence, profile and database login. Every entry point parses the date string into a DateTime
 * before delegating and wraps any failure that is not a GException in a GException with an
 * operation-specific code. In finally, each one releases the process whenever it reports itself
 * initialized.
 */
using System;
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.General.ApplicationClient;

namespace Telvovio.Int.Client
{
    #region GAbokUserProcess

    /// <summary>
    /// Represents user process manager for the ABOK Library
    /// </summary>
    public class GAbokUserProcess : GGenericUserProcess
    {
        #region Private properties

        /// <summary>
        /// Evaluated on every access and passed to each GException created in this class.
        /// </summary>
        private static System.Reflection.Assembly ThisAssembly { get { return System.Reflection.Assembly.GetExecutingAssembly(); } }

        /// <summary>
        /// Backing field for ClientLogic; it stays null until first use and is then reused for the
        /// lifetime of this process object.
        /// </summary>
        private GAbok m_coClientLogic;

        /// <summary>
        /// Creates the GAbok on first access, passing this process to its constructor; later
        /// accesses return the same instance.
        /// </summary>
        private GAbok ClientLogic
        {
            get
            {
                if (m_coClientLogic == null)
                {
                    m_coClientLogic = new GAbok(this);
                }
                return m_coClientLogic;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Runs protocol retrieval on this instance in three steps: initialize, delegate to GAbok
        /// with the parsed date, then return the batch state and error count. The out values are
        /// assigned only if the delegated call completes; on failure the method throws instead.
        /// </summary>
        public void GetProtokol(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, String datum, int cislo, String txtPath, String csvPath, out String stavDavky, out int pocetChyb)
        {
            try
            {
                // Must come before the ClientLogic call. Release in finally runs only if the
                // process reports itself initialized, and this holds even when a later step fails.
                this.InitializeAsUnauthorizedWin32Application();

                // The date string goes through GDateTime.Parse and a cast to DateTime; if either
                // fails, the exception is wrapped by the catch below.
                this.ClientLogic.GetProtokol(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, (DateTime)GDateTime.Parse(datum), cislo, txtPath, csvPath, out stavDavky, out pocetChyb);
            }
            catch (Exception exc)
            {
                // A GException passes through unchanged; any other exception is wrapped with code
                // 23200031 and kept as the inner exception.
                if (exc is GException == false)
                    exc = new GException(23200031, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                // Runs on both success and failure, so every call that got the process initialized
                // also releases it.
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        /// <summary>
        /// Same flow as GetProtokol, for statement retrieval; rezim, vypisPath and znackaPath reach
        /// GAbok unchanged, and nothing is returned.
        /// </summary>
        public void GetVypis(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, String datum, String rezim, String vypisPath, String znackaPath)
        {
            try
            {
                this.InitializeAsUnauthorizedWin32Application();

                this.ClientLogic.GetVypis(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, (DateTime)GDateTime.Parse(datum), rezim, vypisPath, znackaPath);
            }
            catch (Exception exc)
            {
                // Code 23200032 differs from the codes of the other two operations, which keeps
                // the failing operation distinguishable.
                if (exc is GException == false)
                    exc = new GException(23200032, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (this.IsInitialized == true)
                    this.Release();
            }
        }

        /// <summary>
        /// Same flow, for uploading a batch file together with two signature file paths; the
        /// outcome text from GAbok comes back in result.
        /// </summary>
        public void LoadDavka(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, String datum, int cislo, String davkaPath, String podpis1Path, String podpis2Path, out String result)
        {
            try
            {
                this.InitializeAsUnauthorizedWin32Application();

                this.ClientLogic.LoadDavka(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, (DateTime)GDateTime.Parse(datum), cislo, davkaPath, podpis1Path, podpis2Path, out result);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(23200033, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (this.IsInitialized == true)
                    this.Release();
            }
        }        

        #endregion

        #region Other properties and methods

        /// <summary>
        /// Static counterpart of GetProtokol for callers that supply a full login. Initialize
        /// validates the login arguments and returns a ready process, which is used for one call
        /// and then released. A wrapped failure carries two codes, and the second one equals the
        /// code used by the instance GetProtokol.
        /// </summary>
        public static void GetProtokol2(
            string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
            string loginDb, string passwordDb, String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, String datum, int cislo, String txtPath, String csvPath, out String stavDavky, out int pocetChyb)
        {
            // Stays null until Initialize returns, so if validation or initialization throws,
            // finally finds null and calls no Release.
            GAbokUserProcess coProcess = null;
            try
            {
                coProcess = GAbokUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.GetProtokol(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, (DateTime)GDateTime.Parse(datum), cislo, txtPath, csvPath, out stavDavky, out pocetChyb);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(23200041, 23200031, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// Static counterpart of GetVypis, with the same sequence: initialize, delegate, wrap,
        /// release.
        /// </summary>
        public static void GetVypis2(
            string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile, string loginDb, string passwordDb, 
            String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, String datum, String rezim, String vypisPath, String znackaPath)
        {
            GAbokUserProcess coProcess = null;
            try
            {
                coProcess = GAbokUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.GetVypis(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, (DateTime)GDateTime.Parse(datum), rezim, vypisPath, znackaPath);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(23200042, 23200032, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// Static counterpart of LoadDavka; result is assigned only if GAbok.LoadDavka completes.
        /// </summary>
        public static void LoadDavka2(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
            string loginDb, string passwordDb, String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, String datum, int cislo, String davkaPath, String podpis1Path, String podpis2Path, out String result)
        {
            GAbokUserProcess coProcess = null;
            try
            {
                coProcess = GAbokUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.LoadDavka(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, (DateTime)GDateTime.Parse(datum), cislo, davkaPath, podpis1Path, podpis2Path, out result);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(23200043, 23200033, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// Checks the login arguments in a fixed order and throws GArgumentException naming the
        /// first parameter that fails. String arguments are trimmed in place, so the trimmed values
        /// are what reach InitializeAsWin32Application. logPorCislo is passed through without any
        /// check.
        /// </summary>
        private static GAbokUserProcess Initialize(
            string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
            string loginDb, string passwordDb)
        {
            // Null, empty and whitespace-only values all fail; for example "  " trims to an empty
            // string and is rejected.
            if (faze == null || (faze = faze.Trim()) == String.Empty)
                throw new GArgumentException(23200034, "faze");

            if (user == null || (user = user.Trim()) == String.Empty)
                throw new GArgumentException(23200035, "user");

            if (licence == null || (licence = licence.Trim()) == String.Empty)
                throw new GArgumentException(23200036, "licence");

            // The date is not trimmed. It is rejected when null, or when GCommon.Parse yields
            // DateTime.MinValue, the fallback passed in, so a string that parses to that minimum
            // also counts as invalid.
            if (datumPrihlaseni == null || GCommon.Parse(datumPrihlaseni, DateTime.MinValue) == DateTime.MinValue)
                throw new GArgumentException(23200037, "datumPrihlaseni");

            if (profile == null || (profile = profile.Trim()) == String.Empty)
                throw new GArgumentException(23200038, "profile");

            if (loginDb == null || (loginDb = loginDb.Trim()) == String.Empty)
                throw new GArgumentException(23200039, "loginDb");

            if (passwordDb == null || (passwordDb = passwordDb.Trim()) == String.Empty)
                throw new GArgumentException(23200040, "passwordDb");


            GAbokUserProcess coProcess = new GAbokUserProcess();
            // The date is parsed a second time here, by DateTime.Parse with its own rules rather
            // than GCommon.Parse.
            coProcess.InitializeAsWin32Application(faze, user, licence, logPorCislo, DateTime.Parse(datumPrihlaseni), profile, loginDb, passwordDb);

            return coProcess;
        }
        #endregion
    }

    #endregion

}

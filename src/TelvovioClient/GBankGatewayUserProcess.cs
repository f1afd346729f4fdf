/*
 * Exposes six bank gateway operations (GetAccountStatements, GetAccountBalance, CreatePayBatch,
 * AuthorizePayBatch, StatusPayBatch and PayCapabilities) as static entry points. Each one
 * validates the login arguments, creates and initializes a process, delegates to a GBankGateway
 * created lazily, and releases the process in finally. The ixsOap value and the input, debug and
 * output paths are forwarded to the client logic. Initialize also replaces the IOAuthUserAgent
 * registration in GComponentCatalog with OAuthWinClientUserAgent before any delegation.
 * CreatePayBatch additionally writes an external API problem to a JSON file, and AuthorizePayBatch
 * opens a browser to complete authorization.
 */
using System;
using System.IO;
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;
using Telvovio.Support.Auth;
using Newtonsoft.Json;

namespace Telvovio.Int.Client
{
    #region GBankGatewayUserProcess

    /// <summary>
    /// Represents user process manager for the BankGateway Library
    /// </summary>
    public class GBankGatewayUserProcess : GGenericUserProcess
    {
        #region Private properties

        /// <summary>
        /// Evaluated on every access and passed to each GException created in this class.
        /// </summary>
        private static System.Reflection.Assembly ThisAssembly { get { return System.Reflection.Assembly.GetExecutingAssembly(); } }

        /// <summary>
        /// Backing field for ClientLogic; it stays null until first use.
        /// </summary>
        private GBankGateway m_coClientLogic;

        /// <summary>
        /// Creates the GBankGateway on first access with this process as its constructor argument;
        /// later accesses reuse it.
        /// </summary>
        private GBankGateway ClientLogic
        {
            get
            {
                if (m_coClientLogic == null)
                {
                    m_coClientLogic = new GBankGateway(this);
                }
                return m_coClientLogic;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// This method launches the getting Account Statements process
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        public static void GetAccountStatements(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb, String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            // Stays null until Initialize returns, so a validation failure leaves nothing for
            // finally to release.
            GBankGatewayUserProcess coProcess = null;
            try
            {
                coProcess = GBankGatewayUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.GetAccountStatements(ixsOap, inputPath, debugDir, outputPath);
            }
            catch (Exception exc)
            {
                // Non-GException failures get the code pair 21000001, 21000001; StatusPayBatch
                // reuses the same second code.
                if (exc is GException == false)
                    exc = new GException(21000001, 21000001, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// This method launches the getting Account Balance process
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        public static void GetAccountBalance(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb, String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            GBankGatewayUserProcess coProcess = null;
            try
            {
                coProcess = GBankGatewayUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.GetAccountBalance(ixsOap, inputPath, debugDir, outputPath);
            }
            catch (Exception exc)
            {
                // Wrapped failures use the code pair 21000010, 21000003.
                if (exc is GException == false)
                    exc = new GException(21000010, 21000003, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// This method launches the creating PayBatch process
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        public static void CreatePayBatch(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb, String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            GBankGatewayUserProcess coProcess = null;
            try
            {
                coProcess = GBankGatewayUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.CreatePayBatch(ixsOap, inputPath, debugDir, outputPath);
            }
            catch(GExternalApiException externalApiExc)
            {
                // Runs only for an external API failure with a debug directory set. The
                // exception's Problem is serialized as JSON to problem.json in that directory,
                // replacing any existing file; with no directory set, nothing is written.
                if(String.IsNullOrEmpty(debugDir) == false)
                {
                    // If creating or writing the file throws, that exception leaves this catch in
                    // place of the API exception, and the later catch clauses do not wrap it.
                    using (StreamWriter problemFile = File.CreateText(Path.Combine(debugDir, "problem.json")))
                    {
                        JsonSerializer jsonSerializer = JsonSerializer.CreateDefault();
                        jsonSerializer.Serialize(problemFile, externalApiExc.Problem);
                        problemFile.Flush();
                    }
                }

                // A bare throw rethrows the external API exception with its original stack trace.
                throw;
            }
            catch (GException)
            {
                // Any other GException propagates unchanged; only the last clause wraps, using
                // codes 21000011 and 21000004.
                throw;
            }
            catch (Exception exc)
            {
                throw new GException(21000011, 21000004, ThisAssembly, exc);
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// This method launches the authorizing of PayBatch process         
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        public static void AuthorizePayBatch(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb, String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            // Authorization needs a user step in a browser. GBankGateway receives the redirect URL
            // from the application profile and returns a browser URL, the browser is opened at it,
            // and CallPaymentAuthorization then runs. The order is fixed because browserUrl exists
            // only after the client logic call.
            GBankGatewayUserProcess coProcess = null;
            try
            {
                coProcess = GBankGatewayUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                // Created from ixsOap before the client logic call, because its Profile supplies
                // the redirect URL passed there.
                CSASBankAuthorizationWinApplication coCsasApp = new CSASBankAuthorizationWinApplication(ixsOap);

                string browserUrl;
                // new Uri throws on a null or malformed URL, both here and for browserUrl on the
                // next line; either way, the catch wraps the failure with codes 21000012 and
                // 21000005.
                coProcess.ClientLogic.AuthorizePayBatch(ixsOap, inputPath, debugDir, outputPath, new Uri(coCsasApp.Profile.RedirectUrl), out browserUrl);

                coCsasApp.UserAgent.StartBrowser(new Uri(browserUrl));
                coCsasApp.CallPaymentAuthorization();
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(21000012, 21000005, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// This method launches the status PayBatch process
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        public static void StatusPayBatch(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb, String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            // Same initialize, delegate, wrap and release sequence as GetAccountStatements, with
            // its own first code.
            GBankGatewayUserProcess coProcess = null;
            try
            {
                coProcess = GBankGatewayUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.StatusPayBatch(ixsOap, inputPath, debugDir, outputPath);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(21000013, 21000001, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// This method launches the capabilities of PayBatch process
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        public static void PayCapabilities(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb, String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            // Same sequence again; wrapped failures use the code pair 21000014, 21000006.
            GBankGatewayUserProcess coProcess = null;
            try
            {
                coProcess = GBankGatewayUserProcess.Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

                coProcess.ClientLogic.PayCapabilities(ixsOap, inputPath, debugDir, outputPath);
            }
            catch (Exception exc)
            {
                if (exc is GException == false)
                    exc = new GException(21000014, 21000006, ThisAssembly, exc);

                throw exc;
            }
            finally
            {
                if (coProcess != null && coProcess.IsInitialized == true)
                    coProcess.Release();
            }
        }

        /// <summary>
        /// Validates the arguments and initializes the user process
        /// </summary>
        /// <param name="faze">Active phase</param>
        /// <param name="licence">License</param>            
        private static GBankGatewayUserProcess Initialize(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
                                        string loginDb, string passwordDb)
        {
            // Validates in a fixed order with codes 21000003 to 21000009, one for each argument;
            // null, empty and whitespace-only values fail, and the trimmed strings are the ones
            // used below.
            if (faze == null || (faze = faze.Trim()) == String.Empty)
                throw new GArgumentException(21000003, "faze");

            if (user == null || (user = user.Trim()) == String.Empty)
                throw new GArgumentException(21000004, "user");

            if (licence == null || (licence = licence.Trim()) == String.Empty)
                throw new GArgumentException(21000005, "licence");

            // Rejected when null or when GCommon.Parse returns the DateTime.MinValue fallback; the
            // untrimmed string is parsed again later by DateTime.Parse.
            if (datumPrihlaseni == null || GCommon.Parse(datumPrihlaseni, DateTime.MinValue) == DateTime.MinValue)
                throw new GArgumentException(21000006, "datumPrihlaseni");

            if (profile == null || (profile = profile.Trim()) == String.Empty)
                throw new GArgumentException(21000007, "profile");

            if (loginDb == null || (loginDb = loginDb.Trim()) == String.Empty)
                throw new GArgumentException(21000008, "loginDb");

            if (passwordDb == null || (passwordDb = passwordDb.Trim()) == String.Empty)
                throw new GArgumentException(21000009, "passwordDb");

            GBankGatewayUserProcess coProcess = new GBankGatewayUserProcess();
            coProcess.InitializeAsWin32Application(faze, user, licence, logPorCislo, DateTime.Parse(datumPrihlaseni), profile, loginDb, passwordDb);

            // A static registration in GComponentCatalog that happens only after
            // InitializeAsWin32Application succeeds; if that call throws, the registration is not
            // replaced.
            GComponentCatalog.ReplaceRegistration<IOAuthUserAgent>(new OAuthWinClientUserAgent());

            return coProcess;
        }

        #endregion        
    }

    #endregion

}

/*
 * Exposes IGBankGateway by delegating each of its six statement and payment-batch operations to an
 * inner IGBankGateway obtained from the user process. The inner object is created lazily by the
 * BankGateway property and kept for the lifetime of this wrapper, so every method after the first
 * reuses it. Arguments, including the callback URI and the browserUrl out value of
 * AuthorizePayBatch, pass through unchanged.
 */
using System;
using System.Reflection;
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;
using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
    #region GBankGateway

    public class GBankGateway : GAppLogicClient, IGBankGateway
    {
        #region Private properties

        /// <summary>
        /// Null until BankGateway is first read; a failed creation leaves it null, so the next
        /// access tries again.
        /// </summary>
        private IGBankGateway m_oBankGateway;

        private static Assembly ThisAssembly { get { return Assembly.GetExecutingAssembly(); } }

        private IGBankGateway BankGateway
        {
            get
            {
                if (m_oBankGateway == null)
                {
                    // A null result or an object not implementing IGBankGateway both end as null
                    // after the as cast and raise the GException below.
                    m_oBankGateway = this.UserProcess.CreateObject(typeof(IGBankGateway)) as IGBankGateway;
                    if (m_oBankGateway == null)
                        throw new GException(21000002, 21000002, ThisAssembly);
                }

                return m_oBankGateway;
            }
        }

        #endregion

        #region Lifecycle

        public GBankGateway(GUserProcess userProcess) : base(userProcess)
        {
        }

        #endregion

        #region IGBankGateway Members

        public void GetAccountStatements(String ixsOap, String inputPath, String debugDir, String outputPath)        
        {
            this.BankGateway.GetAccountStatements(ixsOap, inputPath, debugDir, outputPath);        
        }

        public void GetAccountBalance(String ixsOap, String inputPath, String debugDir, String outputPath)
        {
            this.BankGateway.GetAccountBalance(ixsOap, inputPath, debugDir, outputPath);
        }

        public void CreatePayBatch(String ixsOap, String inputPath, String debugDir, string outputPath)
        {
            this.BankGateway.CreatePayBatch(ixsOap, inputPath, debugDir, outputPath);
        }

        public void AuthorizePayBatch(String ixsOap, String inputPath, String debugDir, string outputPath, Uri callbackUri, out string browserUrl)
        {
            // browserUrl comes only from the inner call; callbackUri is not checked here.
            this.BankGateway.AuthorizePayBatch(ixsOap, inputPath, debugDir, outputPath, callbackUri, out browserUrl);
        }

        public void StatusPayBatch(String ixsOap, String inputPath, String debugDir, string outputPath)
        {
            this.BankGateway.StatusPayBatch(ixsOap, inputPath, debugDir, outputPath);
        }

        public void PayCapabilities(String ixsOap, String inputPath, String debugDir, string outputPath)
        {
            this.BankGateway.PayCapabilities(ixsOap, inputPath, debugDir, outputPath);
        }

        #endregion
    }

    #endregion

}

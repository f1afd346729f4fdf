/*
 * Forwards five databanking operations to an IGDatabanking object created through the user process
 * on first use and cached for later calls. The class is not itself declared as IGDatabanking, so
 * callers reach these methods through the concrete type, as GDatabankingUserProcess does.
 * Exceptions from the inner object propagate unchanged; only a failed creation raises a GException
 * here.
 */
using System;
using System.Reflection;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;
using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
    #region GDatabanking

    public class GDatabanking : GAppLogicClient
    {
        #region Private properties

        /// <summary>
        /// Holds the inner object once created; reading Databanking while it is null triggers
        /// creation.
        /// </summary>
        private IGDatabanking m_oDatabanking;

        private static Assembly ThisAssembly { get { return Assembly.GetExecutingAssembly(); } }

        private IGDatabanking Databanking
        {
            get
            {
                if (m_oDatabanking == null)
                {
                    // The as cast turns a null or wrongly typed result into null, which the check
                    // below turns into a GException.
                    m_oDatabanking = UserProcess.CreateObject(typeof(IGDatabanking)) as IGDatabanking;
                    if (m_oDatabanking == null)
                        throw new GException(23200001, ThisAssembly);
                }

                return m_oDatabanking;
            }
        }

        #endregion

        #region Lifecycle

        public GDatabanking(GUserProcess userProcess) : base(userProcess)
        {
        }

        #endregion

        #region Methods

        public void GetAccountStatements(Int32 rok, String ico, String ucs, String uus, String buVl, String skVl, String datOd, String datDo, Boolean onlyNew, String url, String debugDir)
        {
            Databanking.GetAccountStatements(rok, ico, ucs, uus, buVl, skVl, datOd, datDo, onlyNew, url, debugDir);
        }

        public void GetAccountBalances(String rc, String ico, String url, String debugDir)
        {
            Databanking.GetAccountBalances(rc, ico, url, debugDir);
        }

        public void CreateDomesticPaymentOrders(Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir)
        {
            Databanking.CreateDomesticPaymentOrders(rok, ico, ucs, uus, skVl, maxOrders, url, debugDir);
        }

        public void CreateCleanPaymentOrders(Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir)
        {
            Databanking.CreateCleanPaymentOrders(rok, ico, ucs, uus, skVl, maxOrders, url, debugDir);
        }

        public void GetRequestStatus(Int32 requestId, String rc, String ico, String url, String debugDir, out String timestamp, out String status, out Int32 errorCode, out String errorMsg)
        {
            // The four out values are assigned only by the inner call and returned to the caller
            // as they are.
            Databanking.GetRequestStatus(requestId, rc, ico, url, debugDir, out timestamp, out status, out errorCode, out errorMsg);
        }

        #endregion

    }

    #endregion

}

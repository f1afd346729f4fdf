/*
 * Wraps an IGAbok implementation obtained from the user process and exposes the same four
 * operations, each forwarding its arguments and out values unchanged. The inner object is created
 * on first use by the Abok property and cached in a field, so later calls on this instance share
 * it. If creation does not yield an IGAbok, a GException is thrown and the next call tries again.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Net;
using System.Reflection;
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;
using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
    #region GAbok

    public class GAbok : GAppLogicClient, IGAbok
    {
        #region Private properties

        /// <summary>
        /// Cached inner implementation; stays null until Abok is first read, and also after a
        /// failed creation attempt.
        /// </summary>
        private IGAbok m_oAbok;

        private static Assembly ThisAssembly { get { return Assembly.GetExecutingAssembly(); } }

        private IGAbok Abok
        {
            get
            {
                if (m_oAbok == null)
                {
                    // The as cast yields null both when CreateObject returns null and when it
                    // returns an object that does not implement IGAbok, so both cases reach the
                    // throw below.
                    m_oAbok = this.UserProcess.CreateObject(typeof(IGAbok)) as IGAbok;
                    if (m_oAbok == null)
                        throw new GException(23200030, ThisAssembly);
                }

                return m_oAbok;
            }
        }

        #endregion

        #region Lifecycle

        public GAbok(GUserProcess userProcess) : base(userProcess)
        {
        }

        #endregion

        #region IGAbok Members

        public void GetProtokol(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword,
            string debugDir, String idKlienta, DateTime datum, int cislo, String txtPath, String csvPath, out String stavDavky, out int pocetChyb)
        {
            // stavDavky and pocetChyb are set only by the inner call; this wrapper supplies no
            // defaults of its own.
            this.Abok.GetProtokol(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, datum, cislo, txtPath, csvPath, out stavDavky, out pocetChyb);
        }

        public void GetVypis(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword,
            string debugDir, String idKlienta, DateTime datum, String rezim, String vypisPath, String znackaPath)
        {
            this.Abok.GetVypis(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, datum, rezim, vypisPath, znackaPath);
        }

        public void LoadDavka(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, String idKlienta, DateTime datum, int cislo, String davkaPath, String podpis1Path, String podpis2Path, out String result)
        {
            this.Abok.LoadDavka(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, idKlienta, datum, cislo, davkaPath, podpis1Path, podpis2Path, out result);
        }

        /// <summary>
        /// httpProxy defaults to null and is passed through as given, null included.
        /// </summary>
        public XmlElement InvokeAbokWebServiceAIB(String url, String certHash, Telvovio.Security.Service.GCertificate certificate, XmlElement xml, SecurityProtocolType protocol, Telvovio.Security.Service.GHTTPProxy httpProxy = null)
        {
            return this.Abok.InvokeAbokWebServiceAIB(url, certHash, certificate, xml, protocol, httpProxy);
        }

        #endregion
    }

    #endregion

}

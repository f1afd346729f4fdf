/*
 * Exposes one call, GetCjForIxp. It asks an IGIczRssGetCjCaller object to process the given ixp
 * and log path and passes its four results back through out parameters. That object is created
 * through the user process on first use and then cached. When processing reports failure, the
 * method throws a GException carrying the caller's VysledekTxt.
 */
using System;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;

using Telvovio.Rss.Interface;

namespace Telvovio.Int.Client
{
    public class GWsRssClient : GAppLogicClient
    {
        #region Private propeties

		private IGIczRssGetCjCaller m_oGIczRssGetCjCaller = null;

        /// <summary>
		/// Assembly komponenty
		/// </summary>
		private static System.Reflection.Assembly ThisAssembly
		{
			get
			{
				return typeof(GWsRssClient).Assembly;
			}
		}
	
		/// <summary>
		/// Reference na aplikační logiku
		/// </summary>
		private IGIczRssGetCjCaller GIczRssGetCjCaller
		{
			get
			{
				if (m_oGIczRssGetCjCaller == null)
				{
					// The `as` cast yields null when the created object does not implement the
					// interface, and the next check turns that into a GException.
					m_oGIczRssGetCjCaller = this.UserProcess.CreateObject(typeof(IGIczRssGetCjCaller)) as IGIczRssGetCjCaller;
					if (m_oGIczRssGetCjCaller == null)
					{
						throw new GException(24500001, ThisAssembly);
					}
				}
				return m_oGIczRssGetCjCaller;
			}
		}
        #endregion

        public GWsRssClient(GWsRssClientUserProcess userProcess) : base(userProcess) { }
        public void GetCjForIxp(
            String a_ixp, String a_log_path,
            out GInt32 a_rssNumber,
            out GInt32 a_cj_por_cislo,
            out GInt32 a_cj_rok,
            out GString a_cj_den)
        {
            GInt32 rssNumber = null;
            GInt32 cj_por_cislo = null;
            GInt32 cj_rok = null;
            GString cj_den = null;
            // The locals start as null and ProcessRss fills them through ref. When it returns
            // false, the throw ends the method, so the out parameters are never assigned.
            if (!GIczRssGetCjCaller.ProcessRss(a_ixp, a_log_path, ref rssNumber, ref cj_por_cislo, ref cj_rok, ref cj_den))
            {
                throw new GException(24500003, 24500003, GIczRssGetCjCaller.VysledekTxt);
            }
            a_rssNumber = rssNumber;
            a_cj_por_cislo = cj_por_cislo;
            a_cj_rok = cj_rok;
            a_cj_den = cj_den;

        }
    }
}

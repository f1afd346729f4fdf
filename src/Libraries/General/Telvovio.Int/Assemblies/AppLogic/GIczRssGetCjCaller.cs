/*
 * Fetches a new reference number from an external system's registry web service. It looks up the
 * active system's URL in int_ixs, sends a GetCj XML request through GWsClient and copies four
 * reply fields into the ref parameters. Errors in the lookup, the call or the parsing are caught:
 * ProcessRss then returns false with the message in VysledekTxt. Each outcome, including the
 * missing-URL case, is appended to logPath when a path is given.
 */
using System;
using System.IO;
using System.Security;
using System.Xml;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.AppLogic;
using Telvovio.Rss.Interface;
using Telvovio.Tools.WsClient;

namespace Telvovio.Rss.AppLogic
{
	/// <summary>
	/// Aplikační logika RSS: nové číslo jednací ze spisové služby externího systému (adresa url v int_ixs).
	/// </summary>
	public class GIczRssGetCjCaller : GAppLogic, IGIczRssGetCjCaller
	{
		public GIczRssGetCjCaller(GUserProcess userProcess) : base(userProcess) { }

		public string VysledekTxt { get; private set; }

		public bool ProcessRss(String ixp, String logPath, ref GInt32 rssNumber, ref GInt32 cjPorCislo, ref GInt32 cjRok, ref GString cjDen)
		{
			bool ok = false;
			try
			{
				string url = Scalar("SELECT url FROM int_ixs WHERE ixs = $1 AND aktivni", ixp.NotNullTrimmed()) as string;
				if (String.IsNullOrWhiteSpace(url))
				{
					VysledekTxt = "Externí systém " + ixp + " neexistuje, není aktivní nebo nemá adresu spisové služby";
					// This return still runs the finally block, so the missing-system message is
					// logged too.
					return false;
				}
				GWsClient ws = new GWsClient();
				ws.Url = url;
				ws.Name = "GetCj";
				// The system code is XML-escaped before being put into the hand-built request
				// body.
				ws.RequestData = "<GetCj xmlns='urn:telvovio:rss'><Ixs>" + SecurityElement.Escape(ixp.Trim()) + "</Ixs></GetCj>";
				ws.CallWebMethod();

				XmlNode answer = ws.ResponseNode;
				// Elements are looked up in the reply's namespace. A missing element or
				// non-numeric text throws into the catch, and ref values already assigned stay
				// changed.
				rssNumber = int.Parse(answer["RssNumber", answer.NamespaceURI].InnerText);
				cjPorCislo = int.Parse(answer["PorCislo", answer.NamespaceURI].InnerText);
				cjRok = int.Parse(answer["Rok", answer.NamespaceURI].InnerText);
				cjDen = answer["Den", answer.NamespaceURI].InnerText;
				VysledekTxt = "RSS " + rssNumber + ", č.j. " + cjPorCislo + "/" + cjRok + " ze dne " + cjDen;
				ok = true;
			}
			catch (Exception exc)
			{
				VysledekTxt = exc.Message;
			}
			finally
			{
				if (!String.IsNullOrWhiteSpace(logPath))
					File.AppendAllText(logPath, DateTime.Now.ToString("s") + " " + ixp + ": " + VysledekTxt + Environment.NewLine);
			}
			return ok;
		}
	}
}

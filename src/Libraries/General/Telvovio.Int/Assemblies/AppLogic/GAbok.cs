/*
 * Application logic for an ABO-K bank web service. It uploads a payment batch with its signatures,
 * downloads the processing protocol, and downloads statements. Each operation builds a small XML
 * request with Request and sends it through Call. Call writes debug copies and goes through
 * InvokeAbokWebServiceAIB, which posts the XML over TLS 1.2 or 1.3 with an optional client
 * certificate and proxy and returns the reply's root element.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Xml;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.Interface;
using Telvovio.Security.Service;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Aplikační logika banky ABO-K: dávky plateb, protokoly a výpisy přes webovou službu banky.
	/// </summary>
	public class GAbok : GAppLogic, IGAbok
	{
		/// <summary>
		/// The namespace of every request element and of the Chyba and Text elements read from
		/// replies.
		/// </summary>
		private const string m_csNs = "urn:telvovio:abok";

		public GAbok(GUserProcess userProcess) : base(userProcess) { }

		public void LoadDavka(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir,
			String idKlienta, DateTime datum, int cislo, String davkaPath, String podpis1Path, String podpis2Path, out String result)
		{
			// The root element is LoadDavka, with attributes klient, datum and cislo.
			XmlElement request = Request("LoadDavka", idKlienta, datum, "cislo", cislo.ToString());
			string[] paths = { davkaPath, podpis1Path, podpis2Path };
			// Index 0 is the batch and becomes a Davka element; the two signatures become Podpis
			// elements. Blank paths are skipped, and each file's bytes are sent as Base64 text.
			for (int i = 0; i < paths.Length; i++)
				if (!String.IsNullOrWhiteSpace(paths[i]))
					request.AppendChild(request.OwnerDocument.CreateElement(i == 0 ? "Davka" : "Podpis", m_csNs)).InnerText = Convert.ToBase64String(File.ReadAllBytes(paths[i]));
			// The result is the whole text content of the reply's root element.
			result = Call(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, request).InnerText;
		}

		public void GetProtokol(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir,
			String idKlienta, DateTime datum, int cislo, String txtPath, String csvPath, out String stavDavky, out int pocetChyb)
		{
			XmlElement answer = Call(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, Request("GetProtokol", idKlienta, datum, "cislo", cislo.ToString()));
			XmlNodeList chyby = answer.GetElementsByTagName("Chyba", m_csNs);
			// The CSV file has a header row, then one row per Chyba element. For example,
			// radek="3" with text "X" gives "3;X".
			StringBuilder csv = new StringBuilder("radek;chyba" + Environment.NewLine);
			foreach (XmlElement chyba in chyby)
				csv.AppendLine(chyba.GetAttribute("radek") + ";" + chyba.InnerText);
			File.WriteAllText(txtPath, answer["Text", m_csNs].InnerText);
			File.WriteAllText(csvPath, csv.ToString());
			// GetAttribute returns an empty string when the reply has no stav attribute.
			stavDavky = answer.GetAttribute("stav");
			pocetChyb = chyby.Count;
		}

		public void GetVypis(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir,
			String idKlienta, DateTime datum, String rezim, String vypisPath, String znackaPath)
		{
			// rezim is sent as the third attribute in place of a batch number.
			XmlElement answer = Call(url, certHash, aibUrl, aibDomain, aibUser, aibPassword, debugDir, Request("GetVypis", idKlienta, datum, "rezim", rezim));
			File.WriteAllText(vypisPath, answer.InnerText);
			// The znacka attribute is written to a separate file. It is an empty string when the
			// attribute is absent.
			File.WriteAllText(znackaPath, answer.GetAttribute("znacka"));
		}

		/// <summary>
		/// Odešle XML bance (protokol TLS, klientský certifikát zadaný nebo podle otisku certHash, proxy) a vrátí kořen odpovědi.
		/// </summary>
		public XmlElement InvokeAbokWebServiceAIB(String url, String certHash, GCertificate certificate, XmlElement xml, SecurityProtocolType protocol, GHTTPProxy httpProxy = null)
		{
			HttpClientHandler handler = new HttpClientHandler();
			// The conversion goes through the numeric value. Tls12 and Tls13 share values in both
			// enums, so Tls12 | Tls13 maps to the same two SslProtocols flags.
			handler.SslProtocols = (SslProtocols)(int)protocol;
			// An explicitly passed certificate wins. Otherwise certHash is looked up, and a blank
			// or unknown hash sends no certificate.
			certificate = certificate ?? GCertificate.Find(certHash);
			if (certificate != null)
				handler.ClientCertificates.Add(certificate.Certificate);
			if (httpProxy != null)
				handler.Proxy = httpProxy.WebProxy;
			using (HttpClient client = new HttpClient(handler))
			using (HttpResponseMessage response = client.PostAsync(url, new StringContent(xml.OuterXml, Encoding.UTF8, "text/xml")).Result)
			{
				XmlDocument answer = new XmlDocument();
				// The reply must be XML even on an HTTP error, otherwise LoadXml throws before the
				// status is checked.
				answer.LoadXml(response.Content.ReadAsStringAsync().Result);
				// A fault is recognized only by the local name of the root element, in any
				// namespace.
				if (!response.IsSuccessStatusCode || answer.DocumentElement.LocalName == "Fault")
					throw new GException(23200064, ThisAssembly, url, (int)response.StatusCode, answer.DocumentElement.InnerText);
				return answer.DocumentElement;
			}
		}

		private static XmlElement Request(string operace, string idKlienta, DateTime datum, string klic, string hodnota)
		{
			XmlDocument document = new XmlDocument();
			// The operation name is the root element's name, in the ABO-K namespace.
			XmlElement request = (XmlElement)document.AppendChild(document.CreateElement(operace, m_csNs));
			request.SetAttribute("klient", idKlienta);
			// The date is sent without a time part. For example, a date in March 2024 is formatted
			// as "2024-03-05".
			request.SetAttribute("datum", datum.ToString("yyyy-MM-dd"));
			request.SetAttribute(klic, hodnota);
			return request;
		}

		/// <summary>
		/// Zavolá banku přes proxy aibUrl (je-li zadána); požadavek a odpověď uloží do debugDir.
		/// </summary>
		private XmlElement Call(string url, string certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword, string debugDir, XmlElement request)
		{
			// The debug file names come from the operation, for example "GetVypis.request.xml" and
			// "GetVypis.response.xml". The response file is written only when the call returns.
			SaveDebug(debugDir, request.LocalName + ".request.xml", request.OuterXml);
			// The proxy is created only when aibUrl is not blank. The domain, user and password
			// then serve as its credentials.
			XmlElement answer = InvokeAbokWebServiceAIB(url, certHash, null, request, SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13,
				String.IsNullOrWhiteSpace(aibUrl) ? null : new GHTTPProxy(aibUrl, aibDomain, aibUser, aibPassword));
			SaveDebug(debugDir, request.LocalName + ".response.xml", answer.OuterXml);
			return answer;
		}
	}
}

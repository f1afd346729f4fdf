/*
 * A SOAP 1.1 client configured through properties before CallWebMethod is called. The envelope
 * gets a WS-Security UsernameToken header whenever User is set. The HTTP handler is set up with
 * the optional TLS versions, client certificate and proxy. The request is sent synchronously. The
 * first element of the reply body is stored in ResponseNode, or an exception with the fault text
 * or HTTP status is thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Telvovio.General;
using Telvovio.Security.Service;

namespace Telvovio.Tools.WsClient
{
	/// <summary>
	/// SOAP klient webových služeb.
	/// </summary>
	public class GWsClient
	{
		/// <summary>
		/// The SOAP 1.1 envelope namespace. It is used both to build the request and to find Body
		/// and Fault in the reply.
		/// </summary>
		private const string m_csSoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
		/// <summary>
		/// The WS-Security secext namespace, bound to the wsse prefix in the header.
		/// </summary>
		private const string m_csWsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

		private static Assembly ThisAssembly { get { return typeof(GWsClient).Assembly; } }

		public string Url { get; set; }
		public string User { get; set; }
		public string Pwd { get; set; }
		/// <summary>
		/// Typ hesla WS-Security: PasswordText (výchozí) nebo PasswordDigest.
		/// </summary>
		public string PasswordSecurity { get; set; }
		public string CertificateFile { get; set; }
		public string CertificateThumbprint { get; set; }
		/// <summary>
		/// Časový limit volání v sekundách (0 = výchozí).
		/// </summary>
		public short Timeout { get; set; }
		public string Proxy { get; set; }
		/// <summary>
		/// Název webové metody (SOAPAction = jmenný prostor požadavku + Name).
		/// </summary>
		public string Name { get; set; }
		public XmlNode RequestNode { get; set; }
		public string RequestData { get; set; }
		/// <summary>
		/// Názvy povolených verzí TLS, např. "Tls12, Tls13".
		/// </summary>
		public string SecurityProtocol { get; set; }
		/// <summary>
		/// První prvek těla odpovědi.
		/// </summary>
		public XmlNode ResponseNode { get; private set; }

		/// <summary>
		/// Zavolá webovou metodu; SOAP fault nebo chyba HTTP vyhodí výjimku.
		/// </summary>
		public void CallWebMethod()
		{
			XmlDocument envelope = new XmlDocument();
			// RequestNode takes precedence over RequestData. RequestData is pasted in as raw
			// markup, so it must be a well-formed XML fragment or LoadXml throws.
			envelope.LoadXml("<s:Envelope xmlns:s='" + m_csSoapNs + "'><s:Header>" + GetSecurityHeader() + "</s:Header><s:Body>"
				+ (RequestNode != null ? RequestNode.OuterXml : RequestData) + "</s:Body></s:Envelope>");
			// LastChild of the envelope is Body, and its first child is the request element. Its
			// namespace is used to build the SOAPAction.
			XmlNode request = envelope.DocumentElement.LastChild.FirstChild;

			HttpClientHandler handler = new HttpClientHandler();
			if (!String.IsNullOrWhiteSpace(SecurityProtocol))
				handler.SslProtocols = Enum.Parse<SslProtocols>(SecurityProtocol, true);
			// A certificate file takes precedence over a thumbprint. Find returns null for a blank
			// thumbprint or one not found in the user's store, and then no client certificate is
			// sent.
			GCertificate certificate = !String.IsNullOrWhiteSpace(CertificateFile) ? new GCertificate(CertificateFile) : GCertificate.Find(CertificateThumbprint);
			if (certificate != null)
				handler.ClientCertificates.Add(certificate.Certificate);
			if (!String.IsNullOrWhiteSpace(Proxy))
				handler.Proxy = new GHTTPProxy(Proxy, null, null, null).WebProxy;

			using (HttpClient client = new HttpClient(handler))
			{
				// A Timeout of 0 or less keeps the HttpClient default.
				if (Timeout > 0)
					client.Timeout = TimeSpan.FromSeconds(Timeout);
				HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, Url);
				message.Content = new StringContent(envelope.OuterXml, Encoding.UTF8, "text/xml");
				// Any trailing slash is trimmed from the namespace before the name is added. For
				// example, namespace "urn:x/" and Name "Get" give "urn:x/Get" in quotes.
				message.Headers.Add("SOAPAction", "\"" + request.NamespaceURI.TrimEnd('/') + "/" + Name + "\"");
				using (HttpResponseMessage response = client.Send(message))
				{
					// The body is read whatever the status, so a SOAP fault returned with HTTP 500
					// can still be reported.
					string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
					XmlDocument answer = new XmlDocument();
					XmlNode body = null;
					try
					{
						answer.LoadXml(text);
						body = answer.GetElementsByTagName("Body", m_csSoapNs)[0].FirstChild;
					}
					catch (Exception)
					{
					}
					// The fault is checked before the status code, so its faultstring, or its
					// whole text if there is none, is preferred over the bare HTTP status.
					if (body != null && body.LocalName == "Fault" && body.NamespaceURI == m_csSoapNs)
						throw new GException(23200058, ThisAssembly, Name, body["faultstring"] == null ? body.InnerText : body["faultstring"].InnerText);
					if (!response.IsSuccessStatusCode || body == null)
						throw new GException(23200059, ThisAssembly, Name, (int)response.StatusCode, response.ReasonPhrase);
					ResponseNode = body;
				}
			}
		}

		/// <summary>
		/// Builds the WS-Security header text. It returns an empty string when no User is set, and
		/// then the Header element stays empty.
		/// </summary>
		private string GetSecurityHeader()
		{
			if (String.IsNullOrEmpty(User))
				return String.Empty;

			// In text mode the password is XML-escaped, because it is inserted into markup as
			// plain text.
			string password = SecurityElement.Escape(Pwd ?? String.Empty);
			string type = "PasswordText";
			string digestParts = String.Empty;
			// The comparison ignores case and surrounding spaces. A null or other value falls back
			// to PasswordText.
			if (String.Equals(PasswordSecurity.NotNullTrimmed(), "PasswordDigest", StringComparison.OrdinalIgnoreCase))
			{
				byte[] nonce = RandomNumberGenerator.GetBytes(16);
				string created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
				// The digest is Base64(SHA1(nonce + created + password)), using the raw password
				// as UTF-8. A null Pwd concatenates as empty.
				password = Convert.ToBase64String(SHA1.HashData(nonce.Concat(Encoding.UTF8.GetBytes(created + Pwd)).ToArray()));
				type = "PasswordDigest";
				digestParts = "<wsse:Nonce>" + Convert.ToBase64String(nonce) + "</wsse:Nonce><wsu:Created xmlns:wsu='http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd'>" + created + "</wsu:Created>";
			}
			// The user name is escaped. The digest needs no escaping, because Base64 contains no
			// XML special characters.
			return "<wsse:Security xmlns:wsse='" + m_csWsseNs + "'><wsse:UsernameToken><wsse:Username>" + SecurityElement.Escape(User) + "</wsse:Username>"
				+ "<wsse:Password Type='http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#" + type + "'>" + password + "</wsse:Password>"
				+ digestParts + "</wsse:UsernameToken></wsse:Security>";
		}
	}
}

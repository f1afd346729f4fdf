/*
 * Moves batch files to and from a web service. Each public method loads an XML request template
 * from an embedded resource, fills in its fields and passes it to CallWebMethod under one of the
 * operation names in the constants. Where a reply is expected, the response node goes to a
 * matching Process method. Uploads read a local file into base64, and downloads decode base64 back
 * into a file under localPath. Every public method catches any exception, including argument and
 * I/O failures from the helpers, and rethrows it as a GException carrying the operation name and
 * url.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Net;
using Telvovio.General;
using Telvovio.Tools.WsClient;

namespace Telvovio.Int.Client
{
    /// <summary>
    /// Odkomoduladování původního společného webového klienta MPD
    /// </summary>
    public class GWsMpdClient : IGObject
    {
		#region Constants

        private static Assembly ThisAssembly
        {
            get
            {
                return typeof(GWsMpdClient).Assembly;
            }
        }

		/// <summary>
		/// Each name is set as GWsClient.Name for its call and also added to the error arguments,
		/// so renaming one changes which operation is invoked.
		/// </summary>
		private const string m_csUlozeniDavky = "Ulozeni-davky";
		private const string m_csStazeniDavky = "Stazeni-davky";
		private const string m_csSeznamDavek = "Seznam-davek";
		private const string m_csVymazaniDavky = "Vymazani-davky";
		private const string m_csWsInfo = "Ws-info";

		#endregion

		#region Public methods

        /// <summary>
        /// Uložení dávky na server
        /// </summary>
		public void UlozeniDavky(
            string url, 
            string user, 
            string password,
            string passwordSecurity, 
            string certificateFile,
            string certificateThumbprint,
            int timeout, 
            string proxy, 
            string remotePath, 
            string fileName, 
            string localPath)
		{
			try
			{
                // The whole local file is read and base64-encoded into the request before any
                // network call is made, so a missing or unreadable file fails without contacting
                // the server.
                XmlNode request = GetUlozeniDavkyRequest(remotePath, fileName, localPath);

				this.CallWebMethod(
                    url, user, password, 
                    passwordSecurity, certificateFile, certificateThumbprint,
                    timeout, proxy, m_csUlozeniDavky, request);
			}
			catch (Exception exc)
			{
				// The inner exception is kept and the operation name and url are passed as
				// arguments, so the caller can tell which call failed and against which address.
				throw new GException(23200008, 23200007, ThisAssembly, exc, m_csUlozeniDavky, url);
			}
		}

        /// <summary>
        /// Stažení dávky ze serveru
        /// </summary>
        public void StazeniDavky(
            string url, 
            string user, 
            string password,
            string passwordSecurity, 
            string certificateFile,
            string certificateThumbprint,
            int timeout, 
            string proxy, 
            string remotePath, 
            string fileName, 
            string localPath)
		{
			try
			{
                XmlNode request = this.GetStazeniDavkyRequest(remotePath, fileName);

				XmlNode response = this.CallWebMethod(
                    url, user, password, 
                    passwordSecurity, certificateFile, certificateThumbprint,
                    timeout, proxy, m_csStazeniDavky, request);

				// Runs only after a reply arrives; it checks the returned name and then writes the
				// decoded data under localPath.
				this.ProcessStazeniDavkyResponse(response, fileName, localPath);
			}
			catch (Exception exc)
			{
				throw new GException(23200009, 23200007, ThisAssembly, exc, m_csStazeniDavky, url);
			}
		}

        /// <summary>
        /// Vrácení seznamu dostupných dávek.
        /// </summary>
		/// <returns>v pripade uspechu kody davek (napr. "AUD32;BOM33;DXD34;...;SOM39")</returns>
		public String SeznamDavek(
		    string url, 
		    string user, 
		    string password,
            string passwordSecurity,
            string certificateFile,
            string certificateThumbprint,
		    int timeout, 
		    string proxy, 
		    string remotePath, 
		    string lic, 
		    bool universalLic)
		{
			try
			{
                XmlNode request = this.GetSeznamDavekRequest(remotePath, lic, universalLic);

				XmlNode response = this.CallWebMethod(
                    url, user, password, 
                    passwordSecurity, certificateFile, certificateThumbprint,
                    timeout, proxy, m_csSeznamDavek, request);

				// A reply whose Seznam-davek entries are all empty or absent yields an empty
				// string, while a null reply or one with no child nodes raises an error.
				return this.ProcessSeznamDavekResponse(response);
			}
			catch (Exception exc)
			{
				throw new GException(23200010, 23200007, ThisAssembly, exc, m_csSeznamDavek, url);
			}
		}

        /// <summary>
        /// Vymazání dávky na serveru
        /// </summary>
		public void VymazaniDavky(
		    string url, 
		    string user, 
		    string password,
            string passwordSecurity,
            string certificateFile,
            string certificateThumbprint,
		    int timeout, 
		    string proxy, 
		    string remotePath, 
		    string fileName)
		{
			try
			{
                XmlNode request = this.GetVymazaniDavkyRequest(remotePath, fileName);

				this.CallWebMethod(
                    url, user, password, 
                    passwordSecurity, certificateFile, certificateThumbprint,
                    timeout, proxy, m_csVymazaniDavky, request);
			}
			catch (Exception exc)
			{
				throw new GException(23200011, 23200007, ThisAssembly, exc, m_csVymazaniDavky, url);
			}
		}

        /// <summary>
        /// Otestování funkčnosti WS
        /// </summary>
        public void TestNastaveni(
            string url, 
            string user, 
            string password,
            string passwordSecurity, 
            string certificateFile,
            string certificateThumbprint,
            int timeout, 
            string proxy)
        {
            try
            {
                // The WsInfo template is sent unchanged, so this call only checks that a request
                // with the given url, credentials, certificate and proxy settings succeeds.
                XmlNode request = this.GetTestNastaveniRequest();

                this.CallWebMethod(
                    url, user, password,
                    passwordSecurity, certificateFile, certificateThumbprint,
                    timeout, proxy, m_csWsInfo, request);
            }
            catch (Exception exc)
            {
				// Unlike the other public methods, this one uses a single-code GException, still
				// carrying the inner exception, method name and url.
				throw new GException(23200007, ThisAssembly, exc, m_csWsInfo, url);
            }
        }
		#endregion

		#region Private methods

		/// <summary>
		/// Volání metody WS. (Nastavuje potřebné SecurityProtocol podle .NET3.5 SP1, 
		/// 4.0, 4.0 SP1 a 4.0 SP2)
		/// </summary>
		private XmlNode CallWebMethod(
		    string url, 
		    string user, 
		    string password,
            string passwordSecurity, 
            string certificateFile,
            string certificateThumbprint,
		    int timeout, 
		    string proxy, 
		    string methodName, 
		    XmlNode request)
		{
		    // A fresh client is built for each call, so settings from one operation never carry
		    // over to the next.
		    GWsClient wsClient = new GWsClient();

		    wsClient.Url = url;
		    wsClient.User = user;
		    wsClient.Pwd = password;
            wsClient.PasswordSecurity = passwordSecurity;
		    wsClient.CertificateFile = certificateFile;
            wsClient.CertificateThumbprint = certificateThumbprint;
		    // The timeout is narrowed from int to short, so the value has to fit the short range.
		    wsClient.Timeout = (short)timeout;
		    wsClient.Proxy = proxy;
		    wsClient.Name = methodName;
		    wsClient.RequestNode = request;

            // ServicePointManager.SecurityProtocol is process-wide, so setting it to TLS 1.2
            // before each call also applies to other connections the process opens afterwards.
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            wsClient.CallWebMethod();

            // Returned as is; null checks are left to the Process methods, and callers that ignore
            // the reply never look at it.
            return wsClient.ResponseNode;
		}
		#endregion

		#region Helpers

		/// <summary>
		/// XPath needs a prefix to match elements in a namespace, even a default one, so the
		/// template's namespace is bound to xrg and every query uses xrg: names.
		/// </summary>
		private XmlNamespaceManager GetNamespaceManager(string namespaceUri)
		{
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(new NameTable());
			nsMgr.AddNamespace("xrg", namespaceUri);
			return nsMgr;
		}

		private string GetBase64String(string filePath)
		{
			// This check sits outside the try, so a missing file raises its own GException rather
			// than the read-error one below.
			if (!File.Exists(filePath))
			{
				throw new GException(23200014, ThisAssembly, filePath);
			}
					 
			try
			{
				using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					// The buffer is sized to the whole file and its length cast to int, so the
					// file is held in memory in one piece.
					byte[] fileData = new byte[fileStream.Length]; 
					fileStream.Read(fileData, 0, (int) fileStream.Length);
					return Convert.ToBase64String(fileData); 
				}

			}
			catch (Exception exc)
			{
				throw new GException(23200028, ThisAssembly, exc, filePath);
			}
		}

		private void SaveBase64ToFile(XmlNode data, string path)
		{
			try
			{
				// FileMode.Create overwrites an existing file, and FileShare.None keeps others
				// from opening it while it is written.
				using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					// The file is created before the base64 text is decoded, so a reply with
					// invalid base64 leaves an empty file behind and surfaces as the wrapped write
					// error.
					byte[] fileData = Convert.FromBase64String(data.InnerText);
					fileStream.Write (fileData, 0, fileData.Length);
				}
			}
            catch (Exception exc)
            {
                throw new GException(23200029, ThisAssembly, exc, path);
            }
		}

		/// <summary>
		/// The XPath queries search only the first child of the document element, so the template's
		/// fields are looked up under that node.
		/// </summary>
		private XmlNode GetUlozeniDavkyRequest(string remotePath, string fileName, string localPath)
		{
			try
			{
				XmlNamespaceManager nsMgr = null;
				XmlDocument xml = new XmlDocument();
				using (Stream requestStream = GResources.GetResourceStream("Mpd.UlozeniDavky.Request.xml"))
				{
					xml.Load(requestStream);
					nsMgr = this.GetNamespaceManager(xml.DocumentElement.NamespaceURI);

					// The name is trimmed before the check, so whitespace-only input is rejected
					// like null. The trimmed value is both sent and used to build the local path.
					if (fileName == null || (fileName = fileName.Trim()) == String.Empty)
					{
						throw new GArgumentNullException(23200012);
					}
					xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Nazev", nsMgr).InnerText = fileName;
							 
					// When remotePath is null or blank, the Adresar element keeps whatever the
					// template holds.
					if (remotePath != null)
						if ((remotePath = remotePath.Trim()) != String.Empty)
							xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Adresar", nsMgr).InnerText = remotePath;

					if (localPath == null || (localPath = localPath.Trim()) == String.Empty)
					{
						throw new GArgumentNullException(23200013);
					}
					// The source file is localPath joined with fileName; for example, localPath
					// "in" and fileName "a.xml" read "in\a.xml" on Windows.
					xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Data", nsMgr).InnerText = this.GetBase64String(Path.Combine(localPath, fileName));
				}
				return xml.DocumentElement;
			}
			catch (Exception exc)
			{
				// Argument errors raised above are wrapped here too, and UlozeniDavky wraps them
				// again, so the original cause sits two levels down.
				throw new GException(23200015, ThisAssembly, exc);
			}
		}

		private XmlNode GetStazeniDavkyRequest(string remotePath, string fileName)
		{
			try
			{
				XmlNamespaceManager nsMgr = null;
				XmlDocument xml = new XmlDocument();
				using (Stream requestStream = GResources.GetResourceStream("Mpd.StazeniDavky.Request.xml"))
				{
					xml.Load(requestStream);
					nsMgr = this.GetNamespaceManager(xml.DocumentElement.NamespaceURI);

					if (fileName == null || (fileName = fileName.Trim()) == String.Empty)
					{
						throw new GArgumentNullException(23200016);
					}
					xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Nazev", nsMgr).InnerText = fileName;
							 
					if (remotePath != null)
						if ((remotePath = remotePath.Trim()) != String.Empty)
							xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Adresar", nsMgr).InnerText = remotePath;
				}
				return xml.DocumentElement;
			}
			catch (Exception exc)
			{
				throw new GException(23200017, 23200015, ThisAssembly, exc);
			}
		}

		private void ProcessStazeniDavkyResponse(XmlNode response, string fileName, string localPath)
		{
			// This check is outside the try, so an empty reply reports its own error instead of
			// the generic processing error.
			if (response == null || !response.HasChildNodes)
			{
				throw new GException(23200024, 23200022, ThisAssembly);
			}

			try
			{
				XmlNamespaceManager nsMgr = this.GetNamespaceManager(response.NamespaceURI);

				XmlNode nameNode = response.FirstChild.SelectSingleNode("xrg:Nazev", nsMgr);
				// The server's name is trimmed and compared, ignoring case, with fileName exactly
				// as the caller passed it. A missing Nazev element is treated the same as a
				// mismatch.
				if (nameNode == null || String.Compare(nameNode.InnerText.Trim(), fileName, true) != 0)
				{
					throw new GException(23200026, ThisAssembly);
				}

				XmlNode dataNode = response.FirstChild.SelectSingleNode("xrg:Data", nsMgr);
				if (dataNode == null)
				{
					throw new GException(23200027, ThisAssembly);
				}

				// Written to localPath joined with fileName, replacing any existing file of that
				// name.
				this.SaveBase64ToFile(dataNode, Path.Combine(localPath, fileName));

			}
			catch (Exception exc)
			{
				throw new GException(23200025, 23200023, ThisAssembly, exc);
			}
		}
		
		private XmlNode GetSeznamDavekRequest(string remotePath, string lic, bool universalLic)
		{
			try
			{
				XmlNamespaceManager nsMgr = null;
				XmlDocument xml = new XmlDocument();
				using (Stream requestStream = GResources.GetResourceStream("Mpd.SeznamDavek.Request.xml"))
				{
					xml.Load(requestStream);
					nsMgr = this.GetNamespaceManager(xml.DocumentElement.NamespaceURI);

					// Licence is required here, while Adresar stays optional as in the other
					// requests.
					if (lic == null || (lic = lic.Trim()) == String.Empty)
					{
						throw new GArgumentNullException(23200018);
					}
					xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Licence", nsMgr).InnerText = lic;
							 
					if (remotePath != null)
						if ((remotePath = remotePath.Trim()) != String.Empty)
							xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Adresar", nsMgr).InnerText = remotePath;

					// bool.ToString gives "True" or "False", so the value is lowered to the
					// "true"/"false" form used for XML booleans.
					xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Sdilene-davky", nsMgr).InnerText = 
						universalLic.ToString().ToLower(); // lowerCaseBoolean	
				}
				return xml.DocumentElement;
			}
			catch (Exception exc)
			{
				throw new GException(23200019, 23200015, ThisAssembly, exc);
			}
		}

		private string ProcessSeznamDavekResponse(XmlNode response)
		{
			// Outside the try, so a null or childless reply is reported directly rather than
			// wrapped as a processing error.
			if (response == null || !response.HasChildNodes)
			{
				throw new GException(23200022, ThisAssembly);
			}

			try
			{
				bool first = true;
				StringBuilder result = new StringBuilder();

				XmlNamespaceManager nsMgr = this.GetNamespaceManager(response.NamespaceURI);

				// Only direct children named Seznam-davek are read. Entries without child nodes
				// are skipped, and from each remaining entry only the first child's text is taken.
				foreach(XmlNode n in response.SelectNodes("xrg:Seznam-davek",nsMgr))
				{
					if(n.HasChildNodes)
					{
						// The flag puts a separator before every item except the first. For
						// example, entries "A" and "B" give "A;B", and a single entry "A" gives
						// "A" with no semicolon.
						if(first)
						{
							first = false;
						}
						else
						{
							result.Append(';');
						}
						result.Append(n.FirstChild.InnerText);
					}
				}

				return result.ToString();
            }
            catch (Exception exc)
            {
                throw new GException(23200023, ThisAssembly, exc);
            }
        }

		private XmlNode GetVymazaniDavkyRequest(string remotePath, string fileName)
		{
			try
			{
				XmlNamespaceManager nsMgr = null;
				XmlDocument xml = new XmlDocument();
				using (Stream requestStream = GResources.GetResourceStream("Mpd.VymazaniDavky.Request.xml"))
				{
					xml.Load(requestStream);
					nsMgr = this.GetNamespaceManager(xml.DocumentElement.NamespaceURI);

					if (fileName == null || (fileName = fileName.Trim()) == String.Empty)
					{
						throw new GArgumentNullException(23200020);
					}
					xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Nazev", nsMgr).InnerText = fileName;
							 
					if (remotePath != null)
						if ((remotePath = remotePath.Trim()) != String.Empty)
							xml.DocumentElement.FirstChild.SelectSingleNode("xrg:Adresar", nsMgr).InnerText = remotePath;
				}
				return xml.DocumentElement;
			}
			catch (Exception exc)
			{
				throw new GException(23200021, 23200015, ThisAssembly, exc);
			}
		}

		private XmlNode GetTestNastaveniRequest()
		{
			// Has no try of its own, so a resource or load failure reaches TestNastaveni's catch
			// directly.
			XmlDocument xml = new XmlDocument();
			using (Stream requestStream = GResources.GetResourceStream("Mpd.WsInfo.Request.xml"))
			{
				xml.Load(requestStream);
			}
			return xml.DocumentElement;
		}

		#endregion
    }
}

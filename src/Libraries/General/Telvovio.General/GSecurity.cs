using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Telvovio.Security.Service
{
	/// <summary>
	/// Klientský certifikát.
	/// </summary>
	public class GCertificate
	{
		private readonly X509Certificate2 m_oCertificate;

		public GCertificate(X509Certificate2 certificate)
		{
			m_oCertificate = certificate;
		}

		/// <summary>
		/// Načte certifikát s klíčem ze souboru PKCS#12 bez hesla.
		/// </summary>
		public GCertificate(string file)
			: this(X509CertificateLoader.LoadPkcs12FromFile(file, null)) { }

		public X509Certificate2 Certificate { get { return m_oCertificate; } }

		/// <summary>
		/// Najde certifikát podle otisku (hash) v úložišti uživatele, jinak vrátí null.
		/// </summary>
		public static GCertificate Find(string hash)
		{
			if (String.IsNullOrWhiteSpace(hash))
				return null;
			using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadOnly);
				X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, hash.Trim(), false);
				return found.Count == 0 ? null : new GCertificate(found[0]);
			}
		}
	}

	/// <summary>
	/// HTTP proxy s doménou, uživatelem a heslem.
	/// </summary>
	public class GHTTPProxy
	{
		public GHTTPProxy(string url, string domain, string user, string password)
		{
			Url = url;
			Domain = domain;
			User = user;
			Password = password;
		}

		public string Url { get; private set; }
		public string Domain { get; private set; }
		public string User { get; private set; }
		public string Password { get; private set; }

		/// <summary>
		/// Proxy pro HTTP klienta, s přihlašovacími údaji, jsou-li zadány.
		/// </summary>
		public IWebProxy WebProxy
		{
			get
			{
				WebProxy proxy = new WebProxy(Url);
				if (!String.IsNullOrEmpty(User))
					proxy.Credentials = new NetworkCredential(User, Password, Domain);
				return proxy;
			}
		}
	}
}

using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using Newtonsoft.Json.Linq;
using Telvovio.General;
using Telvovio.General.ApplicationInterface;

namespace Telvovio.Support.Auth
{
	/// <summary>
	/// Prohlížeč uživatele pro autorizaci OAuth.
	/// </summary>
	public interface IOAuthUserAgent
	{
		/// <summary>
		/// Otevře prohlížeč na dané adrese.
		/// </summary>
		void StartBrowser(Uri uri);

		/// <summary>
		/// Počká na návrat prohlížeče na adresu přesměrování a vrátí adresu návratu.
		/// </summary>
		Uri WaitForRedirect(Uri redirectUri);
	}

	/// <summary>
	/// Prohlížeč Win klienta: systémový prohlížeč a naslouchání na adrese přesměrování.
	/// </summary>
	public class OAuthWinClientUserAgent : IOAuthUserAgent
	{
		private static Assembly ThisAssembly { get { return typeof(OAuthWinClientUserAgent).Assembly; } }

		private const int m_ciTimeoutSeconds = 120;

		public void StartBrowser(Uri uri)
		{
			Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
		}

		public Uri WaitForRedirect(Uri redirectUri)
		{
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(redirectUri.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
				listener.Start();
				Task<HttpListenerContext> context = listener.GetContextAsync();
				if (!context.Wait(TimeSpan.FromSeconds(m_ciTimeoutSeconds)))
					throw new GException(21000015, ThisAssembly, redirectUri);
				byte[] page = Encoding.UTF8.GetBytes("<html><body>Telvovio: hotovo, okno lze zavřít.</body></html>");
				context.Result.Response.ContentType = "text/html; charset=utf-8";
				context.Result.Response.OutputStream.Write(page, 0, page.Length);
				context.Result.Response.Close();
				return context.Result.Request.Url;
			}
		}
	}

	/// <summary>
	/// Profil banky CSAS externího systému ze souboru nastavení.
	/// </summary>
	public class CSASBankProfile
	{
		public CSASBankProfile(string ixs)
		{
			XmlElement profile = GComponentCatalog.FindSetting("Csas", "ixs", ixs.NotNullTrimmed());
			if (profile == null)
				throw new GException(21000016, typeof(CSASBankProfile).Assembly, ixs);
			ApiUrl = profile.GetAttribute("api");
			AuthorizeUrl = profile.GetAttribute("authorize");
			TokenUrl = profile.GetAttribute("token");
			ClientId = profile.GetAttribute("clientId");
			ClientSecret = profile.GetAttribute("clientSecret");
			RedirectUrl = profile.GetAttribute("redirect");
		}

		public string ApiUrl { get; private set; }
		public string AuthorizeUrl { get; private set; }
		public string TokenUrl { get; private set; }
		public string ClientId { get; private set; }
		public string ClientSecret { get; private set; }
		public string RedirectUrl { get; private set; }
	}

	/// <summary>
	/// Autorizace plateb v bance CSAS z Win klienta.
	/// </summary>
	public class CSASBankAuthorizationWinApplication
	{
		private readonly CSASBankProfile m_oProfile;

		public CSASBankAuthorizationWinApplication(GString ixs)
		{
			m_oProfile = new CSASBankProfile(ixs);
		}

		public CSASBankProfile Profile { get { return m_oProfile; } }

		/// <summary>
		/// Registrovaný prohlížeč uživatele.
		/// </summary>
		public IOAuthUserAgent UserAgent
		{
			get { return (IOAuthUserAgent)GComponentCatalog.CreateObject(typeof(IOAuthUserAgent), null); }
		}

		/// <summary>
		/// Počká na přesměrování banky po podpisu dávky; odmítnutý podpis je chyba.
		/// </summary>
		public void CallPaymentAuthorization()
		{
			Uri back = UserAgent.WaitForRedirect(new Uri(Profile.RedirectUrl));
			if (HttpUtility.ParseQueryString(back.Query)["result"] != "signed")
				throw new GException(21000017, typeof(CSASBankAuthorizationWinApplication).Assembly, back.Query);
		}
	}

	/// <summary>
	/// Chybová odpověď externího API (problem JSON).
	/// </summary>
	public class GExternalApiException : GException
	{
		private readonly JObject m_oProblem;

		public GExternalApiException(int number, Assembly assembly, JObject problem)
			: base(number, assembly, problem.ToString(Newtonsoft.Json.Formatting.None))
		{
			m_oProblem = problem;
		}

		public JObject Problem { get { return m_oProblem; } }
	}
}

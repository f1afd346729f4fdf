/*
 * Exposes six operations of a bank gateway JSON API, each reading an optional JSON request file,
 * posting it to the profile's API URL under the operation name and writing the reply to
 * outputPath. Every call builds a new CSASBankProfile from the ixs value and a new HttpClient. It
 * then gets a new bearer token through an OAuth authorization-code exchange: a browser is opened
 * through IOAuthUserAgent and the code from the redirect is traded for the token. A failed API
 * reply raises GExternalApiException carrying the parsed reply, and a failed token step raises
 * GException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.Interface;
using Telvovio.Support.Auth;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Aplikační logika bankovní brány CSAS: token OAuth (authorization code) a volání operací API s JSON.
	/// </summary>
	public class GBankGateway : GAppLogic, IGBankGateway
	{
		public GBankGateway(GUserProcess userProcess) : base(userProcess) { }

		public void GetAccountStatements(String ixsOap, String inputPath, String debugDir, String outputPath)
		{
			Call(ixsOap, "GetAccountStatements", Input(inputPath), debugDir, outputPath);
		}

		public void GetAccountBalance(String ixsOap, String inputPath, String debugDir, String outputPath)
		{
			Call(ixsOap, "GetAccountBalance", Input(inputPath), debugDir, outputPath);
		}

		public void CreatePayBatch(String ixsOap, String inputPath, String debugDir, string outputPath)
		{
			Call(ixsOap, "CreatePayBatch", Input(inputPath), debugDir, outputPath);
		}

		public void AuthorizePayBatch(String ixsOap, String inputPath, String debugDir, string outputPath, Uri callbackUri, out string browserUrl)
		{
			JObject input = Input(inputPath);
			// This overwrites any callbackUri already in the input file; a null callbackUri throws
			// before any request is made.
			input["callbackUri"] = callbackUri.AbsoluteUri;
			// A reply without signUrl leaves browserUrl null rather than failing.
			browserUrl = (string)Call(ixsOap, "AuthorizePayBatch", input, debugDir, outputPath)["signUrl"];
		}

		public void StatusPayBatch(String ixsOap, String inputPath, String debugDir, string outputPath)
		{
			Call(ixsOap, "StatusPayBatch", Input(inputPath), debugDir, outputPath);
		}

		public void PayCapabilities(String ixsOap, String inputPath, String debugDir, string outputPath)
		{
			Call(ixsOap, "PayCapabilities", Input(inputPath), debugDir, outputPath);
		}

		private static JObject Input(string inputPath)
		{
			// A null or blank path posts an empty object "{}"; file content that is not a JSON
			// object makes JObject.Parse throw.
			return String.IsNullOrWhiteSpace(inputPath) ? new JObject() : JObject.Parse(File.ReadAllText(inputPath));
		}

		/// <summary>
		/// Zavolá operaci API a odpověď zapíše do outputPath; chybová odpověď vyhodí GExternalApiException.
		/// </summary>
		private JObject Call(string ixs, string operation, JObject input, string debugDir, string outputPath)
		{
			CSASBankProfile profile = new CSASBankProfile(ixs);
			using (HttpClient client = new HttpClient())
			{
				// The token is fetched before the API post, so each operation repeats the whole
				// browser consent and code exchange.
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GetAccessToken(profile, client));
				bool success;
				// Trailing slashes are trimmed so that an ApiUrl ending "api/" and one ending
				// "api" both give "api/GetAccountBalance".
				string answer = Post(client, profile.ApiUrl.TrimEnd('/') + "/" + operation, new StringContent(input.ToString(), Encoding.UTF8, "application/json"), debugDir, operation, out success);
				if (!success)
					throw new GExternalApiException(21000018, ThisAssembly, JObject.Parse(answer));
				File.WriteAllText(outputPath, answer);
				// The reply is parsed after it is written, so a success reply that is not a JSON
				// object is saved and then throws.
				return JObject.Parse(answer);
			}
		}

		/// <summary>
		/// Získá přístupový token: souhlas uživatele v prohlížeči, pak výměna kódu za token.
		/// </summary>
		private string GetAccessToken(CSASBankProfile profile, HttpClient client)
		{
			IOAuthUserAgent userAgent = (IOAuthUserAgent)UserProcess.CreateObject(typeof(IOAuthUserAgent));
			// 32 hex digits without dashes; it is compared with the state in the redirect so that
			// a redirect for another request is rejected.
			string state = Guid.NewGuid().ToString("N");
			// The query starts with '?', so AuthorizeUrl must not carry a query of its own.
			userAgent.StartBrowser(new Uri(profile.AuthorizeUrl + "?response_type=code&client_id=" + Uri.EscapeDataString(profile.ClientId)
				+ "&redirect_uri=" + Uri.EscapeDataString(profile.RedirectUrl) + "&state=" + state));
			NameValueCollection back = HttpUtility.ParseQueryString(userAgent.WaitForRedirect(new Uri(profile.RedirectUrl)).Query);
			// A wrong or missing state, or a missing code, aborts with the whole returned query in
			// the exception.
			if (back["state"] != state || String.IsNullOrEmpty(back["code"]))
				throw new GException(21000019, ThisAssembly, back.ToString());

			// redirect_uri repeats the value sent to the authorize URL in the token exchange.
			Dictionary<string, string> form = new Dictionary<string, string>
			{
				{ "grant_type", "authorization_code" }, { "code", back["code"] }, { "redirect_uri", profile.RedirectUrl },
				{ "client_id", profile.ClientId }, { "client_secret", profile.ClientSecret }
			};
			bool success;
			string answer = Post(client, profile.TokenUrl, new FormUrlEncodedContent(form), null, null, out success);
			if (!success)
				throw new GException(21000020, ThisAssembly, answer);
			// A reply without access_token yields a null token, which is then sent as the bearer
			// value.
			return (string)JObject.Parse(answer)["access_token"];
		}
	}
}

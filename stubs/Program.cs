// Náhradní vnější servery (stand-in) pro Telvovio na http://localhost:5090, jedna cesta na server:
// /mpd výměna dávek MPD, /login přihlašovací služba, /rss spisová služba, /abok banka ABO-K,
// /csas banka CSAS s OAuth, /databanking služba Databanking. Stav drží v paměti (MPD ve složce).
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace Telvovio.Stubs
{
	public static class StubServer
	{
		public static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

		public static void Main(string[] args)
		{
			Start(args.Length > 0 ? args[0] : "http://localhost:5090", Path.Combine(Path.GetTempPath(), "telvovio-mpd")).WaitForShutdown();
		}

		/// <summary>
		/// Spustí všechny náhradní servery na adrese url; dávky MPD drží ve složce mpdDir.
		/// </summary>
		public static WebApplication Start(string url, string mpdDir)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url).ConfigureKestrel(o => o.AllowSynchronousIO = true);
			WebApplication app = builder.Build();
			MapSoap(app, "/mpd", new Mpd(mpdDir).Handle);
			MapSoap(app, "/login", Login.Handle);
			MapSoap(app, "/rss", new Rss().Handle);
			Abok.Map(app);
			Csas.Map(app);
			Databanking.Map(app);
			app.Start();
			return app;
		}

		public static IResult Json(JsonNode node, int status = 200)
		{
			return Results.Text(node.ToJsonString(), status < 400 ? "application/json" : "application/problem+json", Encoding.UTF8, status);
		}

		/// <summary>
		/// SOAP služba: první prvek těla předá obsluze, její výjimku vrátí jako SOAP fault.
		/// </summary>
		private static void MapSoap(WebApplication app, string path, Func<XElement, XElement> handler)
		{
			app.MapPost(path, (HttpRequest request) =>
			{
				XElement answer;
				int status = 200;
				try
				{
					answer = handler(XDocument.Load(request.Body).Root.Element(SoapNs + "Body").Elements().First());
				}
				catch (Exception exc)
				{
					status = 500;
					answer = new XElement(SoapNs + "Fault", new XElement("faultcode", "Server"), new XElement("faultstring", exc.Message));
				}
				XElement envelope = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs), new XElement(SoapNs + "Body", answer));
				return Results.Text(envelope.ToString(), "text/xml", Encoding.UTF8, status);
			});
		}
	}
}

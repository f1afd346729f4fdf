// Náhrada banky ABO-K (stand-in): POST XML na /abok, kořen je operace (LoadDavka, GetProtokol, GetVypis)
// s atributy klient, datum, cislo. Řádek dávky: "účet;kód banky;částka;variabilní symbol", kde účet je
// [předčíslí-]číslo (2 až 10 číslic), kód banky 4 číslice, částka kladná s desetinnou tečkou, VS nejvýše 10 číslic.
// Dobré řádky zaúčtuje na den dávky; chyba je odpověď <Fault> se stavem 400.
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Telvovio.Stubs
{
	public static class Abok
	{
		private static readonly XNamespace Ns = "urn:telvovio:abok";
		private static readonly Dictionary<string, (List<string> Dobre, List<(int Radek, string Chyba)> Chyby)> Davky = new();

		public static void Map(WebApplication app)
		{
			app.MapPost("/abok", (HttpRequest request) =>
			{
				try
				{
					lock (Davky)
						return Results.Text(Handle(XDocument.Load(request.Body).Root).ToString(), "text/xml", Encoding.UTF8);
				}
				catch (Exception exc)
				{
					return Results.Text(new XElement(Ns + "Fault", exc.Message).ToString(), "text/xml", Encoding.UTF8, 400);
				}
			});
		}

		private static XElement Handle(XElement request)
		{
			string den = (string)request.Attribute("klient") + "|" + (string)request.Attribute("datum") + "|";
			string key = den + (string)request.Attribute("cislo");
			switch (request.Name.LocalName)
			{
				case "LoadDavka":
					if (!request.Elements(Ns + "Podpis").Any(p => p.Value.Length > 0))
						throw new InvalidOperationException("Dávka není podepsána");
					var davka = (Dobre: new List<string>(), Chyby: new List<(int, string)>());
					string[] radky = Encoding.UTF8.GetString(Convert.FromBase64String((string)request.Element(Ns + "Davka"))).Split('\n');
					for (int i = 0; i < radky.Length; i++)
					{
						string radek = radky[i].Trim(), chyba = Check(radek);
						if (radek.Length == 0)
							continue;
						if (chyba == null)
							davka.Dobre.Add(radek);
						else
							davka.Chyby.Add((i + 1, chyba));
					}
					Davky[key] = davka;
					return new XElement(Ns + "Vysledek", "Dávka " + key + " přijata: zaúčtováno " + davka.Dobre.Count + ", chybných " + davka.Chyby.Count);
				case "GetProtokol":
					if (!Davky.ContainsKey(key))
						throw new InvalidOperationException("Dávka " + key + " neexistuje");
					var d = Davky[key];
					string stav = d.Chyby.Count == 0 ? "PRIJATA" : d.Dobre.Count == 0 ? "ODMITNUTA" : "CASTECNE_PRIJATA";
					return new XElement(Ns + "Protokol", new XAttribute("stav", stav),
						new XElement(Ns + "Text", "Dávka " + key + ": " + stav + ", zaúčtováno " + d.Dobre.Count + ", chybných " + d.Chyby.Count),
						d.Chyby.Select(c => new XElement(Ns + "Chyba", new XAttribute("radek", c.Radek), c.Chyba)));
				case "GetVypis":
					List<string> platby = Davky.Where(p => p.Key.StartsWith(den)).SelectMany(p => p.Value.Dobre).ToList();
					return new XElement(Ns + "Vypis", new XAttribute("znacka", den.Replace('|', '-') + platby.Count), String.Join("\n", platby));
				default:
					throw new InvalidOperationException("Neznámý požadavek " + request.Name);
			}
		}

		private static string Check(string radek)
		{
			string[] pole = radek.Split(';');
			decimal castka;
			return pole.Length != 4 ? "Řádek nemá 4 pole"
				: !Regex.IsMatch(pole[0], @"^(\d{1,6}-)?\d{2,10}$") ? "Neplatný účet"
				: !Regex.IsMatch(pole[1], @"^\d{4}$") ? "Neplatný kód banky"
				: !decimal.TryParse(pole[2], System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out castka) || castka <= 0 ? "Neplatná částka"
				: !Regex.IsMatch(pole[3], @"^\d{0,10}$") ? "Neplatný variabilní symbol" : null;
		}
	}
}

// Náhrada serveru výměny dávek MPD (SOAP, stand-in): dávky drží jako soubory <složka>/<Adresar>/<Nazev>.
// Seznam vrací dávky v Adresar/Licence a při Sdilene-davky=true i dávky přímo v Adresar.
using System.Xml.Linq;

namespace Telvovio.Stubs
{
	public class Mpd
	{
		private readonly string m_sRoot;

		public Mpd(string root)
		{
			m_sRoot = root;
			Directory.CreateDirectory(root);
		}

		public XElement Handle(XElement request)
		{
			XNamespace ns = request.Name.Namespace;
			XElement davka = request.Element(ns + "Davka");
			Func<string, string> value = name => davka == null ? "" : ((string)davka.Element(ns + name) ?? "");
			string dir = Path.Combine(m_sRoot, value("Adresar"));
			string file = Path.Combine(dir, Path.GetFileName(value("Nazev")));
			XElement response = new XElement(ns + (request.Name.LocalName + "Response"));
			lock (this)
			{
				if ((request.Name.LocalName == "Stazeni-davky" || request.Name.LocalName == "Vymazani-davky") && !File.Exists(file))
					throw new FileNotFoundException("Dávka " + value("Nazev") + " neexistuje");
				switch (request.Name.LocalName)
				{
					case "Ulozeni-davky":
						Directory.CreateDirectory(dir);
						File.WriteAllBytes(file, Convert.FromBase64String(value("Data")));
						break;
					case "Stazeni-davky":
						response.Add(new XElement(ns + "Davka", new XElement(ns + "Nazev", value("Nazev")), new XElement(ns + "Data", Convert.ToBase64String(File.ReadAllBytes(file)))));
						break;
					case "Vymazani-davky":
						File.Delete(file);
						break;
					case "Seznam-davek":
						IEnumerable<string> files = Files(Path.Combine(dir, value("Licence")));
						if (value("Sdilene-davky") == "true")
							files = files.Concat(Files(dir));
						foreach (string name in files)
							response.Add(new XElement(ns + "Seznam-davek", new XElement(ns + "Nazev", name)));
						break;
					case "Ws-info":
						response.Add(new XElement(ns + "Davek", Directory.GetFiles(m_sRoot, "*", SearchOption.AllDirectories).Length));
						break;
					default:
						throw new InvalidOperationException("Neznámý požadavek " + request.Name);
				}
			}
			return response;
		}

		private static IEnumerable<string> Files(string dir)
		{
			return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n) : Enumerable.Empty<string>();
		}
	}
}

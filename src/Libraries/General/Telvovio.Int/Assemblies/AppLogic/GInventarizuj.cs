using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.Interface;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Aplikační logika inventarizace PDP: export seznamu k zápisu skutečného stavu a import cen.
	/// </summary>
	public class GInventarizuj : GAppLogic, IGInventarizuj
	{
		/// <summary>
		/// Seznam inventárních čísel v pracovním adresáři.
		/// </summary>
		public const string SeznamFile = "inventura.txt";

		/// <summary>
		/// Soubor pro archivaci importovaných řádků v pracovním adresáři.
		/// </summary>
		public const string ArchivFile = "inventura-archiv.csv";

		public GInventarizuj(GUserProcess userProcess) : base(userProcess) { }

		/// <summary>
		/// Zapíše do CSV řádky "číslo;název;" pro PDP ze seznamu, které jsou v registru.
		/// </summary>
		public void Export(string inputPath, string outputPath)
		{
			string seznam = Path.Combine(inputPath, SeznamFile);
			if (!File.Exists(seznam))
				throw new GException(23200063, ThisAssembly, seznam);

			StringBuilder csv = new StringBuilder();
			foreach (string radek in File.ReadAllLines(seznam))
			{
				string cislo = radek.Trim();
				string nazev = cislo.Length == 0 ? null : Scalar("SELECT nazev FROM int_pdp WHERE inv_cislo = $1", cislo) as string;
				if (nazev != null)
					csv.AppendLine(cislo + ";" + nazev + ";");
			}
			File.WriteAllText(outputPath, csv.ToString());
		}

		/// <summary>
		/// Importuje řádky s cenou známých PDP do registru a archivu; ostatní řádky vrátí do CSV.
		/// </summary>
		public void Import(string inputPath, string outputPath)
		{
			StringBuilder archiv = new StringBuilder();
			List<string> zbytek = new List<string>();
			foreach (string radek in File.ReadAllLines(inputPath))
			{
				string[] pole = radek.Split(';');
				decimal cena;
				if (pole.Length > 2
					&& decimal.TryParse(pole[2].Trim().Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out cena)
					&& Execute("UPDATE int_pdp SET cena = $2, dat_inv = current_date WHERE inv_cislo = $1", pole[0].Trim(), cena) > 0)
					archiv.AppendLine(radek);
				else if (radek.Trim().Length > 0)
					zbytek.Add(radek);
			}
			File.AppendAllText(Path.Combine(outputPath, ArchivFile), archiv.ToString());
			File.WriteAllLines(inputPath, zbytek);
		}
	}
}

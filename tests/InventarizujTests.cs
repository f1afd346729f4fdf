/*
 * Tests the inventory export and import of GInventarizujUserProcess on int_pdp rows inserted for
 * this run. Export reads inventory numbers from inventura.txt in the given folder and writes
 * number, name and an empty price per known number to the CSV; import stores priced lines with
 * today's date, moves them to inventura-archiv.csv and leaves the rest in the CSV.
 */
using System.IO;
using Telvovio.General;
using Telvovio.Int.Client;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class InventarizujTests
	{
		[Fact]
		public void ExportThenImportPricedLines()
		{
			string known = "K" + Run, other = "O" + Run, dir = TempDir(), csv = Path.Combine(dir, "pdp.csv");
			Sql("INSERT INTO int_pdp (inv_cislo, nazev) VALUES ($1, 'Stul'), ($2, 'Zidle')", known, other);
			// Without inventura.txt in the folder the export fails with 23200063.
			Assert.Equal(23200063, Assert.Throws<GException>(() => GInventarizujUserProcess.Export(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, dir, csv)).Number);

			// The blank line and the unknown number NEZNAME are left out of the CSV; the other
			// lines keep their file order.
			File.WriteAllText(Path.Combine(dir, "inventura.txt"), known + "\n\nNEZNAME\n" + other + "\n");
			GInventarizujUserProcess.Export(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, dir, csv);
			Assert.Equal(new[] { known + ";Stul;", other + ";Zidle;" }, File.ReadAllLines(csv));

			// Prices use a decimal comma, so 125,50 is stored as 125.50; the unpriced line leaves
			// cena null and stays in the CSV with the unknown one.
			File.WriteAllLines(csv, new[] { known + ";Stul;125,50", other + ";Zidle;", "NEZNAME;X;10" });
			GInventarizujUserProcess.Import(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, csv, dir);
			Assert.Equal(125.50m, Sql("SELECT cena FROM int_pdp WHERE inv_cislo = $1 AND dat_inv = current_date", known));
			Assert.Equal(System.DBNull.Value, Sql("SELECT cena FROM int_pdp WHERE inv_cislo = $1", other));
			Assert.Equal(new[] { known + ";Stul;125,50" }, File.ReadAllLines(Path.Combine(dir, "inventura-archiv.csv")));
			Assert.Equal(new[] { other + ";Zidle;", "NEZNAME;X;10" }, File.ReadAllLines(csv));
		}
	}
}

/*
 * Tests GWsRssClientUserProcess.GetCjForIxp, which finds the RSS service of an external system
 * through its int_ixs row and asks it for the next case number, logging each call. The /rss stub
 * keeps its counters across tests, so the test only checks that two calls in a row differ by one
 * and carry the current year.
 */
using System;
using System.IO;
using Telvovio.General;
using Telvovio.Int.Client;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class RssTests
	{
		private static void GetCj(string ixp, string log, out int rss, out int porCislo, out int rok)
		{
			string den;
			new GWsRssClientUserProcess().GetCjForIxp(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, ixp, log, out rss, out porCislo, out rok, out den);
		}

		[Fact]
		public void ConsecutiveNumbersAreLoggedAndUnknownIxsFails()
		{
			string ixs = "R" + Run.Substring(Run.Length - 8), log = Path.Combine(TempDir(), "rss.log");
			Sql("INSERT INTO int_ixs (ixs, url) VALUES ($1, $2)", ixs, StubsAddress + "/rss");
			int rss1, por1, rok1, rss2, por2, rok2;
			GetCj(ixs, log, out rss1, out por1, out rok1);
			GetCj(ixs, log, out rss2, out por2, out rok2);
			Assert.Equal((rss1 + 1, por1 + 1, DateTime.Today.Year, DateTime.Today.Year), (rss2, por2, rok1, rok2));
			// The log file is new for this test, so it holds one line per call.
			Assert.Equal(2, File.ReadAllLines(log).Length);

			// An ixp with no int_ixs row fails with 24500003 and a message naming it.
			GException exc = Assert.Throws<GException>(() => GetCj("NEZNAMY", log, out rss1, out por1, out rok1));
			Assert.Equal(24500003, exc.Number);
			Assert.Contains("NEZNAMY neexistuje", exc.Message);
		}
	}
}

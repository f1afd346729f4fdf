/*
 * Drives the ABO-K client calls of GAbokUserProcess and GAbok against the /abok stub server and
 * checks what they return, throw or write to disk. Each test loads batches under a fresh client id
 * and then asks for the protocol and statement of the same batch number, so the load must come
 * first and the later checks depend on what it stored. Input and output files live in a per-test
 * temporary folder.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.Int.Client;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class AbokTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder and a
		/// client id that no other test or run has used, which keeps batches held by the stub
		/// server out of its answers.
		/// </summary>
		private readonly string m_sUrl = StubsAddress + "/abok", m_sDir = TempDir(), m_sKlient = "K" + Guid.NewGuid().ToString("N");

		/// <summary>
		/// Writes the text and returns the full path; called with empty text it only makes sure an
		/// output file exists before the client writes into it.
		/// </summary>
		private string Soubor(string name, string text)
		{
			File.WriteAllText(Path.Combine(m_sDir, name), text);
			return Path.Combine(m_sDir, name);
		}

		[Fact]
		public void LoadDavkaProtokolVypis()
		{
			// The second batch line carries bank code 08, which is refused, so only one of the two
			// lines is posted and row 2 shows up as the error in the protocol.
			string davka = Soubor("davka.txt", "19-2000145399;0800;1500.50;2026001\n123;08;-5;1\n"), podpis = Soubor("podpis1.sig", "podpis"), debug = TempDir(), result, stav;
			int chyb;
			new GAbokUserProcess().LoadDavka(m_sUrl, null, null, null, null, null, debug, m_sKlient, Datum, 1, davka, podpis, null, out result);
			Assert.Contains("zaúčtováno 1, chybných 1", result);
			// Passing a debug folder makes the client save the request and response XML there.
			Assert.True(File.Exists(Path.Combine(debug, "LoadDavka.request.xml")) && File.Exists(Path.Combine(debug, "LoadDavka.response.xml")));

			// Asks for batch 1 loaded above; with one of its two lines refused the state is
			// CASTECNE_PRIJATA and the error count is 1.
			new GAbokUserProcess().GetProtokol(m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, 1, Soubor("p.txt", ""), Soubor("p.csv", ""), out stav, out chyb);
			Assert.Equal(("CASTECNE_PRIJATA", 1), (stav, chyb));
			Assert.Equal(new[] { "radek;chyba", "2;Neplatný kód banky" }, File.ReadAllLines(Path.Combine(m_sDir, "p.csv")));

			// The statement holds only the accepted line, and its mark is the client id, the date
			// and 1 joined by hyphens.
			new GAbokUserProcess().GetVypis(m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, "D", Soubor("v.txt", ""), Soubor("v.zn", ""));
			Assert.Equal("19-2000145399;0800;1500.50;2026001", File.ReadAllText(Path.Combine(m_sDir, "v.txt")));
			Assert.Equal(m_sKlient + "-" + Datum + "-1", File.ReadAllText(Path.Combine(m_sDir, "v.zn")));
		}

		[Fact]
		public void UnsignedAndUnknownBatchFailAndLoginFormWorks()
		{
			string davka = Soubor("davka.txt", "2000145399;0800;10;1\n"), result, stav;
			int chyb;
			// An empty signature path makes loading refuse the batch as unsigned, and asking for
			// the protocol of batch 2 then fails as well.
			Assert.Contains("není podepsána", Assert.ThrowsAny<GException>(() => new GAbokUserProcess().LoadDavka(m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, 2, davka, "", "", out result)).Message);
			Assert.ThrowsAny<GException>(() => new GAbokUserProcess().GetProtokol(m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, 2, Soubor("p.txt", ""), Soubor("p.csv", ""), out stav, out chyb));

			// The variants ending in 2 take the login arguments first; batch 3 has one valid line,
			// so its protocol is PRIJATA with no errors.
			GAbokUserProcess.LoadDavka2(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, 3, davka, Soubor("s.sig", "x"), null, out result);
			GAbokUserProcess.GetProtokol2(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, 3, Soubor("p.txt", ""), Soubor("p.csv", ""), out stav, out chyb);
			Assert.Equal(("PRIJATA", 0), (stav, chyb));
			// The login date "x" is not a date, so GetVypis2 throws GArgumentException 23200037.
			Assert.Equal(23200037, Assert.Throws<GArgumentException>(() => GAbokUserProcess.GetVypis2(Faze, User, Licence, 1, "x", Profile, LoginDb, PasswordDb, m_sUrl, null, null, null, null, null, null, m_sKlient, Datum, "D", "v", "z")).Number);
		}

		[Fact]
		public void InvokeAbokWebServiceAIBReturnsBankAnswer()
		{
			GGenericUserProcess uProc = new GGenericUserProcess();
			// InvokeAbokWebServiceAIB is called here on a process initialized as unauthorized,
			// without a database login.
			uProc.InitializeAsUnauthorizedWin32Application();
			XmlDocument request = new XmlDocument();
			request.LoadXml("<GetVypis xmlns='urn:telvovio:abok' klient='" + m_sKlient + "X' datum='2026-01-01' />");
			XmlElement answer = new GAbok(uProc).InvokeAbokWebServiceAIB(m_sUrl, null, null, request.DocumentElement, SecurityProtocolType.Tls12);
			// The client id with X appended has no batch loaded, and the mark in the answer ends
			// in -0 where the first test's ends in -1.
			Assert.Equal(("Vypis", m_sKlient + "X-2026-01-01-0"), (answer.LocalName, answer.GetAttribute("znacka")));
		}
	}
}

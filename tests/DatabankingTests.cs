/*
 * Tests GDatabankingUserProcess against the /databanking stub: payment orders are inserted
 * straight into db_prikaz, sent by the client, and then request status, statements and balances
 * are fetched and checked in the database. Order, Send and Status share a random 12-character ICO
 * that also serves as the account number, so rows of different tests and runs stay apart. Status
 * reads the newest request id that sending wrote into db_prikaz, so it must follow Send.
 */
using System;
using System.IO;
using Telvovio.Int.Client;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class DatabankingTests
	{
		/// <summary>
		/// The ICO is 12 hex characters of a new GUID; today's date is used as both ends of the
		/// statement period.
		/// </summary>
		private readonly string m_sIco = Guid.NewGuid().ToString("N").Substring(0, 12), m_sUrl = StubsAddress + "/databanking", m_sToday = DateTime.Today.ToString("yyyy-MM-dd");
		private readonly GDatabankingUserProcess m_oProcess = new GDatabankingUserProcess();

		private void Order(bool zahranicni, string iban, decimal castka)
		{
			// $1 fills both ico and the own account bu_vl, which is why later queries match ucet
			// against the ICO; year 2026, S1, U1 and bank 0800 match what Send passes.
			Sql("INSERT INTO db_prikaz (rok, ico, ucs, uus, bu_vl, sk_vl, zahranicni, ucet, banka, iban, bic, castka, vs) VALUES (2026, $1, 'S1', 'U1', $1, '0800', $2, '2222', '0100', $3, 'GIBACZPX', $4, '77')",
				m_sIco, zahranicni, iban, castka);
		}

		private void Send(bool zahranicni, int maxOrders)
		{
			// The flag picks the foreign or the domestic order call; maxOrders caps how many
			// pending orders one call sends.
			if (zahranicni)
				m_oProcess.CreateCleanPaymentOrders(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, 2026, m_sIco, "S1", "U1", "0800", maxOrders, m_sUrl, null);
			else
				m_oProcess.CreateDomesticPaymentOrders(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, 2026, m_sIco, "S1", "U1", "0800", maxOrders, m_sUrl, null);
		}

		private (string, int, string) Status(bool zahranicni)
		{
			string timestamp, status, errorMsg;
			// max(id_pozadavku) picks the request id of the latest send for this ICO and kind; if
			// nothing was sent it is null and the cast to int throws.
			int errorCode, requestId = (int)Sql("SELECT max(id_pozadavku) FROM db_prikaz WHERE ico = $1 AND zahranicni = $2", m_sIco, zahranicni);
			m_oProcess.GetRequestStatus(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, requestId, "RC", m_sIco, m_sUrl, null, out timestamp, out status, out errorCode, out errorMsg);
			return (status, errorCode, errorMsg);
		}

		[Fact]
		public void OrdersSentMarkedAndStatusAnswered()
		{
			Order(false, null, 100);
			Order(false, null, 200);
			Order(false, null, 300);
			// Three orders with a limit of 2: exactly two rows become odeslan with a request id.
			Send(false, 2);
			Assert.Equal(2L, Sql("SELECT count(*) FROM db_prikaz WHERE ico = $1 AND stav = 'odeslan' AND id_pozadavku IS NOT NULL", m_sIco));
			Assert.Equal(("accepted", 0, ""), Status(false));

			// A foreign order without IBAN gets a request id, but its status comes back refused
			// with code 1 and a message naming IBAN.
			Order(true, null, 50);
			Send(true, 10);
			(string status, int code, string message) = Status(true);
			Assert.Equal(("refused", 1), (status, code));
			Assert.Contains("IBAN", message);
		}

		[Fact]
		public void StatementsStoredOnceAndBalancesReplaced()
		{
			string debug = TempDir();
			Order(false, null, 100);
			Send(false, 10);
			// Fetching the same day twice must not store the movement twice: only one -100 row
			// exists afterwards, and the saved response shows an empty movements list.
			for (int i = 0; i < 2; i++)
				m_oProcess.GetAccountStatements(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, 2026, m_sIco, "S1", "U1", m_sIco, "0800", m_sToday, m_sToday, true, m_sUrl, debug);
			Assert.Equal(1L, Sql("SELECT count(*) FROM db_pohyb WHERE ico = $1 AND castka = -100", m_sIco));
			Assert.Contains("\"movements\":[]", File.ReadAllText(Path.Combine(debug, "statements.response.txt")));

			m_oProcess.GetAccountBalances(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, "RC", m_sIco, m_sUrl, null);
			Order(false, null, 50);
			Send(false, 10);
			m_oProcess.GetAccountBalances(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, "RC", m_sIco, m_sUrl, null);
			// After the second fetch today's balance is -100 - 50 = -150, the sum of both sent
			// orders.
			Assert.Equal(-150m, Sql("SELECT zustatek FROM db_zustatek WHERE ico = $1 AND ucet = $1 AND datum = current_date", m_sIco));
		}
	}
}

/*
 * Checks the bank gateway calls of GBankGatewayUserProcess against the CSAS stub server; each call
 * reads a JSON request from a file and writes its JSON answer to another. The Call helper runs one
 * such call with the shared test login and parses its output, so a test is a chain of calls where
 * the batch id returned by the first feeds the next ones. A fresh account id per test keeps
 * balances and statements of other tests apart.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Telvovio.Int.Client;
using Telvovio.Support.Auth;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class BankGatewayTests
	{
		private readonly string m_sDir = TempDir(), m_sAccount = "CZ" + System.Guid.NewGuid().ToString("N");

		private delegate void CallTarget(string faze, string user, string licence, int logPorCislo, string datumPrihlaseni, string profile,
			string loginDb, string passwordDb, string ixsOap, string inputPath, string debugDir, string outputPath);

		/// <summary>
		/// The targets take no URL, so reading StubsAddress here only starts the stub servers on
		/// first use; CSAS goes in as the ixsOap argument and in.json is overwritten on each call.
		/// </summary>
		private JObject Call(CallTarget callTarget, string input, string debugDir = null)
		{
			Assert.NotNull(StubsAddress);
			File.WriteAllText(Path.Combine(m_sDir, "in.json"), input);
			callTarget(Faze, User, Licence, 1, Datum, Profile, LoginDb, PasswordDb, "CSAS", Path.Combine(m_sDir, "in.json"), debugDir, Path.Combine(m_sDir, "out.json"));
			return JObject.Parse(File.ReadAllText(Path.Combine(m_sDir, "out.json")));
		}

		[Fact]
		public void CreateAuthorizeStatusBalanceStatementsCapabilities()
		{
			JObject batch = Call(GBankGatewayUserProcess.CreatePayBatch, "{'accountId':'" + m_sAccount + "','payments':[{'account':'B1','amount':100.5},{'account':'B2','amount':20}]}");
			Assert.Equal("created", (string)batch["state"]);
			// The batch id is copied as raw JSON into the request of the following calls.
			string id = "{'batchId':" + batch["batchId"] + "}";
			Call(GBankGatewayUserProcess.AuthorizePayBatch, id);
			Assert.Equal("authorized", (string)Call(GBankGatewayUserProcess.StatusPayBatch, id)["state"]);
			// The two authorized payments give -(100.5 + 20) = -120.5 as balance and two statement
			// transactions.
			Assert.Equal(-120.5m, (decimal)Call(GBankGatewayUserProcess.GetAccountBalance, "{'accountId':'" + m_sAccount + "'}")["balance"]);
			Assert.Equal(2, Call(GBankGatewayUserProcess.GetAccountStatements, "{'accountId':'" + m_sAccount + "'}")["transactions"].Count());
			Assert.Contains("CreatePayBatch", Call(GBankGatewayUserProcess.PayCapabilities, "{}")["operations"].ToString());
		}

		[Fact]
		public void BadPaymentThrowsAndLeavesProblemJson()
		{
			string debug = TempDir();
			// A negative amount makes the call throw GExternalApiException 21000018, and the error
			// answer is left in problem.json in the debug folder; payments are numbered from 1 in
			// its message.
			GExternalApiException exc = Assert.Throws<GExternalApiException>(() => Call(GBankGatewayUserProcess.CreatePayBatch, "{'accountId':'" + m_sAccount + "','payments':[{'account':'B1','amount':-1}]}", debug));
			Assert.Equal(21000018, exc.Number);
			Assert.Contains("Platba 1: částka musí být kladná", File.ReadAllText(Path.Combine(debug, "problem.json")));
		}
	}
}

/*
 * Moves data between a Databanking JSON service at a caller-supplied URL and PostgreSQL tables.
 * Statements and balances go from the service into db_pohyb and db_zustatek. Prepared payment
 * orders go from db_prikaz to the service, and the request id from the reply is written back on
 * the sent rows. GetRequestStatus only relays four reply fields. All traffic goes through the
 * static Call, which posts JSON to url/operation, throws GException on failure and parses the
 * reply without turning date strings into dates.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.Interface;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Aplikační logika služby Databanking: výpisy a zůstatky do databáze, platební příkazy do služby.
	/// </summary>
	public class GDatabanking : GAppLogic, IGDatabanking
	{
		public GDatabanking(GUserProcess userProcess) : base(userProcess) { }

		public void GetAccountStatements(Int32 rok, String ico, String ucs, String uus, String buVl, String skVl, String datOd, String datDo, Boolean onlyNew, String url, String debugDir)
		{
			JObject request = new JObject { ["account"] = buVl, ["bank"] = skVl, ["from"] = datOd, ["to"] = datDo, ["onlyNew"] = onlyNew };
			// ON CONFLICT (id) DO NOTHING makes a repeated download skip movements already stored
			// instead of failing, and it leaves stored rows unchanged. The VALUES list is
			// positional, so it follows the table's column order.
			foreach (JToken m in Call(url, "statements", request, debugDir)["movements"])
				Execute("INSERT INTO db_pohyb VALUES ($1, $2, $3, $4, $5, $6, $7, $8::date, $9, $10, $11, $12) ON CONFLICT (id) DO NOTHING",
					(string)m["id"], rok, ico, ucs, uus, buVl, skVl, (string)m["date"], (decimal)m["amount"], (string)m["vs"], (string)m["counterAccount"], (string)m["text"]);
		}

		public void GetAccountBalances(String rc, String ico, String url, String debugDir)
		{
			// An upsert keyed on account, bank and date: loading the same day again replaces only
			// zustatek.
			foreach (JToken b in Call(url, "balances", new JObject { ["rc"] = rc, ["ico"] = ico }, debugDir)["balances"])
				Execute("INSERT INTO db_zustatek VALUES ($1, $2, $3, $4, $5::date, $6) ON CONFLICT (rc, ico, ucet, sk, datum) DO UPDATE SET zustatek = excluded.zustatek",
					rc, ico, (string)b["account"], (string)b["bank"], (string)b["date"], (decimal)b["balance"]);
		}

		public void CreateDomesticPaymentOrders(Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir)
		{
			// The flag selects rows with zahranicni = false and sends type "domestic"; the clean
			// variant below uses true and "clean".
			SendOrders(rok, ico, ucs, uus, skVl, maxOrders, url, debugDir, false);
		}

		public void CreateCleanPaymentOrders(Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir)
		{
			SendOrders(rok, ico, ucs, uus, skVl, maxOrders, url, debugDir, true);
		}

		public void GetRequestStatus(Int32 requestId, String rc, String ico, String url, String debugDir, out String timestamp, out String status, out Int32 errorCode, out String errorMsg)
		{
			JObject answer = Call(url, "status", new JObject { ["requestId"] = requestId, ["rc"] = rc, ["ico"] = ico }, debugDir);
			timestamp = (string)answer["timestamp"];
			status = (string)answer["status"];
			// Unlike the string fields, a missing errorCode makes this int conversion throw.
			errorCode = (int)answer["errorCode"];
			errorMsg = (string)answer["errorMsg"];
		}

		/// <summary>
		/// Odešle nejvýše maxOrders připravených příkazů v jednom požadavku a označí je jako odeslané s jeho číslem.
		/// </summary>
		private void SendOrders(int rok, string ico, string ucs, string uus, string skVl, int maxOrders, string url, string debugDir, bool zahranicni)
		{
			JArray orders = new JArray();
			// Only rows in state 'pripraven' for this exact year, company and account setting are
			// taken, lowest ids first. For example, maxOrders 50 with 120 ready rows sends 50 now
			// and leaves 70 for later calls.
			using (NpgsqlCommand command = Command("SELECT id, bu_vl, ucet, banka, iban, bic, castka, mena, vs FROM db_prikaz WHERE rok = $1 AND ico = $2 AND ucs = $3 AND uus = $4"
				+ " AND sk_vl = $5 AND zahranicni = $6 AND stav = 'pripraven' ORDER BY id LIMIT $7", rok, ico, ucs, uus, skVl, zahranicni, maxOrders))
			using (NpgsqlDataReader reader = command.ExecuteReader())
				while (reader.Read())
				{
					JObject order = new JObject();
					for (int i = 0; i < reader.FieldCount; i++)
						order[reader.GetName(i)] = reader.IsDBNull(i) ? JValue.CreateNull() : JToken.FromObject(reader.GetValue(i));
					orders.Add(order);
				}
			// With nothing prepared no request is sent.
			if (orders.Count == 0)
				return;

			JObject answer = Call(url, "orders", new JObject { ["ico"] = ico, ["bank"] = skVl, ["type"] = zahranicni ? "clean" : "domestic", ["orders"] = orders }, debugDir);
			// Exactly the ids just sent are marked 'odeslan' with the service's requestId; if Call
			// throws, they stay 'pripraven'.
			Execute("UPDATE db_prikaz SET stav = 'odeslan', id_pozadavku = $1 WHERE id = ANY($2)", (int)answer["requestId"], orders.Select(o => (int)o["id"]).ToArray());
		}

		private static JObject Call(string url, string operation, JObject request, string debugDir)
		{
			using (HttpClient client = new HttpClient())
			{
				bool success;
				string answer = Post(client, url.TrimEnd('/') + "/" + operation, new StringContent(request.ToString(), Encoding.UTF8, "application/json"), debugDir, operation, out success);
				if (!success)
					throw new GException(23200065, ThisAssembly, operation, answer);
				// DateParseHandling.None keeps date fields as the raw strings the inserts cast
				// with ::date; default parsing would turn ISO strings into DateTime, and the later
				// string casts would reformat them.
				return JObject.Load(new JsonTextReader(new StringReader(answer)) { DateParseHandling = DateParseHandling.None });
			}
		}
	}
}

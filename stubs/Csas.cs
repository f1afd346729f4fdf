// Náhrada banky CSAS (stand-in): OAuth /csas/auth (souhlasí hned, přesměruje s kódem a state), /csas/token
// (kontroluje klienta, tajemství a kód), API /csas/api/{operace} (kontroluje token) s dávkami plateb a
// podpisová stránka /csas/sign/{id} (dávku autorizuje, zaúčtuje její platby a přesměruje na callback).
using System.Text.Json.Nodes;

namespace Telvovio.Stubs
{
	public static class Csas
	{
		public const string ClientId = "telvovio", ClientSecret = "telvovio-secret";
		private static readonly string[] Operations = { "CreatePayBatch", "AuthorizePayBatch", "StatusPayBatch", "GetAccountBalance", "GetAccountStatements", "PayCapabilities" };
		private static readonly HashSet<string> Codes = new(), Tokens = new();
		private static readonly List<JsonObject> Batches = new();
		private static readonly List<(string Debit, string Credit, decimal Amount, int Batch)> Booked = new();

		public static void Map(WebApplication app)
		{
			// A code is issued for any redirect_uri and without any response_type check, whereas
			// an OAuth 2.0 authorization server validates both before it redirects.
			app.MapGet("/csas/auth", (HttpRequest r) =>
			{
				if (r.Query["client_id"] != ClientId)
					return Problem(400, "Neznámý klient");
				string code = Guid.NewGuid().ToString("N");
				lock (Batches)
					Codes.Add(code);
				return Results.Redirect(r.Query["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(r.Query["state"].ToString()));
			});
			app.MapPost("/csas/token", (HttpRequest r) =>
			{
				IFormCollection form = r.Form;
				string token = Guid.NewGuid().ToString("N");
				lock (Batches)
				{
					// Neither grant_type nor redirect_uri is checked here, unlike the OAuth 2.0
					// token endpoint, which requires grant_type=authorization_code and the same
					// redirect_uri when the authorize request sent one; each code still works only
					// once, as the standard asks.
					if (form["client_id"] != ClientId || form["client_secret"] != ClientSecret || !Codes.Remove(form["code"].ToString()))
						return Problem(400, "invalid_grant");
					Tokens.Add(token);
				}
				// expires_in announces 300 seconds, yet no token is ever removed from Tokens, so
				// in this stub a token never expires.
				return StubServer.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 300 });
			});
			app.MapPost("/csas/api/{operation}", (HttpRequest r, string operation) =>
			{
				lock (Batches)
					return Tokens.Contains(r.Headers.Authorization.ToString().Replace("Bearer ", "")) ? Api(r, operation, JsonNode.Parse(r.Body).AsObject()) : Problem(401, "Neplatný token");
			});
			app.MapGet("/csas/sign/{id:int}", (int id) =>
			{
				lock (Batches)
				{
					JsonObject batch = Batch(id);
					if (batch == null)
						return Problem(404, "Dávka neexistuje");
					if ((string)batch["state"] == "created")
						foreach (JsonNode p in batch["payments"].AsArray())
							Booked.Add(((string)batch["accountId"], (string)p["account"], (decimal)p["amount"], id));
					batch["state"] = "authorized";
					return Results.Redirect(batch["callbackUri"] + "?batchId=" + id + "&result=signed");
				}
			});
		}

		private static IResult Api(HttpRequest r, string operation, JsonObject input)
		{
			string account = (string)input["accountId"];
			JsonObject batch = input["batchId"] == null ? null : Batch((int)input["batchId"]);
			if (operation.Contains("PayBatch") && operation != "CreatePayBatch" && batch == null)
				return Problem(404, "Dávka neexistuje");
			switch (operation)
			{
				case "CreatePayBatch":
					JsonArray payments = input["payments"]?.AsArray() ?? new JsonArray();
					List<string> errors = new List<string>();
					for (int i = 0; i < payments.Count; i++)
					{
						if (String.IsNullOrEmpty((string)payments[i]["account"]))
							errors.Add("Platba " + (i + 1) + ": chybí účet");
						if (((decimal?)payments[i]["amount"] ?? 0) <= 0)
							errors.Add("Platba " + (i + 1) + ": částka musí být kladná");
					}
					if (String.IsNullOrEmpty(account) || payments.Count == 0)
						errors.Add("Dávka nemá účet nebo platby");
					if (errors.Count > 0)
						return Problem(422, "Neplatné platby", errors);
					Batches.Add(new JsonObject { ["batchId"] = Batches.Count + 1, ["accountId"] = account, ["payments"] = payments.DeepClone(), ["state"] = "created" });
					return State(Batches[^1]);
				case "AuthorizePayBatch":
					batch["callbackUri"] = (string)input["callbackUri"];
					return StubServer.Json(new JsonObject { ["batchId"] = batch["batchId"].DeepClone(), ["signUrl"] = r.Scheme + "://" + r.Host + "/csas/sign/" + batch["batchId"] });
				case "StatusPayBatch":
					return State(batch);
				case "GetAccountBalance":
					return StubServer.Json(new JsonObject { ["accountId"] = account, ["currency"] = "CZK", ["balance"] = Booked.Sum(b => b.Credit == account ? b.Amount : b.Debit == account ? -b.Amount : 0) });
				case "GetAccountStatements":
					return StubServer.Json(new JsonObject { ["accountId"] = account, ["transactions"] = new JsonArray(Booked.Where(b => b.Debit == account || b.Credit == account)
						.Select(b => (JsonNode)new JsonObject { ["batchId"] = b.Batch, ["counterAccount"] = b.Debit == account ? b.Credit : b.Debit, ["amount"] = b.Debit == account ? -b.Amount : b.Amount }).ToArray()) });
				case "PayCapabilities":
					return StubServer.Json(new JsonObject { ["operations"] = new JsonArray(Operations.Select(o => (JsonNode)o).ToArray()), ["currencies"] = new JsonArray("CZK") });
				default:
					return Problem(404, "Neznámá operace " + operation);
			}
		}

		private static JsonObject Batch(int id)
		{
			return id >= 1 && id <= Batches.Count ? Batches[id - 1] : null;
		}

		private static IResult State(JsonObject batch)
		{
			return StubServer.Json(new JsonObject { ["batchId"] = batch["batchId"].DeepClone(), ["state"] = batch["state"].DeepClone() });
		}

		private static IResult Problem(int status, string title, List<string> errors = null)
		{
			return StubServer.Json(new JsonObject { ["title"] = title, ["status"] = status, ["errors"] = new JsonArray((errors ?? new List<string>()).Select(e => (JsonNode)e).ToArray()) }, status);
		}
	}
}

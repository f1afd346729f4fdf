// Náhrada služby Databanking (stand-in): POST JSON na /databanking/{orders|status|statements|balances}.
// Požadavek s příkazy přijme, jen když je každý příkaz v pořádku (vlastní účet, účet příjemce, u zahraničního
// IBAN a BIC, kladná částka), a přijaté příkazy zaúčtuje jako pohyby na vlastním účtu klienta.
using System.Text.Json.Nodes;

namespace Telvovio.Stubs
{
	public static class Databanking
	{
		private static readonly List<JsonObject> Requests = new();
		private static readonly List<JsonObject> Movements = new();
		private static readonly HashSet<string> Delivered = new();

		public static void Map(WebApplication app)
		{
			app.MapPost("/databanking/{operation}", (HttpRequest r, string operation) =>
			{
				lock (Movements)
					return Handle(operation, JsonNode.Parse(r.Body).AsObject());
			});
		}

		private static IResult Handle(string operation, JsonObject input)
		{
			string today = DateTime.Today.ToString("yyyy-MM-dd");
			switch (operation)
			{
				case "orders":
					bool clean = (string)input["type"] == "clean";
					JsonArray orders = input["orders"].AsArray();
					string error = orders.Select(o => String.IsNullOrEmpty((string)o["bu_vl"]) ? "chybí vlastní účet"
						: clean && (String.IsNullOrEmpty((string)o["iban"]) || String.IsNullOrEmpty((string)o["bic"])) ? "chybí IBAN nebo BIC"
						: !clean && String.IsNullOrEmpty((string)o["ucet"]) ? "chybí účet příjemce"
						: (decimal)o["castka"] <= 0 ? "částka musí být kladná" : null)
						.Select((e, i) => e == null ? null : "Příkaz " + orders[i]["id"] + ": " + e).FirstOrDefault(e => e != null);
					Requests.Add(new JsonObject { ["timestamp"] = DateTime.Now.ToString("s"), ["status"] = error == null ? "accepted" : "refused", ["errorCode"] = error == null ? 0 : 1, ["errorMsg"] = error ?? "" });
					if (error == null)
						foreach (JsonNode o in orders)
							Movements.Add(new JsonObject
							{
								["id"] = Requests.Count + "-" + o["id"], ["ico"] = (string)input["ico"], ["account"] = (string)o["bu_vl"], ["bank"] = (string)input["bank"],
								["date"] = today, ["amount"] = -(decimal)o["castka"], ["vs"] = (string)o["vs"],
								["counterAccount"] = clean ? (string)o["iban"] : o["ucet"] + "/" + o["banka"], ["text"] = "Příkaz " + o["id"]
							});
					return StubServer.Json(new JsonObject { ["requestId"] = Requests.Count });
				case "status":
					int id = (int)input["requestId"];
					return id >= 1 && id <= Requests.Count ? StubServer.Json(Requests[id - 1]) : Error("Neznámý požadavek " + id);
				case "statements":
					DateTime from = DateTime.Parse((string)input["from"]), to = DateTime.Parse((string)input["to"]);
					List<JsonObject> found = Movements.Where(m => (string)m["account"] == (string)input["account"] && (string)m["bank"] == (string)input["bank"]
						&& DateTime.Parse((string)m["date"]) >= from && DateTime.Parse((string)m["date"]) <= to
						&& !((bool)input["onlyNew"] && Delivered.Contains((string)m["id"]))).ToList();
					found.ForEach(m => Delivered.Add((string)m["id"]));
					return StubServer.Json(new JsonObject { ["movements"] = new JsonArray(found.Select(m => m.DeepClone()).ToArray()) });
				case "balances":
					return StubServer.Json(new JsonObject
					{
						["balances"] = new JsonArray(Movements.Where(m => (string)m["ico"] == (string)input["ico"]).GroupBy(m => ((string)m["account"], (string)m["bank"]))
							.Select(g => (JsonNode)new JsonObject { ["account"] = g.Key.Item1, ["bank"] = g.Key.Item2, ["date"] = today, ["balance"] = g.Sum(m => (decimal)m["amount"]) }).ToArray())
					});
				default:
					return Error("Neznámá operace " + operation);
			}
		}

		private static IResult Error(string message)
		{
			return StubServer.Json(new JsonObject { ["error"] = message }, 404);
		}
	}
}

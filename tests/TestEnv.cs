using System;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telvovio.Int.Tests
{
	/// <summary>
	/// Společné prostředí testů: přihlášení k databázi z db-setup.sh.
	/// </summary>
	public static class TestEnv
	{
		public const string Faze = "TEST", User = "tester", Licence = "LIC1", Datum = "2026-12-10", Profile = "TELVOVIO", LoginDb = "telvovio", PasswordDb = "telvovio";

		/// <summary>
		/// Jedinečná přípona pro data jednoho běhu testů.
		/// </summary>
		public static readonly string Run = DateTime.Now.Ticks.ToString("x");

		/// <summary>
		/// Provede SQL přímo v testovací databázi a vrátí první hodnotu.
		/// </summary>
		public static object Sql(string sql, params object[] values)
		{
			using (NpgsqlConnection connection = new NpgsqlConnection("Host=localhost;Database=telvovio;Username=telvovio;Password=telvovio"))
			{
				connection.Open();
				using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
				{
					foreach (object value in values)
						command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
					return command.ExecuteScalar();
				}
			}
		}
	}
}

using System;
using System.IO;
using Npgsql;
using Telvovio.Stubs;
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

		public const string StubsUrl = "http://localhost:5090";

		/// <summary>
		/// Lazy starts the stub servers once per process, however many test classes ask for them.
		/// </summary>
		private static readonly Lazy<string> m_oStubs = new Lazy<string>(() =>
		{
			string dir = AppContext.BaseDirectory;
			// Walks up from the build output until stubs/browser is found; past the root the
			// directory becomes null and Path.Combine throws.
			while (!Directory.Exists(Path.Combine(dir, "stubs", "browser")))
				dir = Path.GetDirectoryName(dir);
			// Prepended with ':', so the stub browser is found before any other; child processes
			// inherit this PATH.
			Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs", "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
			StubServer.Start(StubsUrl, TempDir());
			return StubsUrl;
		});

		/// <summary>
		/// Spustí náhradní servery (jednou) s prohlížečem stubs/browser na PATH a vrátí jejich adresu.
		/// </summary>
		public static string StubsAddress { get { return m_oStubs.Value; } }

		public static string TempDir()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "telvovio-test-" + Guid.NewGuid().ToString("N"))).FullName;
		}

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
					// Returns the first column of the first row, or null when the statement yields
					// no rows.
					return command.ExecuteScalar();
				}
			}
		}
	}
}

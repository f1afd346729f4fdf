using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Npgsql;
using Telvovio.General;
using Telvovio.General.ApplicationClient;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Předek aplikační logiky: práce se spojením uživatelského procesu a s ladicím adresářem.
	/// </summary>
	public abstract class GAppLogic
	{
		private readonly GUserProcess m_oUserProcess;

		protected static Assembly ThisAssembly { get { return typeof(GAppLogic).Assembly; } }

		protected GAppLogic(GUserProcess userProcess)
		{
			m_oUserProcess = userProcess;
		}

		protected GUserProcess UserProcess { get { return m_oUserProcess; } }

		/// <summary>
		/// Příkaz SQL s pozičními parametry $1, $2, ... na spojení uživatelského procesu.
		/// </summary>
		protected NpgsqlCommand Command(string sql, params object[] values)
		{
			if (UserProcess == null || UserProcess.Connection == null)
				throw new GException(23200060, ThisAssembly, GetType().Name);
			NpgsqlCommand command = new NpgsqlCommand(sql, UserProcess.Connection);
			foreach (object value in values)
				command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
			return command;
		}

		protected object Scalar(string sql, params object[] values)
		{
			using (NpgsqlCommand command = Command(sql, values))
				return Run(() => command.ExecuteScalar());
		}

		protected int Execute(string sql, params object[] values)
		{
			using (NpgsqlCommand command = Command(sql, values))
				return Run(() => command.ExecuteNonQuery());
		}

		private static T Run<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (PostgresException exc)
			{
				throw new GException(23200061, ThisAssembly, exc);
			}
		}

		/// <summary>
		/// Uloží text do ladicího adresáře, je-li zadán.
		/// </summary>
		protected static void SaveDebug(string debugDir, string name, string text)
		{
			if (!String.IsNullOrWhiteSpace(debugDir))
				File.WriteAllText(Path.Combine(debugDir, name), text);
		}

		/// <summary>
		/// Odešle požadavek POST a vrátí text odpovědi; požadavek i odpověď uloží do ladicího adresáře.
		/// </summary>
		protected static string Post(HttpClient client, string url, HttpContent content, string debugDir, string name, out bool success)
		{
			SaveDebug(debugDir, name + ".request.txt", content.ReadAsStringAsync().Result);
			using (HttpResponseMessage response = client.PostAsync(url, content).Result)
			{
				string answer = response.Content.ReadAsStringAsync().Result;
				SaveDebug(debugDir, name + ".response.txt", answer);
				success = response.IsSuccessStatusCode;
				return answer;
			}
		}
	}
}

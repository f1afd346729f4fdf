/*
 * A user process for a Win32 client. It can log in and open a PostgreSQL connection to the
 * database described by a named profile in the settings file, or start with no login and no
 * connection. Both paths end in the base class's Initialize, which records the login data and
 * marks the process as initialized.
 */
using System;
using System.Xml;
using Npgsql;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;

namespace Telvovio.General.WinApplication
{
	/// <summary>
	/// Uživatelský proces Win32 aplikace.
	/// </summary>
	public class GGenericUserProcess : GUserProcess
	{
		/// <summary>
		/// Přihlásí uživatele a otevře databázi profilu jako loginDb/passwordDb.
		/// </summary>
		public void InitializeAsWin32Application(string faze, string user, string licence, int logPorCislo, DateTime datumPrihlaseni, string profile, string loginDb, string passwordDb)
		{
			// The profile is looked up by its name attribute. Its server and database attributes
			// become the connection's host and database.
			XmlElement db = GComponentCatalog.FindSetting("Profile", "name", profile);
			if (db == null)
				throw new GException(23200056, typeof(GGenericUserProcess).Assembly, profile);

			NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
			builder.Host = db.GetAttribute("server");
			builder.Database = db.GetAttribute("database");
			builder.Username = loginDb;
			builder.Password = passwordDb;
			NpgsqlConnection connection = new NpgsqlConnection(builder.ConnectionString);
			try
			{
				connection.Open();
			}
			catch (Exception exc)
			{
				// The connection is disposed before rethrowing, because the process never takes
				// ownership of a connection that failed to open.
				connection.Dispose();
				throw new GException(23200057, typeof(GGenericUserProcess).Assembly, exc, profile, loginDb);
			}
			// From here the process owns the open connection, and Release disposes it.
			Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, connection);
		}

		/// <summary>
		/// Spustí proces bez přihlášení a bez databáze.
		/// </summary>
		public void InitializeAsUnauthorizedWin32Application()
		{
			// With a null connection, GAppLogic.Command throws for any SQL run on this process.
			Initialize(null, null, null, 0, DateTime.Now, null, null);
		}
	}
}

using System;
using Npgsql;
using Telvovio.General.ApplicationInterface;

namespace Telvovio.General.ApplicationClient
{
	/// <summary>
	/// Uživatelský proces: přihlášení, spojení s databází a tvorba objektů aplikační logiky.
	/// </summary>
	public class GUserProcess
	{
		private NpgsqlConnection m_oConnection;
		private bool m_bInitialized;

		/// <summary>
		/// Zda je proces inicializován a dosud neuvolněn.
		/// </summary>
		public bool IsInitialized { get { return m_bInitialized; } }

		/// <summary>
		/// Otevřené spojení s databází profilu (null bez přihlášení).
		/// </summary>
		public NpgsqlConnection Connection { get { return m_oConnection; } }

		public string Faze { get; private set; }
		public string User { get; private set; }
		public string Licence { get; private set; }
		public int LogPorCislo { get; private set; }
		public DateTime DatumPrihlaseni { get; private set; }
		public string Profile { get; private set; }

		/// <summary>
		/// Označí proces za inicializovaný s daným přihlášením a spojením.
		/// </summary>
		protected void Initialize(string faze, string user, string licence, int logPorCislo, DateTime datumPrihlaseni, string profile, NpgsqlConnection connection)
		{
			Faze = faze;
			User = user;
			Licence = licence;
			LogPorCislo = logPorCislo;
			DatumPrihlaseni = datumPrihlaseni;
			Profile = profile;
			m_oConnection = connection;
			m_bInitialized = true;
		}

		/// <summary>
		/// Uvolní proces a zavře spojení s databází.
		/// </summary>
		public void Release()
		{
			if (m_oConnection != null)
				m_oConnection.Dispose();
			m_oConnection = null;
			m_bInitialized = false;
		}

		/// <summary>
		/// Vytvoří objekt registrovaný pro dané rozhraní, null když žádný není.
		/// </summary>
		public object CreateObject(Type type)
		{
			return GComponentCatalog.CreateObject(type, this);
		}
	}

	/// <summary>
	/// Předek klientských protokolů aplikační logiky.
	/// </summary>
	public class GAppLogicClient
	{
		private readonly GUserProcess m_oUserProcess;

		public GAppLogicClient(GUserProcess userProcess)
		{
			m_oUserProcess = userProcess;
		}

		public GUserProcess UserProcess { get { return m_oUserProcess; } }
	}
}

using System;
using System.Reflection;
using Telvovio.General;
using Telvovio.General.WinApplication;

namespace Telvovio.Int.Client
{
	/// <summary>
	/// Klientský uživatelský proces pro komponentu GInventarizuj
	/// </summary>
	public class GInventarizujUserProcess : GGenericUserProcess
	{
		#region Private propeties
		
		/// <summary>
		/// Assembly komponenty
		/// </summary>
		private static Assembly ThisAssembly
		{
			get
			{
				return typeof(GInventarizujUserProcess).Assembly;
			}
		}

		private GInventarizuj m_coClientLogic = null;
		private GInventarizuj ClientLogic
		{
			get
			{
				if (m_coClientLogic == null)
				{
					m_coClientLogic = new GInventarizuj(this);
                }
				return m_coClientLogic;
			}
		}
		#endregion

		#region CallTarget

        /// <summary>
        ///  V TXT souboru vytvoří seznam csv PDP k provedení skutečného stavu
		/// </summary>
        /// <param name="faze"> Návěští CallTargetu</param>
        /// <param name="user"> Uživatelské ID</param>
		/// <param name="licence">Licenční ID</param>
		/// <param name="logPorCislo">Pořadové číslo uživatele při lautentním přihlášení do systému</param>
		/// <param name="datumPrihlaseni">Datum přihlášení uživatele do systému</param>
		/// <param name="profile">Profil</param>
		/// <param name="loginDb">Přihlašovací jméno k databázi</param>
		/// <param name="passwordDb">Heslo do databáze</param>
        /// <param name="inputPath"> Pracovní adresář programu - (kde je soubor 'inventura.txt' se seznamem PDP). Např.: E:\OMEGA\WIN\POM</param>
        /// <param name="outputPath"> V tomto souboru budou neimportované PDP</param>
        public static void Export(
		    string faze,
		    string user,
		    string licence,
		    int logPorCislo,
		    string datumPrihlaseni,
		    string profile,
		    string loginDb,
		    string passwordDb, 
            string inputPath, 
            string outputPath)
		{
			GInventarizujUserProcess uProc = null;
			try
			{
				uProc = Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

				uProc.ClientLogic.Export(inputPath, outputPath);
			}
			catch (Exception exc)
			{
				if (!(exc is GException))
					exc = new GException(23200046, ThisAssembly, exc);
				throw exc;
			}
			finally
			{
				if (uProc != null && uProc.IsInitialized)
					uProc.Release();
			}
		}

        /// <summary>
        /// Importuje všechny exportované PDP s cenou a vytvoří soubor pro archivaci.
        /// </summary> 
        /// <param name="faze"> Návěští CallTargetu</param>
        /// <param name="user"> Uživatelské ID</param>
        /// <param name="licence">Licenční ID</param>
        /// <param name="logPorCislo">Pořadové číslo uživatele při lautentním přihlášení do systému</param>
        /// <param name="datumPrihlaseni">Datum přihlášení uživatele do systému</param>
        /// <param name="profile">Profil</param>
        /// <param name="loginDb">Přihlašovací jméno k databázi</param>
        /// <param name="passwordDb">Heslo do databáze</param>
        /// <param name="inputPath"> V tomto souboru budou neimportované PDP</param>
        /// <param name="outputPath"> Pracovní adresář programu. Např.: E:\OMEGA\WIN\POM</param>
        public static void Import(
			        string faze,
			        string user,
			        string licence,
			        int logPorCislo,
			        string datumPrihlaseni,
			        string profile,
			        string loginDb,
			        string passwordDb,
                    string inputPath, 
                    string outputPath)
		{
			GInventarizujUserProcess uProc = null;
			try
			{
				uProc = Initialize(faze, user, licence, logPorCislo, datumPrihlaseni, profile, loginDb, passwordDb);

				uProc.ClientLogic.Import(inputPath, outputPath);
			}
			catch (Exception exc)
			{
				if (!(exc is GException))
					exc = new GException(23200047, ThisAssembly, exc);
				throw exc;
			}
			finally
			{
				if (uProc != null && uProc.IsInitialized)
					uProc.Release();
			}
		}

		/// <summary>
		/// Inicializace uživatelského procesu pro danou komponentu.
		/// </summary>
		/// <param name="faze">Návěští Call Targetu.</param>
		/// <param name="user">Uživatelské ID.</param>
		/// <param name="licence">Licenční ID.</param>
		/// <param name="logPorCislo">Pořadové číslo uživatele při lautentním přihlášení do systému.</param>
		/// <param name="datumPrihlaseni">Datum přihlášení uživatele do systému.</param> 
		/// <param name="profile">Profil.</param>
		/// <param name="loginDb">Přihlašovací jméno k databázi.</param>
		/// <param name="passwordDb">Heslo do databáze.</param>
		private static GInventarizujUserProcess Initialize(
			string faze,
			string user,
			string licence,
			int logPorCislo,
			string datumPrihlaseni,
			string profile,
			string loginDb,
			string passwordDb)
		{
			if (faze == null || (faze = faze.Trim()) == String.Empty)
				throw new GArgumentException(23200048, "faze");

			if (user == null || (user = user.Trim()) == String.Empty)
				throw new GArgumentException(23200049, "user");

			if (licence == null || (licence = licence.Trim()) == String.Empty)
				throw new GArgumentException(23200050, "licence");

			if (datumPrihlaseni == null || GCommon.Parse(datumPrihlaseni,DateTime.MinValue) == DateTime.MinValue)
				throw new GArgumentException(23200051, "datumPrihlaseni");

			if (profile == null || (profile = profile.Trim()) == String.Empty)
				throw new GArgumentException(23200052, "profile");

			if (loginDb == null || (loginDb = loginDb.Trim()) == String.Empty)
				throw new GArgumentException(23200053, "loginDb");

			if (passwordDb == null || (passwordDb = passwordDb.Trim()) == String.Empty)
				throw new GArgumentException(23200054, "passwordDb");

			GInventarizujUserProcess uProc = new GInventarizujUserProcess();
			uProc.InitializeAsWin32Application(
				faze,
				user,
				licence,
				logPorCislo,
				DateTime.Parse(datumPrihlaseni),
				profile,
				loginDb,
				passwordDb);
			return uProc;
		}

		#endregion
	}
}

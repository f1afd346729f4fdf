using System.Reflection;
using Telvovio.General;
using Telvovio.General.ApplicationClient;

using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
	/// <summary>
	///  Klientský objekt implementuje metody pro práci s inventarizací dopsanou do verze 7.0 (verze pro konverzi 32,33 dopsána v roce 2012).
	/// </summary>
	public class GInventarizuj : GAppLogicClient, IGInventarizuj
	{
		#region Private propeties
		
        /// <summary>
		/// Assembly komponenty
		/// </summary>
		private static Assembly ThisAssembly
		{
			get
			{
				return typeof(GInventarizuj).Assembly;
			}
		}

		private IGInventarizuj m_oInventarizuj = null;
		private IGInventarizuj Inventarizuj
		{
			get
			{
				if (m_oInventarizuj == null)
				{
					m_oInventarizuj = this.UserProcess.CreateObject(typeof(IGInventarizuj)) as IGInventarizuj;
					if (m_oInventarizuj == null)
					{
						throw new GException(23200045, ThisAssembly);
					}
				}
				return m_oInventarizuj;
			}
		}
		#endregion
		
		#region Constructor

		/// <summary>
		/// Vytvoří nový objekt s daným odkazem na uživatelský proces.
		/// </summary>
		/// <param name="userProcess">Uživatelský proces.</param>
		public GInventarizuj(GUserProcess userProcess) : 
				base(userProcess)
		{
		}
		#endregion

		/// <summary>
		///  V CSV souboru vytvoří seznam PDP k provedení skutečného stavu.
		/// </summary>
        /// <param name="inputPath"> Pracovní adresář programu - (kde je soubor 'inventura.txt' se seznamem PDP). Např.: E:\OMEGA\WIN\POM</param>
        /// <param name="outputPath"> V tomto souboru budou neimportované PDP</param>
        public void Export(string inputPath, string outputPath)
		{
				Inventarizuj.Export(inputPath, outputPath);
		}

		/// <summary>
		///  Importuje všechny exportované PDP s cenou a vytvoří soubor pro archivaci.
		/// </summary>
        /// <param name="inputPath"> V tomto souboru budou neimportované PDP</param>
        /// <param name="outputPath"> Pracovní adresář programu. Např.: E:\OMEGA\WIN\POM</param>
		public void Import(string inputPath, string outputPath)
		{
				Inventarizuj.Import(inputPath, outputPath);
		}
	}
}

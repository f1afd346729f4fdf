using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;

using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
	/// <summary>
	/// Klientský protokol komponenty GIntInit.
	/// </summary>
	public class GIntInit : GAppLogicClient
	{
		private IGIntInit m_oAppLogic = null;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="userProcess"></param>
		public GIntInit(GUserProcess userProcess)
			: base(userProcess)
		{
			this.m_oAppLogic = (IGIntInit)this.UserProcess.CreateObject(typeof(IGIntInit));
		}

		/// <summary>
		/// Společná metoda pro všechny externí programy pro zavolání.
		/// Před voláním probíhá zpracování procedury na základě návěští
		/// specifikovaného externí ID. Nové externí ID (tj. IXS) je nutné
		/// přidat do datové procedury (DPGRIXSSET) IntInitval!
		/// </summary>
		public void IntInitval()
		{
			this.m_oAppLogic.IntInitval();
		}

		/// <summary>
		/// V některých volánímaji externí programy povinnost informovat
		/// o identifikaci externího partnera. Lze také použít v případě,
		/// že mají externí programy více atributů na jednu volbu. V tom
		/// případě se kód zkombinuje..
		/// </summary>
		public void IntInitval(GString ixsExt)
		{
			this.m_oAppLogic.IntInitval(ixsExt);
		}
	}
}

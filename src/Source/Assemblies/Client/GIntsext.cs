using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;

using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
	/// <summary>
	/// Klientský protokol komponenty GIntsext.
	/// </summary>
	public class GIntsext : GAppLogicClient
	{
		private IGIntsext m_oAppLogic = null;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="userProcess"></param>
		public GIntsext(GUserProcess userProcess)
			: base(userProcess)
		{
			this.m_oAppLogic = (IGIntsext)this.UserProcess.CreateObject(typeof(IGIntsext));
		}

		/// <summary>
		/// Testuje, zda existuje zadaný exter.systém.
		/// </summary>
		public bool ExistujeExterniSystem(GString ixp,bool aktivni)
		{
			return m_oAppLogic.ExistujeExterniSystem(ixp,aktivni);
		}

	}
}

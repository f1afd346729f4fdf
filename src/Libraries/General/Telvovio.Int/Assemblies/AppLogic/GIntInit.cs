using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.Interface;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Aplikační logika komponenty GIntInit: nastavení IXS sezení datovou procedurou DPGRIXSSET.
	/// </summary>
	public class GIntInit : GAppLogic, IGIntInit
	{
		public GIntInit(GUserProcess userProcess) : base(userProcess) { }

		public void IntInitval()
		{
			IntInitval(null);
		}

		public void IntInitval(GString ixsExt)
		{
			Scalar("SELECT dpgrixsset($1, $2)", UserProcess.Faze, ixsExt == null ? null : ixsExt.BaseValueTrimmed);
		}
	}

	/// <summary>
	/// Aplikační logika komponenty GIntsext: externí systémy.
	/// </summary>
	public class GIntsext : GAppLogic, IGIntsext
	{
		public GIntsext(GUserProcess userProcess) : base(userProcess) { }

		public bool ExistujeExterniSystem(GString ixp, bool aktivni)
		{
			return Scalar("SELECT 1 FROM int_ixs WHERE ixs = $1 AND (aktivni OR NOT $2)", ixp.BaseValueTrimmed, aktivni) != null;
		}
	}
}

/*
 * Checks session setup by GIntInit and the external-system and link lookups of GIntsext and
 * GIntddav against the test database. Login inserts an active external system named after the run
 * plus an inactive one, then opens a process whose faze is the label of the active one. Both tests
 * call IntInitval before the link calls; with a null ixs argument those calls act on the system it
 * selected, as the lookups with m_sIxs show.
 */
using Telvovio.General;
using Telvovio.General.WinApplication;
using Telvovio.Int.Client;
using Telvovio.Int.Interface;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class IntTests
	{
		/// <summary>
		/// The last 8 characters of Run keep the id short while making it unique per run.
		/// </summary>
		private readonly string m_sIxs = "I" + Run.Substring(Run.Length - 8);

		private GGenericUserProcess Login(string faze)
		{
			// ON CONFLICT DO NOTHING lets Login run several times in one run; the active row gets
			// the label N plus ixs, the inactive one, ixs plus N, has none.
			Sql("INSERT INTO int_ixs (ixs, aktivni, navesti) VALUES ($1, true, $2), ($1 || 'N', false, NULL) ON CONFLICT DO NOTHING", m_sIxs, "N" + m_sIxs);
			GGenericUserProcess uProc = new GGenericUserProcess();
			uProc.InitializeAsWin32Application(faze, User, Licence, 1, System.DateTime.Today, Profile, LoginDb, PasswordDb);
			return uProc;
		}

		[Fact]
		public void IntInitvalSetsSessionIxsAndExistujeExterniSystem()
		{
			GGenericUserProcess uProc = Login("N" + m_sIxs);
			// The faze matches the active row's label, so the session setting becomes that ixs
			// joined with the argument P7 by a dot.
			new GIntInit(uProc).IntInitval("P7");
			Assert.Equal(m_sIxs + ".P7", new Npgsql.NpgsqlCommand("SELECT current_setting('telvovio.ixs')", uProc.Connection).ExecuteScalar());

			GIntsext sext = new GIntsext(uProc);
			// With true only the active system counts; with false the inactive one is found too;
			// an unknown name gives false.
			Assert.True(sext.ExistujeExterniSystem(m_sIxs, true));
			Assert.True(sext.ExistujeExterniSystem(m_sIxs + "N", false));
			Assert.False(sext.ExistujeExterniSystem(m_sIxs + "N", true));
			Assert.False(sext.ExistujeExterniSystem("NEZNAMY", false));
			uProc.Release();

			// A faze that matches no label inserted here makes IntInitval throw.
			Assert.Throws<GException>(() => new GIntInit(Login("NEZNAME")).IntInitval());
		}

		[Fact]
		public void VazbyNewGetUpdateSave()
		{
			GGenericUserProcess uProc = Login("N" + m_sIxs);
			new GIntInit(uProc).IntInitval();
			GIntddav ddav = new GIntddav(uProc);
			ddav.IntNewVazba("INT1", "EXT1", SegmentEnum.Partner, null);
			Assert.Equal("INT1", ddav.IntGetVazba("EXT1", SegmentEnum.Partner, m_sIxs).BaseValue);
			// The overload with false looks up the other way, from internal to external id.
			Assert.Equal("EXT1", ddav.IntGetVazba("INT1", false, "Partner", null).BaseValue);
			// IntTryGetVazba gives an empty string for a missing link where IntGetVazba throws; a
			// second link for an external id already linked is refused.
			Assert.Equal("", ddav.IntTryGetVazba("EXT9", "Partner", m_sIxs).BaseValue);
			Assert.Throws<GException>(() => ddav.IntGetVazba("EXT9", "Partner", m_sIxs));
			Assert.Throws<GException>(() => ddav.IntNewVazba("INT2", "EXT1", "Partner", m_sIxs));
			GString idInterni;
			// The out overload returns 1 for a found link and hands back its internal id.
			Assert.Equal(1, ddav.IntGetVazba("EXT1", "Partner", m_sIxs, out idInterni).BaseValue);
			Assert.Equal("INT1", idInterni.BaseValue);

			// Updating INT1 moves it from EXT1 to EXT2, and updating the unlinked INT3 creates a
			// new link.
			ddav.IntUpdateVazba("INT1", "EXT2", SegmentEnum.Partner, null);
			ddav.IntUpdateVazba("INT3", "EXT3", "Partner", null);
			Assert.Equal("", ddav.IntTryGetVazba("EXT1", SegmentEnum.Partner, null).BaseValue);
			Assert.Equal("INT1", ddav.IntGetVazba("EXT2", "Partner", null).BaseValue);
			Assert.Equal("INT3", ddav.IntGetVazba("EXT3", "Partner", null).BaseValue);

			// With flags false, true a save for the linked external id EXT2 relinks it to INT4 and
			// one for the linked internal INT3 relinks it to EXT5; the INT6 saved with true, false
			// is found by the lookup with true.
			ddav.IntSaveVazba("INT4", "EXT2", "Partner", null, false, true);
			ddav.IntSaveVazba("INT3", "EXT5", "Partner", null, false, true);
			ddav.IntSaveVazba("INT6", "EXT6", "Partner", null, true, false);
			Assert.Equal("INT4", ddav.IntGetVazba("EXT2", "Partner", null).BaseValue);
			Assert.Equal("EXT5", ddav.IntGetVazba("INT3", false, "Partner", null).BaseValue);
			Assert.Equal("INT6", ddav.IntTryGetVazba("EXT6", true, "Partner", null).BaseValue);
			uProc.Release();
		}
	}
}

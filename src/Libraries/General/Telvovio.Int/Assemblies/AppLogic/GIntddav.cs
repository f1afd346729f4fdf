/*
 * Maintains int_vazba, which maps internal to external identifiers per segment and external system
 * (ixs). Reads from the public overloads go through IntTryGetVazba and writes go through Zapis.
 * SegmentEnum overloads pass the enum name as the segment string. When ixsExt is null or blank,
 * Ixs falls back to the session setting telvovio.ixs. Lookups return an empty string when nothing
 * matches; IntGetVazba turns that into GException, and the GInt16 overload into 0.
 */
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.Int.Interface;

namespace Telvovio.Int.AppLogic
{
	/// <summary>
	/// Aplikační logika komponenty GIntddav: vazby mezi interními a externími kódy v segmentu a IXS.
	/// Bez zadaného ixsExt platí IXS sezení (GIntInit.IntInitval).
	/// </summary>
	public class GIntddav : GAppLogic, IGIntddav
	{
		/// <summary>
		/// The placeholders $1–$4 match the order of the values array built in Zapis.
		/// </summary>
		private const string m_csInsert = "INSERT INTO int_vazba (segment, ixs, id_interni, id_externi) VALUES ($1, $2, $3, $4)";

		public GIntddav(GUserProcess userProcess) : base(userProcess) { }

		public GString IntGetVazba(GString idSubjektu, bool externiId, SegmentEnum idSegmentu, GString ixsExt)
		{
			return IntGetVazba(idSubjektu, externiId, idSegmentu.ToString(), ixsExt);
		}

		public GString IntGetVazba(GString idSubjektu, bool externiId, string idSegmentu, GString ixsExt)
		{
			GString result = IntTryGetVazba(idSubjektu, externiId, idSegmentu, ixsExt);
			// An empty result means no mapping, and the exception names the segment, the resolved
			// ixs and the searched id.
			if (result.BaseValue.Length == 0)
				throw new GException(23200062, ThisAssembly, idSegmentu, Ixs(ixsExt), idSubjektu);
			return result;
		}

		public GString IntGetVazba(GString idExterni, SegmentEnum idSegmentu, GString ixsExt)
		{
			return IntGetVazba(idExterni, true, idSegmentu.ToString(), ixsExt);
		}

		public GString IntGetVazba(GString idExterni, string idSegmentu, GString ixsExt)
		{
			return IntGetVazba(idExterni, true, idSegmentu, ixsExt);
		}

		public GString IntTryGetVazba(GString idSubjektu, bool externiId, SegmentEnum idSegmentu, GString ixsExt)
		{
			return IntTryGetVazba(idSubjektu, externiId, idSegmentu.ToString(), ixsExt);
		}

		public GString IntTryGetVazba(GString idSubjektu, bool externiId, string idSegmentu, GString ixsExt)
		{
			// externiId true means the given id is external and the internal one is returned;
			// false means the reverse.
			string sql = externiId
				? "SELECT id_interni FROM int_vazba WHERE segment = $1 AND ixs = $2 AND id_externi = $3"
				: "SELECT id_externi FROM int_vazba WHERE segment = $1 AND ixs = $2 AND id_interni = $3";
			// No row, or a non-string value, gives an empty string instead of null.
			return (Scalar(sql, idSegmentu, Ixs(ixsExt), idSubjektu.BaseValueTrimmed) as string) ?? string.Empty;
		}

		public GString IntTryGetVazba(GString idExterni, SegmentEnum idSegmentu, GString ixsExt)
		{
			return IntTryGetVazba(idExterni, true, idSegmentu.ToString(), ixsExt);
		}

		public GString IntTryGetVazba(GString idExterni, string idSegmentu, GString ixsExt)
		{
			return IntTryGetVazba(idExterni, true, idSegmentu, ixsExt);
		}

		public GInt16 IntGetVazba(GString idExterni, string idSegmentu, GString ixsExt, out GString idInterni)
		{
			idInterni = IntTryGetVazba(idExterni, true, idSegmentu, ixsExt);
			// Returns 1 when a mapping was found and 0 otherwise, with idInterni empty in that
			// case.
			return (short)(idInterni.BaseValue.Length == 0 ? 0 : 1);
		}

		public void IntNewVazba(GString idInterni, GString idExterni, SegmentEnum idSegmentu, GString ixsExt)
		{
			// With no update statement, Zapis goes straight to the insert.
			Zapis(null, idInterni, idExterni, idSegmentu.ToString(), ixsExt);
		}

		public void IntNewVazba(GString idInterni, GString idExterni, string idSegmentu, GString ixsExt)
		{
			Zapis(null, idInterni, idExterni, idSegmentu, ixsExt);
		}

		public void IntUpdateVazba(GString idInterni, GString idExterni, SegmentEnum idSegmentu, GString ixsExt)
		{
			IntUpdateVazba(idInterni, idExterni, idSegmentu.ToString(), ixsExt);
		}

		public void IntUpdateVazba(GString idInterni, GString idExterni, string idSegmentu, GString ixsExt)
		{
			// Changes the external id of an existing internal id; if no row matches, a new mapping
			// is inserted.
			Zapis("UPDATE int_vazba SET id_externi = $4 WHERE segment = $1 AND ixs = $2 AND id_interni = $3", idInterni, idExterni, idSegmentu, ixsExt);
		}

		public void IntSaveVazba(GString idInterni, GString idExterni, string idSegmentu, GString ixsExt, bool newRecord, bool update)
		{
			// This matches a row by either id. With a row (A, X), saving (A, Y) sets the external
			// id to Y, and saving (B, X) sets the internal id to B. With no match, the pair is
			// inserted.
			Zapis("UPDATE int_vazba SET id_interni = $3, id_externi = $4 WHERE segment = $1 AND ixs = $2 AND (id_interni = $3 OR id_externi = $4)",
				idInterni, idExterni, idSegmentu, ixsExt);
		}

		/// <summary>
		/// Provede změnu vazby; když žádnou nezmění (nebo není zadána), vazbu přidá.
		/// </summary>
		private void Zapis(string sql, GString idInterni, GString idExterni, string idSegmentu, GString ixsExt)
		{
			// Both ids are trimmed, so stored and looked-up values are compared without
			// surrounding spaces.
			object[] values = { idSegmentu, Ixs(ixsExt), idInterni.BaseValueTrimmed, idExterni.BaseValueTrimmed };
			// The insert runs when no update is given or the update changed zero rows.
			if (sql == null || Execute(sql, values) == 0)
				Execute(m_csInsert, values);
		}

		private string Ixs(GString ixsExt)
		{
			string ixs = ixsExt == null ? string.Empty : ixsExt.BaseValueTrimmed;
			// current_setting with missing_ok true returns NULL when the session setting is
			// absent, so Ixs can return null.
			return ixs.Length > 0 ? ixs : Scalar("SELECT current_setting('telvovio.ixs', true)") as string;
		}
	}
}

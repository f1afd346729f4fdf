/*
 * Declares the contracts of the integration logic: SegmentEnum, plus interfaces for session setup,
 * external-system checks, id mappings, inventory export and import, and several bank services.
 * Callers obtain implementations through these interfaces.
 */
using System;
using System.Net;
using System.Xml;
using Telvovio.General;
using Telvovio.Security.Service;

namespace Telvovio.Int.Interface
{
	/// <summary>
	/// Segmenty vazeb mezi interními a externími kódy.
	/// </summary>
	public enum SegmentEnum
	{
		/// <summary>
		/// The member name itself is what GIntddav stores in the segment column.
		/// </summary>
		Partner
	}

	/// <summary>
	/// Inicializace externího systému sezení.
	/// </summary>
	public interface IGIntInit
	{
		/// <summary>
		/// The session IXS is set through dpgrixsset with no external system value.
		/// </summary>
		void IntInitval();
		void IntInitval(GString ixsExt);
	}

	/// <summary>
	/// Externí systémy.
	/// </summary>
	public interface IGIntsext
	{
		/// <summary>
		/// With aktivni true only an active system counts; with false any existing row does.
		/// </summary>
		bool ExistujeExterniSystem(GString ixp, bool aktivni);
	}

	/// <summary>
	/// Vazby mezi interními a externími kódy.
	/// </summary>
	public interface IGIntddav
	{
		/// <summary>
		/// Throws GException when no mapping exists; the Try variants return an empty string
		/// instead.
		/// </summary>
		GString IntGetVazba(GString idSubjektu, bool externiId, SegmentEnum idSegmentu, GString ixsExt);
		GString IntGetVazba(GString idSubjektu, bool externiId, string idSegmentu, GString ixsExt);
		GString IntGetVazba(GString idExterni, SegmentEnum idSegmentu, GString ixsExt);
		GString IntGetVazba(GString idExterni, string idSegmentu, GString ixsExt);
		GString IntTryGetVazba(GString idSubjektu, bool externiId, SegmentEnum idSegmentu, GString ixsExt);
		GString IntTryGetVazba(GString idSubjektu, bool externiId, string idSegmentu, GString ixsExt);
		GString IntTryGetVazba(GString idExterni, SegmentEnum idSegmentu, GString ixsExt);
		GString IntTryGetVazba(GString idExterni, string idSegmentu, GString ixsExt);
		/// <summary>
		/// Returns 1 if found and 0 if not, with the internal id in the out parameter.
		/// </summary>
		GInt16 IntGetVazba(GString idExterni, string idSegmentu, GString ixsExt, out GString idInterni);
		void IntNewVazba(GString idInterni, GString idExterni, SegmentEnum idSegmentu, GString ixsExt);
		void IntNewVazba(GString idInterni, GString idExterni, string idSegmentu, GString ixsExt);
		void IntUpdateVazba(GString idInterni, GString idExterni, SegmentEnum idSegmentu, GString ixsExt);
		void IntUpdateVazba(GString idInterni, GString idExterni, string idSegmentu, GString ixsExt);
		/// <summary>
		/// Updates a row that matches either id, or inserts the pair when none matches.
		/// </summary>
		void IntSaveVazba(GString idInterni, GString idExterni, string idSegmentu, GString ixsExt, bool newRecord, bool update);
	}

	/// <summary>
	/// Inventarizace PDP.
	/// </summary>
	public interface IGInventarizuj
	{
		/// <summary>
		/// inputPath is a directory holding inventura.txt. Only numbers found in int_pdp are
		/// written as "number;name;" lines.
		/// </summary>
		void Export(string inputPath, string outputPath);
		/// <summary>
		/// inputPath is the CSV file, rewritten with the lines that were not imported. outputPath
		/// is the directory of the appended archive.
		/// </summary>
		void Import(string inputPath, string outputPath);
	}

	/// <summary>
	/// Banka ABO-K.
	/// </summary>
	public interface IGAbok
	{
		void GetProtokol(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword,
			string debugDir, String idKlienta, DateTime datum, int cislo, String txtPath, String csvPath, out String stavDavky, out int pocetChyb);
		void GetVypis(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword,
			string debugDir, String idKlienta, DateTime datum, String rezim, String vypisPath, String znackaPath);
		void LoadDavka(String url, String certHash, string aibUrl, string aibDomain, string aibUser, string aibPassword,
			string debugDir, String idKlienta, DateTime datum, int cislo, String davkaPath, String podpis1Path, String podpis2Path, out String result);
		XmlElement InvokeAbokWebServiceAIB(String url, String certHash, GCertificate certificate, XmlElement xml, SecurityProtocolType protocol, GHTTPProxy httpProxy = null);
	}

	/// <summary>
	/// Bankovní brána CSAS.
	/// </summary>
	public interface IGBankGateway
	{
		/// <summary>
		/// ixsOap selects the bank profile. Each method opens a browser for consent and writes the
		/// JSON reply to outputPath.
		/// </summary>
		void GetAccountStatements(String ixsOap, String inputPath, String debugDir, String outputPath);
		void GetAccountBalance(String ixsOap, String inputPath, String debugDir, String outputPath);
		void CreatePayBatch(String ixsOap, String inputPath, String debugDir, string outputPath);
		/// <summary>
		/// browserUrl receives the signUrl of the reply.
		/// </summary>
		void AuthorizePayBatch(String ixsOap, String inputPath, String debugDir, string outputPath, Uri callbackUri, out string browserUrl);
		void StatusPayBatch(String ixsOap, String inputPath, String debugDir, string outputPath);
		void PayCapabilities(String ixsOap, String inputPath, String debugDir, string outputPath);
	}

	/// <summary>
	/// Služba Databanking.
	/// </summary>
	public interface IGDatabanking
	{
		/// <summary>
		/// datOd and datDo are strings passed as they are to the service.
		/// </summary>
		void GetAccountStatements(Int32 rok, String ico, String ucs, String uus, String buVl, String skVl, String datOd, String datDo, Boolean onlyNew, String url, String debugDir);
		void GetAccountBalances(String rc, String ico, String url, String debugDir);
		/// <summary>
		/// Sends at most maxOrders prepared domestic orders in one request; with none prepared,
		/// nothing is sent.
		/// </summary>
		void CreateDomesticPaymentOrders(Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir);
		void CreateCleanPaymentOrders(Int32 rok, String ico, String ucs, String uus, String skVl, Int32 maxOrders, String url, String debugDir);
		/// <summary>
		/// The four out values are copied from the service's status reply.
		/// </summary>
		void GetRequestStatus(Int32 requestId, String rc, String ico, String url, String debugDir, out String timestamp, out String status, out Int32 errorCode, out String errorMsg);
	}
}

using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.General.ApplicationInterface;

using Telvovio.Int.Interface;

namespace Telvovio.Int.Client
{
    /// <summary>
    /// Klientský protokol komponenty GIntddav.
    /// </summary>
    public class GIntddav : GAppLogicClient
    {
        private IGIntddav m_oAppLogic = null;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="userProcess"></param>
        public GIntddav(GUserProcess userProcess)
            : base(userProcess)
        {
            this.m_oAppLogic = (IGIntddav)this.UserProcess.CreateObject(typeof(IGIntddav));
        }

        /// <summary>
        /// Přidá novou volbu do seznamu existujících
        /// vazeb mezi interními a externími kódy a vrátí interní kód
        /// nebo sdělí, že interní kód nemůže přidat.
        /// </summary>
        public GString IntGetVazba(
            GString idSubjektu,
            bool externiId,
            SegmentEnum idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntGetVazba(idSubjektu, externiId, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Přidá novou volbu do seznamu existujících
        /// vazeb mezi interními a externími kódy a vrátí interní kód
        /// nebo sdělí, že interní kód nemůže přidat.
        /// </summary>
        public GString IntGetVazba(
            GString idSubjektu,
            bool externiId,
            string idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntGetVazba(idSubjektu, externiId, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Přidá novou volbu do seznamu existujících
        /// vazeb mezi interními a externími kódy a vrátí interní kód
        /// nebo sdělí, že interní kód nemůže přidat.
        /// </summary>
        public GString IntGetVazba(
            GString idExterni,
            SegmentEnum idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntGetVazba(idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Přidá novou volbu do seznamu existujících
        /// vazeb mezi interními a externími kódy a vrátí interní kód
        /// nebo sdělí, že interní kód nemůže přidat.
        /// </summary>
        public GString IntGetVazba(
            GString idExterni,
            string idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntGetVazba(idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Stejné jako IntGetVazba.
        /// Vrací "" pokud interní kód nenalezne.
        /// </summary>
        public GString IntTryGetVazba(
            GString idSubjektu,
            bool externiId,
            SegmentEnum idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntTryGetVazba(idSubjektu, externiId, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Stejné jako IntGetVazba.
        /// Vrací "" pokud interní kód nenalezne.
        /// </summary>
        public GString IntTryGetVazba(
            GString idSubjektu,
            bool externiId,
            string idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntTryGetVazba(idSubjektu, externiId, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Stejné jako IntGetVazba.
        /// Vrací "" pokud interní kód nenalezne.
        /// </summary>
        public GString IntTryGetVazba(
            GString idExterni,
            SegmentEnum idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntTryGetVazba(idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Stejné jako IntGetVazba.
        /// Vrací "" pokud interní kód nenalezne.
        /// </summary>
        public GString IntTryGetVazba(
            GString idExterni,
            string idSegmentu,
            GString ixsExt)
        {
            return this.m_oAppLogic.IntTryGetVazba(idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Vrací idInterni a aktuálně nenalezne.
        /// </summary>
        public GInt16 IntGetVazba(
            GString idExterni,
            string idSegmentu,
            GString ixsExt,
            out GString idInterni)
        {
            return this.m_oAppLogic.IntGetVazba(idExterni, idSegmentu, ixsExt, out idInterni);
        }

        /// <summary>
        /// Do specifikovaného segmentu zapíše novou vazbu mezi interním
        /// a externím kódem.
        /// </summary>
        public void IntNewVazba(
            GString idInterni,
            GString idExterni,
            SegmentEnum idSegmentu,
            GString ixsExt)
        {
            this.m_oAppLogic.IntNewVazba(idInterni, idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Změní vazbu "nyní" na "nově". Když toto nenajde, vytvoří
        /// se nový vstup.
        /// </summary>
        public void IntUpdateVazba(
            GString idInterni,
            GString idExterni,
            SegmentEnum idSegmentu,
            GString ixsExt)
        {
            this.m_oAppLogic.IntUpdateVazba(idInterni, idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Do specifikovaného segmentu zapíše novou vazbu mezi interním
        /// a externím kódem.
        /// </summary>
        public void IntNewVazba(
            GString idInterni,
            GString idExterni,
            string idSegmentu,
            GString ixsExt)
        {
            this.m_oAppLogic.IntNewVazba(idInterni, idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Změní vazbu "nyní" na "nově". Když toto nenajde, vytvoří
        /// se nový vstup.
        /// </summary>
        public void IntUpdateVazba(
            GString idInterni,
            GString idExterni,
            string idSegmentu,
            GString ixsExt)
        {
            this.m_oAppLogic.IntUpdateVazba(idInterni, idExterni, idSegmentu, ixsExt);
        }

        /// <summary>
        /// Na logice se provádí lepší search a nechává více uživateli.
        /// Příznak externího kódu a updatu se již nezadává, resp. nemá pak význam.
        /// </summary>
        public void IntSaveVazba(
            GString idInterni,
            GString idExterni,
            string idSegmentu,
            GString ixsExt,
            bool newRecord,
            bool update)
        {
            m_oAppLogic.IntSaveVazba(idInterni, idExterni, idSegmentu, ixsExt, newRecord, update);
        }

    }
}

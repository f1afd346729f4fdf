using System;
using Telvovio.General;

namespace Telvovio.Rss.Interface
{
	/// <summary>
	/// Získání čísla jednacího ze spisové služby (RSS).
	/// </summary>
	public interface IGIczRssGetCjCaller
	{
		/// <summary>
		/// Text výsledku posledního volání.
		/// </summary>
		string VysledekTxt { get; }

		bool ProcessRss(String ixp, String logPath, ref GInt32 rssNumber, ref GInt32 cjPorCislo, ref GInt32 cjRok, ref GString cjDen);
	}
}

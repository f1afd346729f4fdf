// Náhrada spisové služby RSS (SOAP, stand-in): každý požadavek GetCj dostane další číslo jednací,
// průběžné číslo RSS a pořadové číslo počítané v každém roce zvlášť.
using System.Xml.Linq;

namespace Telvovio.Stubs
{
	public class Rss
	{
		private static readonly XNamespace Ns = "urn:telvovio:rss";
		private readonly Dictionary<int, int> m_oPorCislo = new Dictionary<int, int>();
		private int m_iRssNumber;

		public XElement Handle(XElement request)
		{
			if (request.Name != Ns + "GetCj" || String.IsNullOrWhiteSpace((string)request.Element(Ns + "Ixs")))
				throw new InvalidOperationException("Neznámý požadavek " + request.Name);
			DateTime today = DateTime.Today;
			lock (this)
			{
				m_oPorCislo[today.Year] = m_oPorCislo.GetValueOrDefault(today.Year) + 1;
				return new XElement(Ns + "GetCjResponse", new XElement(Ns + "RssNumber", ++m_iRssNumber), new XElement(Ns + "PorCislo", m_oPorCislo[today.Year]),
					new XElement(Ns + "Rok", today.Year), new XElement(Ns + "Den", today.ToString("yyyy-MM-dd")));
			}
		}
	}
}

// Náhrada přihlašovací služby Login (SOAP, plain stand-in): LoginResult je nový token sezení, který nese in1.
using System.Xml.Linq;

namespace Telvovio.Stubs
{
	public static class Login
	{
		private static readonly XNamespace Ns = "http://tempuri.org/";

		public static XElement Handle(XElement request)
		{
			if (request.Name != Ns + "Login")
				throw new InvalidOperationException("Neznámý požadavek " + request.Name);
			return new XElement(Ns + "LoginResponse", new XElement(Ns + "LoginResult", (string)request.Element(Ns + "in1") + ":" + Guid.NewGuid().ToString("N")));
		}
	}
}

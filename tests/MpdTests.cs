/*
 * Tests GWsMpdClient and GAutSupport.CallWs against the /mpd and /login stub servers. The MPD test
 * uploads two batches, one into the licence subfolder and one into the shared folder, then lists,
 * downloads and deletes them in that order, each step relying on the one before. List answers are
 * file names joined by semicolons, and failures come back as GException with a number per
 * operation.
 */
using System.IO;
using Telvovio.General;
using Telvovio.Int.Client;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class MpdTests
	{
		private readonly string m_sUrl = StubsAddress + "/mpd";
		private readonly GWsMpdClient m_oClient = new GWsMpdClient();

		/// <summary>
		/// The licence LIC1 makes the list cover the LIC1 subfolder of remotePath, and shared adds
		/// batches stored directly in remotePath.
		/// </summary>
		private string List(string remotePath, bool shared)
		{
			return m_oClient.SeznamDavek(m_sUrl, "user", "pwd", "PasswordDigest", null, null, 10, null, remotePath, "LIC1", shared);
		}

		[Fact]
		public void UploadListDownloadDelete()
		{
			string local = TempDir(), remote = "R" + Run;
			File.WriteAllText(Path.Combine(local, "AUD32"), "davka 1");
			File.WriteAllText(Path.Combine(local, "BOM33"), "davka 2");
			m_oClient.UlozeniDavky(m_sUrl, "user", "pwd", null, null, null, 10, null, remote + "/LIC1", "AUD32", local);
			m_oClient.UlozeniDavky(m_sUrl, "user", "pwd", null, null, null, 10, null, remote, "BOM33", local);

			// Without shared only AUD32 from the licence folder is listed; with it BOM33 follows.
			Assert.Equal("AUD32", List(remote, false));
			Assert.Equal("AUD32;BOM33", List(remote, true));

			string target = TempDir();
			m_oClient.StazeniDavky(m_sUrl, null, null, null, null, null, 10, null, remote, "BOM33", target);
			Assert.Equal("davka 2", File.ReadAllText(Path.Combine(target, "BOM33")));

			m_oClient.VymazaniDavky(m_sUrl, null, null, null, null, null, 10, null, remote, "BOM33");
			Assert.Equal("AUD32", List(remote, true));
			// Downloading the deleted batch fails with 23200009, and uploading under a blank name
			// with 23200008.
			Assert.Equal(23200009, Assert.Throws<GException>(() => m_oClient.StazeniDavky(m_sUrl, null, null, null, null, null, 10, null, remote, "BOM33", target)).Number);
			Assert.Equal(23200008, Assert.Throws<GException>(() => m_oClient.UlozeniDavky(m_sUrl, null, null, null, null, null, 10, null, remote, " ", local)).Number);
		}

		[Fact]
		public void TestNastaveniAndLoginAnswerOrFail()
		{
			m_oClient.TestNastaveni(m_sUrl, "user", "pwd", null, null, null, 10, null);
			// No stub server is started on port 5099, so the connection test fails with 23200007;
			// CallWs to the same port gives 23200044.
			Assert.Equal(23200007, Assert.Throws<GException>(() => m_oClient.TestNastaveni("http://localhost:5099/mpd", null, null, null, null, null, 5, null)).Number);

			string token = GAutSupport.CallWs(StubsAddress + "/login", "jan", "b", "", "", "", "", "", "", "", "", "", "", "", 10, "Tls12");
			// The login stub answers the user name, a colon and a new random part, so the token
			// starts with jan: and two calls differ; the user a<b>&c comes back unchanged only if
			// the request carries it escaped in the XML.
			Assert.StartsWith("jan:", token);
			Assert.StartsWith("a<b>&c:", GAutSupport.CallWs(StubsAddress + "/login", "a<b>&c", "b", "", "", "", "", "", "", "", "", "", "", "", 10, ""));
			Assert.NotEqual(token, GAutSupport.CallWs(StubsAddress + "/login", "jan", "b", "", "", "", "", "", "", "", "", "", "", "", 10, ""));
			Assert.Equal(23200044, Assert.Throws<GException>(() => GAutSupport.CallWs("http://localhost:5099/login", "jan", "", "", "", "", "", "", "", "", "", "", "", "", 5, "")).Number);
		}
	}
}

/*
 * Checks how GInventarizujUserProcess.Export, used here as a call that takes the full login,
 * rejects bad login arguments. Each of the seven login strings replaced by a blank gives its own
 * number, from 23200048 for faze to 23200054 for the database password in argument order; a wrong
 * password gives 23200057 and an unknown profile 23200056.
 */
using System;
using System.IO;
using Telvovio.General;
using Telvovio.Int.Client;
using Xunit;
using static Telvovio.Int.Tests.TestEnv;

namespace Telvovio.Int.Tests
{
	public class LoginTests
	{
		private static void Export(string[] login)
		{
			GInventarizujUserProcess.Export(login[0], login[1], login[2], 1, login[3], login[4], login[5], login[6], Path.GetTempPath(), Path.GetTempFileName());
		}

		[Fact]
		public void EmptyLoginArgumentIsRefusedWithItsNumber()
		{
			string[] login = { Faze, User, Licence, Datum, Profile, LoginDb, PasswordDb };
			int[] numbers = { 23200048, 23200049, 23200050, 23200051, 23200052, 23200053, 23200054 };
			for (int i = 0; i < login.Length; i++)
			{
				// Each pass clones the valid login and blanks only argument i, so each number
				// belongs to exactly that argument.
				string[] args = (string[])login.Clone();
				args[i] = " ";
				Assert.Equal(numbers[i], Assert.Throws<GArgumentException>(() => Export(args)).Number);
			}
		}

		[Fact]
		public void WrongPasswordAndUnknownProfileFail()
		{
			Assert.Equal(23200057, Assert.ThrowsAny<GException>(() => Export(new[] { Faze, User, Licence, Datum, Profile, LoginDb, "wrong" })).Number);
			Assert.Equal(23200056, Assert.ThrowsAny<GException>(() => Export(new[] { Faze, User, Licence, Datum, "NOPE", LoginDb, PasswordDb })).Number);
		}
	}
}

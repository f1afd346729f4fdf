/*
 * A command-line host that calls a public method of a class in the Telvovio.Int.Client assembly by
 * name, with the arguments given as text. The first argument names the class and the second names
 * the method. If the class has a constructor that takes a GUserProcess, the next eight values log
 * the user in through GGenericUserProcess. Any values left over are matched against the method's
 * overloads and converted by TryConvert. The return value and any out values are printed one per
 * line, and the process is released at the end.
 */
using System;
using System.Linq;
using System.Reflection;
using Telvovio.General;
using Telvovio.General.ApplicationClient;
using Telvovio.General.WinApplication;
using Telvovio.Int.Client;

namespace Telvovio.CallTarget
{
	/// <summary>
	/// Ukázkový hostitel: volá CallTargety sestavení Telvovio.Int.Client tak jako Win32 hostitel.
	/// Použití: CallTarget &lt;Třída&gt; &lt;Metoda&gt; [argumenty...]
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Returns 0 after a successful call. Returns 1 when any exception is caught, and only its
		/// message is printed.
		/// </summary>
		public static int Main(string[] args)
		{
			GGenericUserProcess uProc = null;
			try
			{
				// Passing true makes an unknown class name throw, which is then reported through
				// the catch below.
				Type type = typeof(GIntInit).Assembly.GetType("Telvovio.Int.Client." + args[0], true);
				string[] values = args.Skip(2).ToArray();
				object target = null;
				if (type.GetConstructor(new[] { typeof(GUserProcess) }) != null)
				{
					// klientský protokol: prvních osm argumentů je přihlášení
					uProc = new GGenericUserProcess();
					// The eight login values are used in order: faze, user, licence, logPorCislo,
					// datumPrihlaseni, profile, loginDb, passwordDb. Fewer than eight values, or
					// text that is not a number or a date in the fourth and fifth positions,
					// throws before any call is made.
					uProc.InitializeAsWin32Application(values[0], values[1], values[2], int.Parse(values[3]), DateTime.Parse(values[4]), values[5], values[6], values[7]);
					target = Activator.CreateInstance(type, uProc);
					values = values.Skip(8).ToArray();
				}

				// Overloads with more out parameters are tried first. A method found under the
				// same name with more outputs therefore wins whenever its input count matches.
				foreach (MethodInfo method in type.GetMethods().Where(m => m.Name == args[1]).OrderByDescending(m => m.GetParameters().Count(p => p.IsOut)))
				{
					ParameterInfo[] parameters = method.GetParameters();
					object[] call = new object[parameters.Length];
					int i = 0;
					// Each non-out parameter takes the next value in order, and out parameters are
					// skipped. For example, (int a, out string b, string c) with values "5","x"
					// sets a=5 and c="x", while b is filled by the call. All stops at the first
					// failed conversion and moves on to the next overload.
					if (parameters.Count(p => !p.IsOut) != values.Length
						|| !parameters.All(p => p.IsOut || TryConvert(values[i++], p.ParameterType, out call[p.Position])))
						continue;

					// A class without a GUserProcess constructor gets a parameterless instance. It
					// is created only when an instance method is actually chosen.
					if (!method.IsStatic && target == null)
						target = Activator.CreateInstance(type);
					object result = method.Invoke(method.IsStatic ? null : target, call);
					if (method.ReturnType != typeof(void))
						Console.WriteLine(result);
					foreach (ParameterInfo p in parameters.Where(p => p.IsOut))
						Console.WriteLine(call[p.Position]);
					return 0;
				}
				throw new ArgumentException(args[0] + "." + args[1] + ": žádná metoda pro " + values.Length + " argumentů");
			}
			catch (Exception exc)
			{
				// Reflection wraps exceptions thrown by the invoked method, so the inner
				// exception's message is shown instead.
				Console.WriteLine((exc is TargetInvocationException ? exc.InnerException : exc).Message);
				return 1;
			}
			finally
			{
				// IsInitialized is false when the login threw partway through, so Release runs
				// only for a process that was fully set up.
				if (uProc != null && uProc.IsInitialized)
					uProc.Release();
			}
		}

		/// <summary>
		/// Převede text na typ parametru (string, int, bool, DateTime, GString, výčet).
		/// </summary>
		private static bool TryConvert(string text, Type type, out object value)
		{
			try
			{
				// GString uses its implicit conversion from string. Enums accept a member name or
				// a numeric text. Every other type goes through Convert.ChangeType with the
				// current culture.
				value = type == typeof(GString) ? (GString)text
					: type.IsEnum ? Enum.Parse(type, text)
					: Convert.ChangeType(text, type);
				return true;
			}
			catch (Exception)
			{
				// Any conversion error becomes false, which lets Main try the next overload
				// instead of failing.
				value = null;
				return false;
			}
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Telvovio.General
{
	/// <summary>
	/// Značka objektů systému.
	/// </summary>
	public interface IGObject
	{
	}

	/// <summary>
	/// Společné převody hodnot.
	/// </summary>
	public static class GCommon
	{
		/// <summary>
		/// Převede hodnotu na datum, jinak vrátí výchozí hodnotu.
		/// </summary>
		public static DateTime Parse(object value, DateTime defaultValue)
		{
			DateTime result;
			return value != null && DateTime.TryParse(value.ToString(), out result) ? result : defaultValue;
		}

		/// <summary>
		/// Vrátí řetězec bez mezer na okrajích, místo null prázdný.
		/// </summary>
		public static string NotNullTrimmed(this string value)
		{
			return (value ?? String.Empty).Trim();
		}
	}

	/// <summary>
	/// Přístup k vloženým prostředkům sestavení.
	/// </summary>
	public static class GResources
	{
		/// <summary>
		/// Vrátí vložený prostředek volajícího sestavení, jehož název končí daným názvem.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Stream GetResourceStream(string name)
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase));
			if (resource == null)
				throw new GException(23200055, typeof(GResources).Assembly, assembly.GetName().Name, name);
			return assembly.GetManifestResourceStream(resource);
		}
	}
}

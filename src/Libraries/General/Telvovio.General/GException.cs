/*
 * An exception that carries an error number and a message number. The message text always starts
 * with the number. All constructors feed into Format, which joins the arguments or text after the
 * number and appends the inner exception's message in parentheses. GArgumentException and
 * GArgumentNullException are thin subclasses built the same way.
 */
using System;
using System.Reflection;

namespace Telvovio.General
{
	/// <summary>
	/// Výjimka systému s číslem chyby; zpráva začíná číslem, pak následuje text nebo argumenty.
	/// </summary>
	public class GException : Exception
	{
		private readonly int m_iNumber;
		private readonly int m_iMessageNumber;

		/// <summary>
		/// The message number defaults to the error number.
		/// </summary>
		public GException(int number, Assembly assembly, params object[] args)
			: this(number, number, assembly, null, args) { }

		public GException(int number, Assembly assembly, Exception inner, params object[] args)
			: this(number, number, assembly, inner, args) { }

		public GException(int number, int messageNumber, Assembly assembly, params object[] args)
			: this(number, messageNumber, assembly, null, args) { }

		/// <summary>
		/// The arguments are joined with ", ". For example, 23200057 with args "P","L" and an inner
		/// exception with message "M" gives "23200057: P, L (M)". A null args array is treated as
		/// empty.
		/// </summary>
		public GException(int number, int messageNumber, Assembly assembly, Exception inner, params object[] args)
			: base(Format(number, String.Join(", ", args ?? new object[0]), inner), inner)
		{
			m_iNumber = number;
			m_iMessageNumber = messageNumber;
		}

		/// <summary>
		/// This constructor takes ready-made text and has no inner exception.
		/// </summary>
		public GException(int number, int messageNumber, string text)
			: base(Format(number, text, null))
		{
			m_iNumber = number;
			m_iMessageNumber = messageNumber;
		}

		/// <summary>
		/// Číslo chyby.
		/// </summary>
		public int Number { get { return m_iNumber; } }

		/// <summary>
		/// Číslo zprávy chyby.
		/// </summary>
		public int MessageNumber { get { return m_iMessageNumber; } }

		private static string Format(int number, string text, Exception inner)
		{
			// With an empty text the message is just the number and a colon, for example "5: ".
			return number + ": " + text + (inner == null ? String.Empty : " (" + inner.Message + ")");
		}
	}

	/// <summary>
	/// Chybný argument.
	/// </summary>
	public class GArgumentException : GException
	{
		/// <summary>
		/// The parameter name becomes the whole text of the message.
		/// </summary>
		public GArgumentException(int number, string paramName)
			: base(number, typeof(GArgumentException).Assembly, paramName) { }
	}

	/// <summary>
	/// Chybějící argument.
	/// </summary>
	public class GArgumentNullException : GException
	{
		/// <summary>
		/// Without arguments the message is only the number followed by ": ".
		/// </summary>
		public GArgumentNullException(int number)
			: base(number, typeof(GArgumentNullException).Assembly) { }
	}
}

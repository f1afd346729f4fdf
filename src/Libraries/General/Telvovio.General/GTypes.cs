using System;

namespace Telvovio.General
{
	/// <summary>
	/// Řetězcová hodnota systému.
	/// </summary>
	public class GString
	{
		private readonly string m_sValue;

		public GString(string value)
		{
			m_sValue = value;
		}

		/// <summary>
		/// Základní hodnota.
		/// </summary>
		public string BaseValue { get { return m_sValue; } }

		/// <summary>
		/// Základní hodnota bez mezer na okrajích, nikdy null.
		/// </summary>
		public string BaseValueTrimmed { get { return m_sValue.NotNullTrimmed(); } }

		public static implicit operator GString(string value) { return value == null ? null : new GString(value); }
		public static implicit operator string(GString value) { return value == null ? null : value.m_sValue; }
		public override string ToString() { return m_sValue; }
	}

	/// <summary>
	/// Celočíselná hodnota systému (32 bitů).
	/// </summary>
	public class GInt32
	{
		private readonly int m_iValue;

		public GInt32(int value)
		{
			m_iValue = value;
		}

		public int BaseValue { get { return m_iValue; } }

		public static implicit operator GInt32(int value) { return new GInt32(value); }
		public override string ToString() { return m_iValue.ToString(); }
	}

	/// <summary>
	/// Celočíselná hodnota systému (16 bitů).
	/// </summary>
	public class GInt16
	{
		private readonly short m_iValue;

		public GInt16(short value)
		{
			m_iValue = value;
		}

		public short BaseValue { get { return m_iValue; } }

		public static implicit operator GInt16(short value) { return new GInt16(value); }
		public override string ToString() { return m_iValue.ToString(); }
	}

	/// <summary>
	/// Datum a čas systému.
	/// </summary>
	public class GDateTime
	{
		private readonly DateTime m_dtValue;

		public GDateTime(DateTime value)
		{
			m_dtValue = value;
		}

		public DateTime Value { get { return m_dtValue; } }

		/// <summary>
		/// Převede text na datum; neplatný text vyhodí výjimku.
		/// </summary>
		public static GDateTime Parse(string text)
		{
			return new GDateTime(DateTime.Parse(text));
		}

		public static implicit operator GDateTime(DateTime value) { return new GDateTime(value); }
		public static explicit operator DateTime(GDateTime value) { return value.m_dtValue; }
		public override string ToString() { return m_dtValue.ToString(); }
	}
}

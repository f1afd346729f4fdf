using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Telvovio.General.ApplicationClient;

namespace Telvovio.General.ApplicationInterface
{
	/// <summary>
	/// Katalog komponent: která třída obsluhuje které rozhraní (podle souboru nastavení).
	/// </summary>
	public static class GComponentCatalog
	{
		/// <summary>
		/// Soubor nastavení dodávaný s klientem.
		/// </summary>
		public const string SettingsFile = "Telvovio.Settings.xml";

		private static readonly Dictionary<Type, object> m_oInstances = new Dictionary<Type, object>();
		private static XmlDocument m_oSettings;

		/// <summary>
		/// Nastavení načtené ze souboru vedle sestavení.
		/// </summary>
		public static XmlDocument Settings
		{
			get
			{
				lock (m_oInstances)
				{
					if (m_oSettings == null)
					{
						XmlDocument settings = new XmlDocument();
						settings.Load(Path.Combine(AppContext.BaseDirectory, SettingsFile));
						m_oSettings = settings;
					}
					return m_oSettings;
				}
			}
		}

		/// <summary>
		/// Vrátí prvek nastavení daného názvu, jehož atribut má danou hodnotu, jinak null.
		/// </summary>
		public static XmlElement FindSetting(string element, string attribute, string value)
		{
			foreach (XmlElement e in Settings.GetElementsByTagName(element))
				if (e.GetAttribute(attribute) == value)
					return e;
			return null;
		}

		/// <summary>
		/// Nahradí registraci rozhraní T danou instancí.
		/// </summary>
		public static void ReplaceRegistration<T>(T instance)
		{
			lock (m_oInstances)
				m_oInstances[typeof(T)] = instance;
		}

		/// <summary>
		/// Vytvoří registrovanou třídu rozhraní pro daný uživatelský proces, null když není registrována.
		/// </summary>
		public static object CreateObject(Type type, GUserProcess userProcess)
		{
			lock (m_oInstances)
				if (m_oInstances.ContainsKey(type))
					return m_oInstances[type];

			XmlElement component = FindSetting("Component", "interface", type.FullName);
			Type implementation = component == null ? null : Type.GetType(component.GetAttribute("class"));
			return implementation == null ? null : Activator.CreateInstance(implementation, userProcess);
		}
	}
}

/*
 * Sends a Login request to a web service through GWsClient and extracts the LoginResult text from
 * the reply. CallWs builds the request body by hand from thirteen string inputs and calls the
 * method. It then searches the response node for the expected element in the tempuri namespace and
 * returns an empty string when that element is absent.
 */
using System;
using Telvovio.General;
using Telvovio.Tools.WsClient;

namespace Telvovio.Int.Client
{
    /// <summary>
    /// Knihovna obsahujici utilitní funkce
    /// </summary>
    public class GAutSupport : IGObject
    {
        private static System.Reflection.Assembly ThisAssembly { get { return System.Reflection.Assembly.GetExecutingAssembly(); } }

        #region Methods

        /// <summary>
        /// Calls the Login web method and returns its trimmed result
        /// </summary>
        public static String CallWs(String url, String in1, String in2, String in3, String in4,
                                              String in5, String in6, String in7, String in8,
                                              String in9, String in10, String in11, String in12,
                                                                   String in13, Int32 timeout, String securityProtocol)
        {
            try
            {
                // A new client is created on every call, so its properties are never shared
                // between calls.
                GWsClient ws = new GWsClient();
                ws.Url = url;
                ws.Name = "Login";
                ws.Timeout = (Int16)timeout;
                ws.SecurityProtocol = securityProtocol.NotNullTrimmed();

                // Each input is trimmed and XML-escaped before insertion, so an in1 of " a<b " is
                // sent as <in1>a&lt;b</in1>. The elements in1 to in13 follow parameter order.
                ws.RequestData = "<Login xmlns='http://tempuri.org/'>" +
                    "<in1>" + System.Security.SecurityElement.Escape(in1.NotNullTrimmed()) + "</in1>" +
                    "<in2>" + System.Security.SecurityElement.Escape(in2.NotNullTrimmed()) + "</in2>" +
                    "<in3>" + System.Security.SecurityElement.Escape(in3.NotNullTrimmed()) + "</in3>" +
                    "<in4>" + System.Security.SecurityElement.Escape(in4.NotNullTrimmed()) + "</in4>" +
                    "<in5>" + System.Security.SecurityElement.Escape(in5.NotNullTrimmed()) + "</in5>" +
                    "<in6>" + System.Security.SecurityElement.Escape(in6.NotNullTrimmed()) + "</in6>" +
                    "<in7>" + System.Security.SecurityElement.Escape(in7.NotNullTrimmed()) + "</in7>" +
                    "<in8>" + System.Security.SecurityElement.Escape(in8.NotNullTrimmed()) + "</in8>" +
                    "<in9>" + System.Security.SecurityElement.Escape(in9.NotNullTrimmed()) + "</in9>" +
                    "<in10>" + System.Security.SecurityElement.Escape(in10.NotNullTrimmed()) + "</in10>" +
                    "<in11>" + System.Security.SecurityElement.Escape(in11.NotNullTrimmed()) + "</in11>" +
                    "<in12>" + System.Security.SecurityElement.Escape(in12.NotNullTrimmed()) + "</in12>" +
                    "<in13>" + System.Security.SecurityElement.Escape(in13.NotNullTrimmed()) + "</in13>" +
                    "</Login>";

                ws.CallWebMethod();

                // All of these must hold: the node exists, it is an element named LoginResponse in
                // the tempuri namespace, and it has children. Otherwise the loop is skipped and an
                // empty string is returned.
                if (ws.ResponseNode != null && ws.ResponseNode.NodeType == System.Xml.XmlNodeType.Element &&
                    ws.ResponseNode.LocalName == "LoginResponse" && ws.ResponseNode.NamespaceURI == "http://tempuri.org/" && ws.ResponseNode.HasChildNodes == true)
                {
                    // Returns on the first matching LoginResult element; text nodes, and elements
                    // that have another name or namespace, are skipped.
                    foreach (System.Xml.XmlNode childNode in ws.ResponseNode.ChildNodes)
                    {
                        if (childNode.NodeType == System.Xml.XmlNodeType.Element &&
                            childNode.LocalName == "LoginResult" && childNode.NamespaceURI == ws.ResponseNode.NamespaceURI)
                            return childNode.InnerText.NotNullTrimmed();
                    }
                }

                // Reached when no usable LoginResult exists, which callers see the same way as a
                // LoginResult containing only whitespace.
                return String.Empty;
            }
            catch (Exception exc)
            {
                // Every exception is wrapped with code 23200044 and the url as an extra argument,
                // including a GException raised by the client.
                throw new GException(23200044, ThisAssembly, exc, url);
            }
        }

        #endregion
    }
}

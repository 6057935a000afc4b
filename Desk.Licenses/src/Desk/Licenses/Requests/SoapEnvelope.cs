using System.Security;
using System.Text;

namespace Desk.Licenses.Requests
{
    /// <summary>
    /// Builds the SOAP 1.2 request of an operation of the licence service; the elements are given
    /// as name, value, name, value … and a null value is sent as an empty element.
    /// </summary>
    internal static class SoapEnvelope
    {
        internal static string Build(string operation, params string[] namesAndValues)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            stringBuilder.AppendLine("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
            stringBuilder.AppendLine("<soap12:Body>");
            stringBuilder.AppendLine("<" + operation + " xmlns=\"http://tempuri.org/\">");
            for (int i = 0; i < namesAndValues.Length; i += 2)
                stringBuilder.AppendLine("<" + namesAndValues[i] + ">" + SecurityElement.Escape(namesAndValues[i + 1]) + "</" + namesAndValues[i] + ">");
            stringBuilder.AppendLine("</" + operation + ">");
            stringBuilder.AppendLine("</soap12:Body>");
            stringBuilder.AppendLine("</soap12:Envelope>");
            return stringBuilder.ToString();
        }
    }
}

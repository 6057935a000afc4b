namespace Desk.Licenses.Model.Logout
{
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP 1.2 envelope of the reply to Logout; its body is EnvelopeBody in Logout.cs.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.w3.org/2003/05/soap-envelope", IsNullable = false)]
    public class Envelope
    {
        public EnvelopeBody Body { get; set; }
    }
}

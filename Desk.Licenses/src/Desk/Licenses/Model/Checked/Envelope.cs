namespace Desk.Licenses.Model.Checked
{
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP 1.2 envelope of the reply to PreCheckLicenseChecked.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.w3.org/2003/05/soap-envelope", IsNullable = false)]
    public class Envelope
    {
        public EnvelopeBody Body { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public class EnvelopeBody
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/")]
        public PreCheckLicenseCheckedResponse PreCheckLicenseCheckedResponse { get; set; }
    }
}

namespace Desk.Licenses.Model.AddCount
{
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP 1.2 envelope of the reply to AddLicenseCount.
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
        public AddLicenseCountResponse AddLicenseCountResponse { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/")]
    public class AddLicenseCountResponse
    {
        public AddLicenseCountResult AddLicenseCountResult { get; set; }
    }

    /// <summary>
    /// Data is false when the element is missing.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/")]
    public class AddLicenseCountResult
    {
        public bool Data { get; set; }
    }
}

namespace Desk.Licenses.Model.SetLicenseValue
{
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP 1.2 envelope of the reply to AddLicenseValue.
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
        public AddLicenseValueResponse AddLicenseValueResponse { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/")]
    public class AddLicenseValueResponse
    {
        public AddLicenseValueResult AddLicenseValueResult { get; set; }
    }

    /// <summary>
    /// Data is false when the element is missing.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/")]
    public class AddLicenseValueResult
    {
        public bool Data { get; set; }
    }
}

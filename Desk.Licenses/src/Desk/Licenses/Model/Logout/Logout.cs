namespace Desk.Licenses.Model.Logout
{
    using System.Xml.Serialization;

    /// <summary>
    /// Body of a SOAP 1.2 envelope. The body sits in the soap-envelope namespace, while the
    /// LogoutResponse inside it uses tempuri.org, as set on the property.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public class EnvelopeBody
    {

        private LogoutResponse logoutResponseField;

        /// <summary>
        /// Without this namespace the serializer would look for LogoutResponse in the envelope
        /// namespace and leave this property null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/")]
        public LogoutResponse LogoutResponse
        {
            get
            {
                return this.logoutResponseField;
            }
            set
            {
                this.logoutResponseField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", IsNullable = false)]
    public class LogoutResponse
    {

        private string logoutResultField;

        /// <summary>
        /// The logout result is an uninterpreted string, and it is null if the element is missing.
        /// </summary>
        public string LogoutResult
        {
            get
            {
                return this.logoutResultField;
            }
            set
            {
                this.logoutResultField = value;
            }
        }
    }
}

namespace Desk.Licenses.Model.Checked {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/", IsNullable=false)]
    public class PreCheckLicenseCheckedResponse {
        
        private PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult preCheckLicenseCheckedResultField;
        
        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult PreCheckLicenseCheckedResult {
            get {
                return this.preCheckLicenseCheckedResultField;
            }
            set {
                this.preCheckLicenseCheckedResultField = value;
            }
        }
    }

    /// <summary>
    /// AnonymousType means this type has no XML type name of its own. It is matched only where it
    /// is nested inside the response.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/")]
    public class PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult {
        
        private bool successField;
        
        private System.Nullable<int> errorCodeField;
        
        private string typeField;
        
        private string customerField;
        
        private string sageNumberField;
        
        private string matchcodeField;
        
        private System.Nullable<System.DateTime> expiriDateField;
        
        private string featuresField;
        
        private string parameterField;
        
        private PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseMessage[] messagesField;
        
        private PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue[] valuesField;
        
        /// <summary>
        /// Success is not nullable, so if the element is absent it reads as false.
        /// </summary>
        public bool Success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
        
        /// <summary>
        /// IsNullable=true writes a missing code as an element with xsi:nil. The reader turns that
        /// back into null, so a null ErrorCode means no code was sent, not code zero.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ErrorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string Customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }
        
        public string SageNumber {
            get {
                return this.sageNumberField;
            }
            set {
                this.sageNumberField = value;
            }
        }
        
        public string Matchcode {
            get {
                return this.matchcodeField;
            }
            set {
                this.matchcodeField = value;
            }
        }
        
        /// <summary>
        /// Nullable like ErrorCode. Null means the reply carried no expiry, and callers must test
        /// HasValue before using the date. The property name must stay ExpiriDate, because it is
        /// the XML element name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> ExpiriDate {
            get {
                return this.expiriDateField;
            }
            set {
                this.expiriDateField = value;
            }
        }
        
        /// <summary>
        /// Features and Parameter stay as raw strings here. Any parsing is left to the caller.
        /// </summary>
        public string Features {
            get {
                return this.featuresField;
            }
            set {
                this.featuresField = value;
            }
        }
        
        public string Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        /// <summary>
        /// Items are read from LicenseMessage elements. IsNullable=true lets nil items come through
        /// as null entries, so loops over Messages must skip nulls. The whole array is null when
        /// the element is missing.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("LicenseMessage", IsNullable=true)]
        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseMessage[] Messages {
            get {
                return this.messagesField;
            }
            set {
                this.messagesField = value;
            }
        }
        
        /// <summary>
        /// Same rules as Messages, using LicenseValue items. Each pair's Token and Value may also
        /// be null.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("LicenseValue", IsNullable=true)]
        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue[] Values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/")]
    public class PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseMessage {
        
        private int idField;
        
        private string titleField;
        
        private string messageField;
        
        private string parameterField;
        
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public string Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/")]
    public class PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue {
        
        private string tokenField;
        
        private string valueField;
        
        public string Token {
            get {
                return this.tokenField;
            }
            set {
                this.tokenField = value;
            }
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}

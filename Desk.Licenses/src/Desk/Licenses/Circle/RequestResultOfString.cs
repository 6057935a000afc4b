using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Desk.Licenses.Circle
{
    /// <summary>
    /// Encapsulates the possible results of requesting a value that are not
    /// exceptions.
    /// </summary>
    [DataContractAttribute(Name = "RequestResultOfString", Namespace = "http://tempuri.org/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    [Serializable()]
    public class RequestResultOfString : IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;

        [OptionalField()]
        private string CaptchaIdField;

        [OptionalField()]
        private string Captcha64Field;

        [OptionalField()]
        private string DataField;

        private bool ErrorField;

        [OptionalField()]
        private string ErrorTextField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        /// <summary>
        /// Identifier of the captcha that needs to be resolved. Can be null.
        /// </summary>
        [DataMemberAttribute(EmitDefaultValue = false)]
        public string CaptchaId
        {
            get
            {
                return this.CaptchaIdField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CaptchaIdField, value) != true))
                {
                    this.CaptchaIdField = value;
                    this.RaisePropertyChanged("CaptchaId");
                }
            }
        }

        /// <summary>
        /// The image of the captcha needed to be resolved.
        /// </summary>
        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string Captcha64
        {
            get
            {
                return this.Captcha64Field;
            }
            set
            {
                if ((object.ReferenceEquals(this.Captcha64Field, value) != true))
                {
                    this.Captcha64Field = value;
                    this.RaisePropertyChanged("Captcha64");
                }
            }
        }

        /// <summary>
        /// The data requested. Is only valid when <see cref="Error" /> 
        /// is false.
        /// </summary>
        [DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string Data
        {
            get
            {
                return this.DataField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DataField, value) != true))
                {
                    this.DataField = value;
                    this.RaisePropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// Whether an error occurred.
        /// </summary>
        [DataMemberAttribute(IsRequired = true, Order = 3)]
        public bool Error
        {
            get
            {
                return this.ErrorField;
            }
            set
            {
                if ((this.ErrorField.Equals(value) != true))
                {
                    this.ErrorField = value;
                    this.RaisePropertyChanged("Error");
                }
            }
        }

        /// <summary>
        /// The error text. Only set when <see cref="Error" />
        /// is true.
        /// </summary>
        [DataMemberAttribute(EmitDefaultValue = false, Order = 4)]
        public string ErrorText
        {
            get
            {
                return this.ErrorTextField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ErrorTextField, value) != true))
                {
                    this.ErrorTextField = value;
                    this.RaisePropertyChanged("ErrorText");
                }
            }
        }

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

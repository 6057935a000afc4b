using System;

namespace Desk.Licenses.Requests
{
    /// <summary>
    /// Request that sets a value of a licence; ToString gives its SOAP envelope.
    /// </summary>
    class NoticeReport
    {
        private string title;

        private string clientcode;

        private string product;

        private string value;

        private string date;

        public void SetTitle(string value) {
            this.title = value;
        }

        public void SetClientCode(string value) {
            this.clientcode = value;
        }

        public void SetProduct(string value) {
            this.product = value;
        }

        public void SetValue(string value) {
            this.value = value;
        }

        public void SetDate(string value) {
            this.date = value;
        }

        public override String ToString()
        {
            return SoapEnvelope.Build("AddLicenseValue", "title", this.title, "clientCode", this.clientcode, "product", this.product, "value", this.value, "date", this.date);
        }
    }
}

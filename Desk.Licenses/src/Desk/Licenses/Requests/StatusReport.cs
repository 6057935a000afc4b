using System;

namespace Desk.Licenses.Requests
{
    /// <summary>
    /// Request of the licence check; ToString gives its SOAP envelope.
    /// </summary>
    class StatusReport
    {
        private string name;

        private string owner;

        private string region;

        private string code;

        private string tag;

        public void SetName(string value) {
            this.name = value;
        }

        public void SetOwner(string value) {
            this.owner = value;
        }

        public void SetRegion(string value) {
            this.region = value;
        }

        public void SetCode(string value) {
            this.code = value;
        }

        public void SetTag(string value) {
            this.tag = value;
        }

        public override String ToString()
        {
            return SoapEnvelope.Build("PreCheckLicenseChecked", "name", this.name, "owner", this.owner, "region", this.region, "code", this.code, "tag", this.tag);
        }
    }
}

using System;

namespace Desk.Licenses.Requests
{
    /// <summary>
    /// Request that adds to the count of a licence; ToString gives its SOAP envelope.
    /// </summary>
    class DiagnosticsReport
    {
        private string host;

        private string port;

        private string path;

        private string level;

        public void SetHost(string value) {
            this.host = value;
        }

        public void SetPort(string value) {
            this.port = value;
        }

        public void SetPath(string value) {
            this.path = value;
        }

        public void SetLevel(string value) {
            this.level = value;
        }

        public override String ToString()
        {
            return SoapEnvelope.Build("AddLicenseCount", "host", this.host, "port", this.port, "path", this.path, "level", this.level);
        }
    }
}

using System;
using System.Text;

namespace App.Reporting
{
    /// <summary>
    /// Holds report connection settings in memory. Setters accept any string, including null or
    /// empty, with no checks.
    /// </summary>
    class ReportSettings
    {
        private string host;

        private string port;

        private string region;

        private string owner;

        private string channel;

        public string GetHost()
        {
            return this.host;
        }

        public void SetHost(string value) {
            this.host = value;
        }

        public string GetPort()
        {
            return this.port;
        }

        public void SetPort(string value) {
            this.port = value;
        }

        public string GetRegion()
        {
            return this.region;
        }

        public void SetRegion(string value) {
            this.region = value;
        }

        public string GetOwner()
        {
            return this.owner;
        }

        public void SetOwner(string value) {
            this.owner = value;
        }

        public string GetChannel()
        {
            return this.channel;
        }

        public void SetChannel(string value) {
            this.channel = value;
        }

        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Every line of this text comes from PropertyNames.StringTable.zfqIi2uh6b, keyed by an
            // integer built from a constant expression. Editing any expression changes which entry
            // is fetched, so keep each one exactly as written.
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-1900715447 ^ -1900723857));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1632479192 << 4 ^ 349855478));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-906980388 ^ -906971178));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(64353534 ^ 64344274));
            // Each field line wraps its value between two table entries. Unset fields are null,
            // and concatenating null adds nothing, so an unset field prints only its surrounding
            // text.
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-276051135 << 5 ^ -243708740) + this.GetHost() + PropertyNames.StringTable.zfqIi2uh6b(-1763284735 ^ -1763291713));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1645458714 ^ 1645449676) + this.GetPort() + PropertyNames.StringTable.zfqIi2uh6b(~1407635154 ^ -1407642155));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-1285011064 ^ -1285002088) + this.GetRegion() + PropertyNames.StringTable.zfqIi2uh6b(2077440768 ^ 2077433392));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-1034042858 ^ -1034033328) + this.GetOwner() + PropertyNames.StringTable.zfqIi2uh6b(-152387647 ^ -152397149));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(377519758 >> 5 ^ 11806336) + this.GetChannel() + PropertyNames.StringTable.zfqIi2uh6b(~1407635154 ^ -1407642443));
            // The closing lines after the fields are fixed text, so the output always has the same
            // number of lines whichever fields are set.
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(243767571 ^ 243776673));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1917158633 >> 5 ^ 59902411));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-1900715447 ^ -1900723111));
            return stringBuilder.ToString();
        }
    }
}

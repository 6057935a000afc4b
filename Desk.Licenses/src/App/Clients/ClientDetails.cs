using System;
using System.Text;

namespace App.Clients
{
    /// <summary>
    /// Client contact details held in memory. Nothing here validates the email address or any other
    /// value.
    /// </summary>
    class ClientDetails
    {
        private string company;

        private string contact;

        private string email;

        public string GetCompany()
        {
            return this.company;
        }

        public void SetCompany(string value) {
            this.company = value;
        }

        public string GetContact()
        {
            return this.contact;
        }

        public void SetContact(string value) {
            this.contact = value;
        }

        public string GetEmail()
        {
            return this.email;
        }

        public void SetEmail(string value) {
            this.email = value;
        }

        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Same layout as ReportSettings.ToString: text is fetched from the string table by
            // computed keys that must stay unchanged. Only the three fields between the header and
            // footer lines vary.
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(64353534 ^ 64346072));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1300935423 ^ 1300926857));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(349764683 ^ 349755457));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(unchecked(-(-1822258288)) ^ 1822249544));
            // A null company, contact or email prints as empty text between its two table entries.
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1353359912 ^ 2077345162 ^ 729497902) + this.GetCompany() + PropertyNames.StringTable.zfqIi2uh6b(-1951835446 ^ -1951826846));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1969789107 ^ 1969798665) + this.GetContact() + PropertyNames.StringTable.zfqIi2uh6b(1897349044 ^ 1897339242));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(-845496631 ^ -845506017) + this.GetEmail() + PropertyNames.StringTable.zfqIi2uh6b(-93160665 << 6 ^ -1667306184));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(1305926927 ^ -648631532 ^ -1803530013));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(967810649 ^ 967818165));
            stringBuilder.AppendLine(PropertyNames.StringTable.zfqIi2uh6b(unchecked(-140006875 - -2042962377) ^ 1902964222));
            return stringBuilder.ToString();
        }
    }
}

/*
 * Builds a license record from one of three sources: an error code with its message, a LicenseData
 * record read from an encrypted XML file, or a check result. ApplyCheckResult later overwrites an
 * existing record's status, expiry, features, parameters, messages and values with a newer check
 * result, and maps its error code to a localized message. LicenseData.FromFile and SaveTo form a
 * file round trip: both derive key and IV from the same localized string, so a file written by
 * SaveTo can be read back by FromFile. ToString gives a one-line summary for a valid license,
 * otherwise the error code and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Licensing;
using Desk.Licenses._localization;
using Desk.Licenses.Model.Checked;

namespace Desk.Licenses.Model
{
    public class License
    {
        /// <summary>
        /// Error-only record: Valid is false and every other property keeps its default, so
        /// Features, Messages, Parameter and Values are null.
        /// </summary>
        internal License(int code, string message)
        {
            this.ErrorCode = code;
            this.ErrorMessage = message;
            this.Valid = false;
        }

        /// <summary>
        /// Builds a record from file data; Valid is not set here and stays false. Messages also
        /// stays null, so callers must null-check it.
        /// </summary>
        internal License(LicenseData data)
        {
            // With a null data argument, the ?. operator makes each of these assignments null,
            // false or default instead of throwing.
            this.Id = data?.Value18;
            this.Customer = data?.Value6;
            this.Matchcode = data?.Value7;
            // Enterprise holds only when Value0 is exactly 2.
            this.Enterprise = data?.Value0 == 2;
            // Splits on commas, drops blank entries and trims the rest, so " a, ,b" becomes ["a",
            // "b"].
            this.Features = data?.Value14?.Split(',').Where(_ => !string.IsNullOrWhiteSpace(_)).Select(_ => _.Trim()).ToList();
            this.Parameter = data?.Value16.ParseKeyValues();
            this.ExpiriDate = data?.Value12;
            this.Values = data?.Value19.ParseKeyValues();
        }

        /// <summary>
        /// Builds a record from a check result and marks it valid whatever the result reports;
        /// ErrorCode stays 0.
        /// </summary>
        internal License(PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult check)
        {
            this.Id = check.SageNumber;
            this.Customer = check.Customer;
            this.Matchcode = check.Matchcode;
            // Enterprise here comes from the parsed type matching LicenseType.Develop, not from a
            // numeric code as in the file-data constructor.
            this.Enterprise = check.Type.ParseLicenseType() == LicenseType.Develop;
            this.Valid = true;
		
            this.Features = check.Features?.Split(',').Where(_ => !string.IsNullOrWhiteSpace(_)).Select(_ => _.Trim()).ToList();
            this.Parameter = check.Parameter.ParseKeyValues();
            this.ExpiriDate = check.ExpiriDate;

            // A null message array is replaced by an empty one, so Messages is never null after
            // this constructor.
            this.Messages = (check.Messages ?? new List<PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseMessage>().ToArray()).Select(m => new LicenseMessage
            {
                Id = m.Id,
                Title = m.Title,
                Message = m.Message,
                Parameter = m.Parameter
            }).ToList();
            
            this.Values = new Dictionary<string, string>();
            if (check.Values != null)
            {
                foreach (var value in check.Values)
                {
                    // When a token appears more than once, the first value wins: tokens A=1 then
                    // A=2 give A=1, and Add never throws on a duplicate.
                    if (!this.Values.Keys.Contains(value.Token))
                    {
                        this.Values.Add(value.Token, value.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Updates an existing record in place. Id, Customer, Matchcode and Enterprise are left as
        /// they were.
        /// </summary>
        internal void ApplyCheckResult(PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult data)
        {
            this.Valid = data.Success;
            // A missing error code becomes 0, which skips the message mapping below.
            this.ErrorCode = data.ErrorCode.GetValueOrDefault();
            this.ExpiriDate = data.ExpiriDate;
            this.Features = data.Features?.Split(',').Where(_ => !string.IsNullOrWhiteSpace(_)).Select(_ => _.Trim()).ToList();
            this.Parameter = data.Parameter.ParseKeyValues();
            this.Messages =  (data.Messages ?? new List<PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseMessage>().ToArray()).Select(m => new LicenseMessage
            {
                Id = m.Id,
                Title = m.Title,
                Message = m.Message,
                Parameter = m.Parameter
            }).ToList();

            this.Values = new Dictionary<string, string>();
            if (data.Values != null)
            {
                foreach (var value in data.Values)
                {
                    if (!this.Values.Keys.Contains(value.Token))
                    {
                        this.Values.Add(value.Token, value.Value);
                    }
                }
            }
            
            // Codes from 1 to 99 and code 0 leave ErrorMessage as it was.
            if (this.ErrorCode > 0)
            {
                if (this.ErrorCode == 100)
                {
                    this.ErrorMessage = Desk.Licenses._localization.Messages.Unknown;
                    return;
                }

                if (this.ErrorCode == 104)
                {
                    this.ErrorMessage = Desk.Licenses._localization.Messages.DemoLizenzSchlüsselIstAbgelaufen;
                    return;
                }

                // Every other code above 100 uses the formatted message; for example, 105 is
                // inserted as {0}.
                if (this.ErrorCode > 100)
                {
                    this.ErrorMessage = string.Format(Desk.Licenses._localization.Messages.X0SerialNumberIsInvalid, ErrorCode);
                    return;
                }
            }
        }

        public string Id { get; set; }
        public string Customer { get; set; }
        public string Matchcode { get; set; }
        public bool Valid { get; set; }
        [Obsolete("Use: 'Enterprise'")] public bool Develop => this.Enterprise;
        public bool Enterprise { get; set; }
        public DateTime? ExpiriDate { get; set; }
        public List<string> Features { get; set; }
        public List<LicenseMessage> Messages { get; set; }
        public Dictionary<string, string> Parameter { get; set; }
        public Dictionary<string, string> Values { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }


        /// <summary>
        /// Separators are added only by some branches. Without features, "PARAMETER:" follows the
        /// matchcode with no "; " in between.
        /// </summary>
        public override string ToString()
        {
            if (this.Valid)
            {
                var s = string.Empty;
                s = this.Customer + "; " + this.Matchcode;
		
                if (this.Enterprise) s += "; ENTERPRISE";
                if (this.Features != null)
                    s += "; FEATURE: " + string.Join(",", this.Features) + "; ";
                if (this.Parameter != null)
                {
                    // Each pair prints through KeyValuePair.ToString, for example "[k, v]".
                    s += "PARAMETER: " + string.Join(",", Parameter.Select(k => k.ToString())) + "; ";
                }

                if (this.ExpiriDate != null)
                {
                    // Compared against local current time; an expiry at exactly this moment counts
                    // as expired.
                    if (this.ExpiriDate.Value > DateTime.Now)
                        s += "VALID UNTIL: " + this.ExpiriDate.Value.Date;
                    else
                        s += "EXPIRED WHEN: " + this.ExpiriDate.Value.Date + "; ";
                }

                return s;
            }
            // Invalid records show only "code: message", for example "104: " followed by the
            // localized demo text.
            return $"{this.ErrorCode}: {this.ErrorMessage}";
        }
    }


    /// <summary>
    /// Flat record that is serialized whole with XmlSerializer, so each public read/write property
    /// is stored in the file.
    /// </summary>
    public class LicenseData
    {
        public string Value1
        {
            get;
            set;
        }

        public string Value2
        {
            get;
            set;
        }

        public string Value3
        {
            get;
            set;
        }

        public string Value4
        {
            get;
            set;
        }

        public string Value5
        {
            get;
            set;
        }

        public string Value6
        {
            get;
            set;
        }

        public string Value7
        {
            get;
            set;
        }

        public DateTime Value8
        {
            get;
            set;
        }

        public string Value9
        {
            get;
            set;
        }

        public int Value0
        {
            get;
            set;
        }

        public DateTime Value10
        {
            get;
            set;
        }

        public DateTime? Value11
        {
            get;
            set;
        }

        public DateTime? Value12
        {
            get;
            set;
        }

        public DateTime? Value13
        {
            get;
            set;
        }

        public bool Value135
        {
            get;
            set;
        }

        public string Value18
        {
            get;
            set;
        }

        public string Value14
        {
            get;
            set;
        }

        public string Value15
        {
            get;
            set;
        }

        public string Value16
        {
            get;
            set;
        }

        public string Value17
        {
            get;
            set;
        }

        public string Value19
        {
            get;
            set;
        }

        public string Value20
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null when the file is missing. A file with the wrong key or corrupted content
        /// makes decryption or deserialization throw.
        /// </summary>
        public static LicenseData FromFile(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                return null;
            }
            
            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            // Key and IV are both the UTF-16 bytes of the same localized string, matching SaveTo;
            // changing either side breaks reading existing files.
            byte[] key = unicodeEncoding.GetBytes(strings.LocalizedMessage03);
            byte[] iV = unicodeEncoding.GetBytes(strings.LocalizedMessage03);
            using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open))
            {
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(LicenseData));
                System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
                // Decrypts while the XML is read, so the plain text is never held as a separate
                // file.
                using (System.Security.Cryptography.CryptoStream stream2 = new System.Security.Cryptography.CryptoStream(stream, rijndaelManaged.CreateDecryptor(key, iV), System.Security.Cryptography.CryptoStreamMode.Read))
                {
                    var result = (LicenseData)xmlSerializer.Deserialize(stream2);
                    return result;
                }
            }
        }

        /// <summary>
        /// Overwrites the target file; an existing file is deleted first.
        /// </summary>
        public void SaveTo(string filename)
        {
            
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(LicenseData));

            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }

            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            byte[] key = unicodeEncoding.GetBytes(strings.LocalizedMessage03);
            byte[] iV = unicodeEncoding.GetBytes(strings.LocalizedMessage03);
            System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
            // Disposing the CryptoStream writes the final padded block, so it must finish before
            // the file stream is closed below, or the file would be truncated.
            using (System.Security.Cryptography.CryptoStream stream2 = new System.Security.Cryptography.CryptoStream(stream, rijndaelManaged.CreateEncryptor(key, iV), System.Security.Cryptography.CryptoStreamMode.Write))
            {
                xmlSerializer.Serialize(stream2, this);
            }
            stream.Close();
        }
    }
}

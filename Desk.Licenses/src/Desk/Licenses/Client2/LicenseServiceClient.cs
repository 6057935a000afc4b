/*
 * Talks to a SOAP-style license web service over HTTP. Each public operation builds a request
 * object, and the checksummed ones first feed an ordered list of texts into a ValueAccumulator
 * whose checksum is stored in the request. The Send methods post the object's ToString() text as
 * text/xml with a SOAPAction header, block until the reply arrives, and parse the returned
 * envelope with LicenseParser. Any exception inside a send is logged, and the same request object
 * is handed to the matching method on Desk.Licenses.Client.LicenseServiceClient. The machine id is
 * read lazily once and cached in _machineId, both for later calls and for that fallback client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using App.Clients;
using App.Licensing;
using Checksums;
using Desk.Licenses.Contracts;
using Desk.Licenses.Model.Checked;
using Desk.Licenses.Requests;
using Desk.Licenses._localization;
using MachineIdSource;

namespace Desk.Licenses.Client2
{
    internal class LicenseServiceClient
    {
        /// <summary>
        /// Not readonly because GetMachineId fills it on first use when the constructor did not
        /// supply it, and every later call reuses it.
        /// </summary>
        private string _machineId;
        /// <summary>
        /// Every checksum built here includes this value, even where a request field is filled from
        /// a parameter instead.
        /// </summary>
        private readonly string _oneClickCode;
        /// <summary>
        /// May be null; each log helper uses ?. so a null logger just drops messages.
        /// </summary>
        private readonly ILogWrapper _log;
        /// <summary>
        /// Base address from application settings; each operation appends its own path, such as
        /// /Logout.
        /// </summary>
        private readonly string _serviceUrl;

        /// <summary>
        /// Leaves _machineId unset, so the first GetMachineId call reads it from the machine.
        /// </summary>
        public LicenseServiceClient(string oneClickCode, ILogWrapper log)
        {
            _serviceUrl = Properties.Settings.Default.LicenseServiceUrl;
            _oneClickCode = oneClickCode;
            _log = log;
        }

        public LicenseServiceClient(string machineId, string oneClickCode, ILogWrapper log)
        {
            _serviceUrl = Properties.Settings.Default.LicenseServiceUrl;
            _machineId = machineId;
            _oneClickCode = oneClickCode;
            _log = log;
        }

        private string GetMachineId()
        {
            LogDebug("Id isteniyor.");

            // Blank or whitespace counts as missing, so a supplied id of "  " is replaced by the
            // reader's value.
            if (string.IsNullOrWhiteSpace(_machineId))
            {
                // The reader is disposed right after the single read.
                using var uniqueCode = new MachineIdReader();
                _machineId = uniqueCode.ReadMachineId();
            }

            LogDebug("Id: " + _machineId);

            return _machineId;
        }

        /// <summary>
        /// Sends a Logout request whose company and contact fields are localized texts and whose
        /// email field carries the one-click code; the reply is returned as a list.
        /// </summary>
        public List<string> ListLicenses()
        {
            var logout = new ClientDetails();
            logout.SetCompany(strings.ValidD332433);
            logout.SetContact(strings.LocalizedMessage14);
            logout.SetEmail(_oneClickCode);

            return SendLogout(logout);
        }

        private List<string> SendLogout(ClientDetails requestCheck)
        {
            LogDebug("Log out isteniyor.");

            try
            {
                var client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Post, _serviceUrl + "/Logout");
                request.Headers.Add("SOAPAction", "http://tempuri.org/Logout");
                var content = new StringContent(requestCheck.ToString(), null, "text/xml");
                request.Content = content;
                // GetAwaiter().GetResult() blocks the calling thread and rethrows the original
                // exception rather than an AggregateException, so it lands in the catch below. A
                // non-success HTTP status does not throw, and its body is still passed to the
                // parser.
                var response = client.SendAsync(request).GetAwaiter().GetResult();

                if (response != null) LogDebug($"Response is received: {response.StatusCode}");

                var responseAsString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (!string.IsNullOrWhiteSpace(responseAsString))
                    LogDebug($"Response is deserialize: {responseAsString}");

                var deserialize = LicenseParser.DeserializeXml<Desk.Licenses.Model.Logout.Envelope>(responseAsString);

                // The result is semicolon-separated; Split keeps empty parts, so "A;B;" becomes A,
                // B and an empty last entry.
                if (!string.IsNullOrWhiteSpace(deserialize?.Body?.LogoutResponse?.LogoutResult))
                    return deserialize?.Body?.LogoutResponse?.LogoutResult.Split(';').ToList();

                LogWarn("Deserialize sonucu boş.");
            }
            catch (Exception e)
            {
                LogWarn(e);

                // Any failure, whether network or parsing, retries once through the other client
                // with the machine id as currently cached; this is null when the two-argument
                // constructor was used and no pre-check has read the id yet.
                return new Desk.Licenses.Client.LicenseServiceClient(_machineId, _oneClickCode, _log).Logout(requestCheck);
            }

            // A blank result gives callers an empty list, not null.
            return new List<string>();
        }

        /// <summary>
        /// The checksum covers "1", "4", the license, this instance's one-click code, the machine
        /// id and the machine name, in that order. The report itself carries the oneClickCode
        /// argument as owner and the product as region.
        /// </summary>
        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult
            PreCheckLicense(string license, string oneClickCode, string product)
        {
            var requestHash = new ValueAccumulator();
            requestHash.AddText("1");
            requestHash.AddText("4");
            requestHash.AddText(license);
            requestHash.AddText(_oneClickCode);
            requestHash.AddText(GetMachineId());
            requestHash.AddText(Environment.MachineName);

            var requestCheck = new StatusReport();
            requestCheck.SetName(license);
            requestCheck.SetOwner(oneClickCode);
            requestCheck.SetRegion(product);
            requestCheck.SetCode(Environment.MachineName);
            // Adding, removing or reordering any AddText call above changes this value.
            requestCheck.SetTag(requestHash.ComputeChecksum());

            return SendPreCheck(requestCheck);
        }

        /// <summary>
        /// Same flow as PreCheckLicense but with leading values "1" and "0". Here the product is
        /// hashed, and the machine id is sent as region.
        /// </summary>
        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult PreCheckLicenseKey(string product)
        {
            var requestHash = new ValueAccumulator();
            requestHash.AddText("1");
            requestHash.AddText("0");
            requestHash.AddText(product);
            requestHash.AddText(_oneClickCode);
            requestHash.AddText(GetMachineId());
            requestHash.AddText(Environment.MachineName);

            var requestCheck = new StatusReport();
            requestCheck.SetName(product);
            requestCheck.SetOwner(_oneClickCode);
            // Returns the id cached by the hashing step above, so the reader runs at most once per
            // instance.
            requestCheck.SetRegion(GetMachineId());
            requestCheck.SetCode(Environment.MachineName);
            requestCheck.SetTag(requestHash.ComputeChecksum());

            return SendPreCheck(requestCheck);
        }

        /// <summary>
        /// Public so callers can send a prebuilt report. Returns null when the reply parses to no
        /// envelope or has no result.
        /// </summary>
        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult SendPreCheck(StatusReport requestCheck)
        {
            LogDebug("Check isteniyor.");

            try
            {
                var client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Post, _serviceUrl + "/PreCheckLicenseChecked");
                request.Headers.Add("SOAPAction", "http://tempuri.org/PreCheckLicenseChecked");
                var content = new StringContent(requestCheck.ToString(), null, "text/xml");
                request.Content = content;
                var response = client.SendAsync(request).GetAwaiter().GetResult();

                if (response != null) LogDebug($"Response is received: {response.StatusCode}");

                var responseAsString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (!string.IsNullOrWhiteSpace(responseAsString))
                    LogDebug("Response is deserialize: " + responseAsString);

                var deserialize = LicenseParser.DeserializeXml<Desk.Licenses.Model.Checked.Envelope>(responseAsString);

                return deserialize?.Body.PreCheckLicenseCheckedResponse?.PreCheckLicenseCheckedResult;
            }
            catch (Exception e)
            {
                LogWarn(e);

                // Returns whatever the other client's PreCheckLicense yields for the same report.
                return new Desk.Licenses.Client.LicenseServiceClient(_machineId, _oneClickCode, _log).PreCheckLicense(requestCheck);
            }
        }

        /// <summary>
        /// Hashes "2", "1", the license, the one-click code and the count as text; for example,
        /// value 5 is sent and hashed as "5".
        /// </summary>
        public bool AddLicenseCount(string license, int value)
        {
            var requestHash = new ValueAccumulator();
            requestHash.AddText("2");
            requestHash.AddText("1");
            requestHash.AddText(license);
            requestHash.AddText(_oneClickCode);
            requestHash.AddText(value.ToString());

            var requestCheck = new DiagnosticsReport();
            requestCheck.SetHost(license);
            requestCheck.SetPort(_oneClickCode);
            requestCheck.SetPath(value.ToString());
            requestCheck.SetLevel(requestHash.ComputeChecksum());

            return AddLicenseCount(requestCheck);
        }

        public bool AddLicenseCount(DiagnosticsReport data)
        {
            LogDebug("AddLicenseCount isteniyor.");

            try
            {
                var client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Post, _serviceUrl + "/AddLicenseCount");
                request.Headers.Add("SOAPAction", "http://tempuri.org/AddLicenseCount");
                var content = new StringContent(data.ToString(), null, "text/xml");
                request.Content = content;
                var response = client.SendAsync(request).GetAwaiter().GetResult();

                if (response != null) LogDebug($"Response is received: {response.StatusCode}");

                var responseAsString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (!string.IsNullOrWhiteSpace(responseAsString))
                    LogDebug("Response is deserialize: " + responseAsString);

                var deserialize = LicenseParser.DeserializeXml<Desk.Licenses.Model.AddCount.Envelope>(responseAsString);

                // False when the reply lacks an envelope, body, response, result or Data.
                return deserialize?.Body?.AddLicenseCountResponse?.AddLicenseCountResult?.Data ?? false;
            }
            catch (Exception e)
            {
                LogWarn(e);

                // On any exception the same report is resent through the other client, and its
                // answer is returned.
                return new Desk.Licenses.Client.LicenseServiceClient(_machineId, _oneClickCode, _log).AddLicenseCount(data);
            }
        }

        /// <summary>
        /// The checksum takes "2", "0", then the key, the one-click code, the product and the
        /// value, in that order, and is stored in the report's date field.
        /// </summary>
        public bool SetLicenseValue(string licenseKey, string product, string value)
        {
            var requestHash = new ValueAccumulator();
            requestHash.AddText("2");
            requestHash.AddText("0");
            requestHash.AddText(licenseKey);
            requestHash.AddText(_oneClickCode);
            requestHash.AddText(product);
            requestHash.AddText(value.ToString());

            var requestCheck = new NoticeReport();
            requestCheck.SetTitle(licenseKey);
            requestCheck.SetClientCode(_oneClickCode);
            requestCheck.SetProduct(product);
            requestCheck.SetValue(value);
            requestCheck.SetDate(requestHash.ComputeChecksum());

            return SendSetLicenseValue(requestCheck);
        }

        /// <summary>
        /// Posts to the AddLicenseValue action, and its fallback calls AddLicenseValue on the other
        /// client.
        /// </summary>
        public bool SendSetLicenseValue(NoticeReport data)
        {
            LogDebug("AddLicenseValue isteniyor.");

            try
            {
                var client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Post, _serviceUrl + "/AddLicenseValue");
                request.Headers.Add("SOAPAction", "http://tempuri.org/AddLicenseValue");
                var content = new StringContent(data.ToString(), null, "text/xml");
                request.Content = content;
                var response = client.SendAsync(request).GetAwaiter().GetResult();

                if (response != null) LogDebug($"Response is received: {response.StatusCode}");

                var responseAsString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (!string.IsNullOrWhiteSpace(responseAsString))
                    LogDebug("Response is deserialize: " + responseAsString);

                var deserialize = LicenseParser.DeserializeXml<Model.SetLicenseValue.Envelope>(responseAsString);

                // False when any level of the parsed reply is missing.
                return deserialize?.Body?.AddLicenseValueResponse?.AddLicenseValueResult?.Data ?? false;
            }
            catch (Exception e)
            {
                LogWarn(e);

                return new Desk.Licenses.Client.LicenseServiceClient(_machineId, _oneClickCode, _log).AddLicenseValue(data);
            }
        }

        /// <summary>
        /// Logging helpers; each one tolerates a null logger.
        /// </summary>
        private void LogDebug(string message)
        {
            _log?.Debug(message);
        }

        private void LogInfo(string message)
        {
            _log?.Info(message);
        }

        private void LogWarn(string message)
        {
            _log?.Warn(message);
        }

        private void LogWarn(Exception exception)
        {
            _log?.Warn(exception);
        }

        private void LogError(string message)
        {
            _log?.Error(message);
        }

        private void LogError(Exception exception)
        {
            _log?.Error(exception);
        }
    }
}

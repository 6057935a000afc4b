/*
 * Sends license requests to a remote service over HTTP and turns the XML replies into simple
 * results. Each public operation builds a new RestSharp client for _baseUrl plus an
 * operation-specific path and posts the request object's ToString() text as the body, with two
 * headers looked up in PropertyNames.StringTable. It logs the status and raw content, then parses
 * the content through LicenseParser.DeserializeXml into an envelope type specific to that
 * operation. The only state shared between calls is the fields set by the constructors, so the
 * operations do not depend on call order. Every operation catches all exceptions, logs them, and
 * falls back to an empty list, null or false.
 */
#pragma warning disable 1591

namespace Desk.Licenses.Client
{
    using System.Linq;

    internal class LicenseServiceClient {
        
        /// <summary>
        /// Set only by the three-argument constructor, so it stays null when the two-argument
        /// constructor is used.
        /// </summary>
        private string _userName;
        
        private readonly string _password;
        
        private readonly Desk.Licenses.Contracts.ILogWrapper _logger;
        /// <summary>
        /// Prefix for every request address: each operation appends its own path looked up in the
        /// string table.
        /// </summary>
        private readonly string _baseUrl;

        public LicenseServiceClient(
            string password,
            Desk.Licenses.Contracts.ILogWrapper logger)
        {
            // The base address is looked up with a different key than in the other constructor, so
            // the two constructors can target different addresses.
            _baseUrl = PropertyNames.StringTable.zfqIi2uh6b(-1302377555 ^ -1302378649);
            _password = password;
            _logger = logger;
        }

        public LicenseServiceClient(
            string userName,
            string password,
            Desk.Licenses.Contracts.ILogWrapper logger)
        {
            _baseUrl = PropertyNames.StringTable.zfqIi2uh6b(1897349044 ^ 1897345918);
            _userName = userName;
            _password = password;
            _logger = logger;
        }

        internal System.Collections.Generic.List<string> Logout(App.Clients.ClientDetails details) {
            
            try {
                // A new RestClient is built on every call, so no connection or cookie state
                // carries over between operations.
                RestSharp.RestClient client = new RestSharp.RestClient(_baseUrl + PropertyNames.StringTable.zfqIi2uh6b(~1407635154 ^ -1407632265));
                RestSharp.RestRequest request = new RestSharp.RestRequest();
                request.Method = RestSharp.Method.POST;
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(1969789107 ^ 1969785065),
                    PropertyNames.StringTable.zfqIi2uh6b(1897349044 ^ 1897345662)
                );
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(-1895632617 ^ -1895629717),
                    PropertyNames.StringTable.zfqIi2uh6b(-(235946878) ^ -235949802)
                );
                // The request body is exactly what ClientDetails.ToString() produces, so any
                // change to that formatting changes what the service receives.
                string body = details.ToString();
                request.AddParameter(
                    PropertyNames.StringTable.zfqIi2uh6b(-(235946878) ^ -235949752),
                    body,
                    RestSharp.ParameterType.RequestBody
                );
                // RestSharp reports HTTP error statuses through the response rather than by
                // throwing, so the status is only logged below and the content still goes on to be
                // parsed.
                RestSharp.IRestResponse response = client.Execute(request);

                if (response != null) {
                    LogDebug(
                        string.Format(
                            PropertyNames.StringTable.zfqIi2uh6b(1993682382 ^ 1993686456),
                            response.StatusCode, response.StatusDescription
                        )
                    );
                }

                if (!string.IsNullOrWhiteSpace(response.Content)) {
                    LogDebug(
                        PropertyNames.StringTable.zfqIi2uh6b(-906980388 ^ -906977840) + response.Content
                    );
                }

                // Parsing is done by the shared LicenseParser helper, and the nested envelope type
                // fixes which XML structure is accepted for this operation.
                Desk.Licenses.Model.Logout.Envelope envelope = App.Licensing.LicenseParser.DeserializeXml<Desk.Licenses.Model.Logout.Envelope>(
                    response.Content
                );

                // The null-conditional chain treats a missing envelope, body or response element
                // like an empty result. A result of "a;b" becomes ["a","b"], and because Split
                // runs without options, "a;;b" becomes ["a","","b"] with the empty entry kept.
                if (!string.IsNullOrWhiteSpace(envelope?.Body?.LogoutResponse?.LogoutResult)) {
                    return envelope?.Body?.LogoutResponse?.LogoutResult
                        .Split(';').ToList<string>();
                }
                // An empty or missing result is logged as a warning, and control falls through to
                // the empty list below.
                LogWarn(
                    PropertyNames.StringTable.zfqIi2uh6b(523216956 ^ 523216394)
                );
                
            } catch (System.Exception ex) {
                LogError(ex);
            }

            // An empty list is returned both when the service gave no result and after a caught
            // exception, so callers cannot tell the two apart.
            return new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Returns the parsed result object from the pre-check reply, or null when parsing yields
        /// nothing or any step throws.
        /// </summary>
        internal Desk.Licenses.Model.Checked.PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult PreCheckLicense(Desk.Licenses.Requests.StatusReport report) {
            
            try {
                RestSharp.RestClient      client = new RestSharp.RestClient(
                    _baseUrl + PropertyNames.StringTable.zfqIi2uh6b(377519758 >> 5 ^ 11800238)
                );
                RestSharp.RestRequest     request = new RestSharp.RestRequest();
                request.Method = RestSharp.Method.POST;
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(-233499791 ^ -233503957),
                    PropertyNames.StringTable.zfqIi2uh6b(~1407635154 ^ -1407632153)
                );
                unchecked {
                    request.AddHeader(
                        PropertyNames.StringTable.zfqIi2uh6b(-(1192540528) ^ -1192539156),
                        PropertyNames.StringTable.zfqIi2uh6b(-308649986 - -926241803 ^ 617593525)
                    );
                }
                // The body is the StatusReport's ToString() text, so its formatting defines the
                // payload.
                string                    body = report.ToString();
                request.AddParameter(
                    PropertyNames.StringTable.zfqIi2uh6b(unchecked(-949877080 - 137589011) ^ -1087465377),
                    body,
                    RestSharp.ParameterType.RequestBody
                );
                RestSharp.IRestResponse   response = client.Execute(request);

                if (response != null) {
                    LogDebug(
                        string.Format(
                            PropertyNames.StringTable.zfqIi2uh6b(1300935423 ^ 1300931209),
                            response.StatusCode, response.StatusDescription
                        )
                    );
                }

                if (!string.IsNullOrWhiteSpace(response.Content)) {
                    LogDebug(
                        PropertyNames.StringTable.zfqIi2uh6b(193608549 ^ 193607017) + response.Content
                    );
                }

                // The result is null when DeserializeXml returns null or when the response element
                // is absent.
                return App.Licensing.LicenseParser.DeserializeXml<Desk.Licenses.Model.Checked.Envelope>(
                        response.Content
                    )
                    ?.Body.PreCheckLicenseCheckedResponse?.PreCheckLicenseCheckedResult;
            } catch (System.Exception ex) {
                LogError(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the Data flag from the reply, and false for every failure path, so false covers
        /// both a negative answer and an error.
        /// </summary>
        internal bool AddLicenseCount(Desk.Licenses.Requests.DiagnosticsReport data) {
            
            try {
                RestSharp.RestClient        client = new RestSharp.RestClient(
                    _baseUrl + PropertyNames.StringTable.zfqIi2uh6b(1969789107 ^ 1969788393)
                );
                RestSharp.RestRequest       request = new RestSharp.RestRequest();
                request.Method = RestSharp.Method.POST;
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(102783710 ^ 102779524),
                    PropertyNames.StringTable.zfqIi2uh6b(2031258943 ^ 929003475 ^ 1313732390)
                );
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(-1951835446 ^ -1951836234),
                    PropertyNames.StringTable.zfqIi2uh6b(769746297 ^ 769747683)
                );
                // The payload comes from DiagnosticsReport.ToString().
                string                      body = data.ToString();
                request.AddParameter(
                    PropertyNames.StringTable.zfqIi2uh6b(119301730 ^ 119303080),
                    body,
                    RestSharp.ParameterType.RequestBody
                );
                RestSharp.IRestResponse     response = client.Execute(request);

                if (response != null) {
                    LogDebug(
                        string.Format(
                            PropertyNames.StringTable.zfqIi2uh6b(unchecked(-885152310 - 1684090007) ^ 1725720901),
                            response.StatusCode, response.StatusDescription
                        )
                    );
                }

                if (!string.IsNullOrWhiteSpace(response.Content)) {
                    LogDebug(
                        PropertyNames.StringTable.zfqIi2uh6b(2103910967 << 3 ^ -348577868) + response.Content
                    );
                }

                // The ?? false collapses a missing envelope, body, response, result or null Data
                // into false.
                return App.Licensing.LicenseParser.DeserializeXml<Desk.Licenses.Model.AddCount.Envelope>(
                        response.Content
                    )
                    ?.Body?.AddLicenseCountResponse?.AddLicenseCountResult?.Data ?? false;
            } catch (System.Exception ex) {
                LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// Uses the same path key as AddLicenseCount, so both post to the same address; they differ
        /// only in the request object serialized and the envelope type parsed.
        /// </summary>
        internal bool AddLicenseValue(Desk.Licenses.Requests.NoticeReport report) {
            try {
                RestSharp.RestClient client = new RestSharp.RestClient(
                    _baseUrl + PropertyNames.StringTable.zfqIi2uh6b(1969789107 ^ 1969788393)
                );
                RestSharp.RestRequest request = new RestSharp.RestRequest();
                request.Method = RestSharp.Method.POST;
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(1749180664 ^ 1749184674),
                    PropertyNames.StringTable.zfqIi2uh6b(1645458714 ^ 1645459664)
                );
                request.AddHeader(
                    PropertyNames.StringTable.zfqIi2uh6b(243767571 ^ 243766383),
                    PropertyNames.StringTable.zfqIi2uh6b(unchecked(-1624746797 - 2020093143) ^ 650131438)
                );
                // The payload comes from NoticeReport.ToString().
                string      body = report.ToString();
                request.AddParameter(
                    PropertyNames.StringTable.zfqIi2uh6b(1917158633 >> 5 ^ 59908589),
                    body,
                    RestSharp.ParameterType.RequestBody
                );
                RestSharp.IRestResponse response = client.Execute(request);

                if (response != null) {
                    LogDebug(
                        string.Format(
                            PropertyNames.StringTable.zfqIi2uh6b(1892348632 ^ 1892344494),
                            response.StatusCode, response.StatusDescription
                        )
                    );
                }

                if (!string.IsNullOrWhiteSpace(response.Content)) {
                    LogDebug(
                        PropertyNames.StringTable.zfqIi2uh6b(unchecked(-1300975107 + -1162875994) ^ 1831113647) + response.Content
                    );
                }

                // The reply is parsed as the SetLicenseValue envelope, and a missing element
                // anywhere along the chain yields false through ?? false.
                return App.Licensing.LicenseParser.DeserializeXml<Desk.Licenses.Model.SetLicenseValue.Envelope>(
                        response.Content
                    )?.Body?.AddLicenseValueResponse?.AddLicenseValueResult?.Data ?? false;
            } catch (System.Exception ex) {
                LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// All logging helpers use ?. on _logger, so a client built with a null logger runs
        /// normally and simply logs nothing.
        /// </summary>
        private void LogDebug(string message) {
            _logger?.Debug(message);
        }
    
        private void LogInfo(string message) {
            _logger?.Info(message);
        }
        
        private void LogWarn(string message) {
            _logger?.Warn(message);
        }

        /// <summary>
        /// The exception overloads pass the exception object itself to the logger, rather than a
        /// formatted message.
        /// </summary>
        private void LogWarn(System.Exception exception) {
            _logger?.Warn(exception);
        }

        private void LogError(string message) {
            _logger?.Error(message);
        }
    
        private void LogError(System.Exception exception) {
            _logger?.Error(exception);
        }
    }
}

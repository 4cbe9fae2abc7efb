/*
 * Static client for the remote licensing API. Each call builds a fresh RestSharp client against
 * ApiUrl, posts form parameters to one endpoint, and takes the deserialized ResponseSet from the
 * reply's Data. Data may be null, so callers must check the result before using it. An exception
 * thrown inside a try block yields a ResponseSet with Success false and a message holding the
 * exception text and stack trace. Ping is the exception to this pattern: it reduces the exchange
 * to a bool that is true only for a 'Pong' reply.
 */
using System;
using RestSharp;
using RestSharp.Serializers;

using Configurator;
using OSInfo;

using System.Reflection;
using RestSharp.Deserializers;

using ErrorSystem;





namespace Licensing
{
    public static class WebService
    {
        private const string AppId = "APP_ID_PLACEHOLDER";
        private const string ClientId = "CLIENT_ID_PLACEHOLDER";
        private const string LicensingId = "LICENSING_ID_PLACEHOLDER";
        /// <summary>
        /// Read from LICENSE_API_URL on every access, falling back to a built-in base address when
        /// the variable is unset; each endpoint path is relative to this base.
        /// </summary>
        private static string ApiUrl { get { return Environment.GetEnvironmentVariable("LICENSE_API_URL") ?? "http://license.example/v1/"; } }
        private const string Module = "WebService";

        /// <summary>
        /// Fingerprint-based activation posted to 'activate'; the fingerprint is also echoed to the
        /// console.
        /// </summary>
        public static ResponseSet Activate(string fingerprint, string location, string device, string licenseKey, string tag)
        {

            ResponseSet response = new ResponseSet();
            try
            {
                RestClient client = new RestClient(ApiUrl);

                RestRequest request = new RestRequest("activate", Method.POST);
                request.AddParameter("fingerprint", fingerprint);
                request.AddParameter("location", location);
                request.AddParameter("device", device);
                request.AddParameter("key", licenseKey);
                request.AddParameter("tag", tag);
                Console.WriteLine("Fingerprint: " + fingerprint);
                // Data replaces the prepared object, so a reply that does not deserialize into
                // ResponseSet can leave response null.
                response = client.Execute<ResponseSet>(request).Data;
          
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: {0} STACK: {1}", ex.Message, ex.StackTrace);
                response.Message = "ERROR: " + ex.Message + " STACK: " + ex.StackTrace;
                response.Success = false;
            }
            return response;
        }

        /// <summary>
        /// Posts the activation id and tag to 'activate/delete'; this id is the same value Decode
        /// reads from the license string.
        /// </summary>
        public static ResponseSet Deactivate(int idActivation,string tag)
        {
            ResponseSet response = new ResponseSet();
            try
            {

                RestClient client = new RestClient(ApiUrl);
                Console.WriteLine("Sending deactivation");
                RestRequest request = new RestRequest("activate/delete", Method.POST);
                request.AddParameter("idActivation", idActivation);
                request.AddParameter("tag", tag);
                response = client.Execute<ResponseSet>(request).Data;

            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: {0} STACK: {1}", ex.Message, ex.StackTrace );
                response.Message = String.Format("ERROR: {0} STACK: {1}", ex.Message, ex.StackTrace);
                response.Success = false;
            }
            return response;
        }

        /// <summary>
        /// Paid activation keyed by email instead of fingerprint, posted to 'activate/paid'. The
        /// refresh flag is sent as 'True' or 'False' from bool.ToString. Unlike the other calls,
        /// errors here are not written to the console.
        /// </summary>
        public static ResponseSet PaidActivate(string email, string location, string device, string licenseKey, string tag, bool refresh)
        {

            ResponseSet response = new ResponseSet();
            try
            {
                RestClient client = new RestClient(ApiUrl);

                RestRequest request = new RestRequest("activate/paid", Method.POST);
                request.AddParameter("email", email);
                request.AddParameter("location", location);
                request.AddParameter("device", device);
                request.AddParameter("key", licenseKey);
                request.AddParameter("tag", tag);
                request.AddParameter("refresh", refresh.ToString());
                response = client.Execute<ResponseSet>(request).Data;
            }
            catch (Exception ex)
            {
                response.Message = "ERROR: " + ex.Message + " STACK: " + ex.StackTrace;
                response.Success = false;
            }
            return response;
        }

        /// <summary>
        /// Pings using the LicensingId constant as the client id.
        /// </summary>
        public static bool Ping()
        {
            return Ping(LicensingId);
        }

        /// <summary>
        /// Returns true only when the server answers within the 15-second timeout with a Message of
        /// exactly 'Pong', compared ordinally and case-sensitively. A null body, any other message
        /// or an exception gives false, and exceptions are also logged with Id 200.
        /// </summary>
        public static bool Ping(string clientid)
        {
            var log = new XmlLogger(ClientId,AppId, "LogFile.xml");
            
            Console.WriteLine("Start PING");
            ResponseSet response = new ResponseSet();
            bool success = false;

            RestRequest request = new RestRequest("license/ping", Method.GET);

            try
            {

                Console.WriteLine("Attempting Ping");
                response.Success = false;
                RestClient client = new RestClient(ApiUrl);
                request.Timeout = 15000;
                IRestResponse<ResponseSet> restResponse = client.Execute<ResponseSet>(request);
                Console.WriteLine("Request Sent");
                if (restResponse.Data != null)
                {
                    Console.WriteLine("Received Response");
                    response = restResponse.Data;
                    Console.WriteLine(response.Message);
                    log.Write("Received Response " + response.Message);
                    if (String.Compare(response.Message, "Pong", StringComparison.Ordinal) == 0)
                    {
                        success = true;
                    }
                }
                else
                {
                    log.Write("Data response is null");
                    Console.WriteLine("Data Is Null");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: {0} STACK: {1}", ex.Message, ex.StackTrace );
                var le = new LogEntry (Module, "Web service ping encountered an error." )
                {
                  Severity = SeverityLevel .Critical , EntryType = LogEntryType .Application , Id = "200", Message = ex .Message, StackTrace = ex .StackTrace, Module = "Licensing.WebService" , Method = MethodBase .GetCurrentMethod().Name
                };
                log.WriteError(le);
            }
            Console.WriteLine("Ending Ping");
            return success;
        }

        /// <summary>
        /// Asks the server to analyze the given activation through 'activate/analyze'.
        /// </summary>
        public static ResponseSet RunScan(int idActivation)
        {
            ResponseSet response = new ResponseSet();
            try{
            RestClient client = new RestClient(ApiUrl);

            RestRequest request = new RestRequest("activate/analyze", Method.POST);
            request.AddParameter("idActivation", idActivation);
           
            response = client.Execute<ResponseSet>(request).Data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: {0} STACK: {1}", ex.Message, ex.StackTrace );
                response.Message = "ERROR: " + ex.Message + " STACK: " + ex.StackTrace;
                response.Success = false;   
            }
            return response;
        }

        /// <summary>
        /// Posts the activation text for an id to 'activate/update'. The success path returns from
        /// inside the try, while the catch path falls through to the final return.
        /// </summary>
        public static ResponseSet SaveActivation(int idActivation, string activation )
        {
            ResponseSet response = new ResponseSet();
            try
            {
                RestClient client = new RestClient(ApiUrl);

                RestRequest request = new RestRequest("activate/update", Method.POST);
                request.AddParameter("idActivation", idActivation);
                request.AddParameter("activation", activation);
                response = client.Execute <  ResponseSet > (request).Data;
                return response;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: {0} STACK: {1}", ex.Message, ex.StackTrace );
                response.Message = "ERROR: " + ex.Message + " STACK: " + ex.StackTrace;
                response.Success = false;   
            }
            return response;
        }

        /// <summary>
        /// Requests trial setup at 'license/setup' with a 100-second timeout, much longer than
        /// Ping's 15 seconds.
        /// </summary>
        public static ResponseSet SubmitForTrial(string fingerprint, string email, string softwareKey)
        {
            ResponseSet response = new ResponseSet();
            try
            {
                RestClient client = new RestClient(ApiUrl);

                RestRequest request = new RestRequest("license/setup", Method.POST);
                request.AddParameter("fingerprint", fingerprint);
                request.AddParameter("email", email);
                request.AddParameter("softwareKey", softwareKey);
                request.Timeout = 100000;
                response = client.Execute<ResponseSet>(request).Data;
            }
            catch (Exception ex)
            {
                response.Message = "ERROR: " + ex.Message + " STACK: " + ex.StackTrace;
                response.Success = false;   
            }
            return response;
        }
 }
}

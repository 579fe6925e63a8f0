using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Brabefen.CloudHelper
{
    [Obsolete("Please use Brabefen.Cloud.FileUpload.Client NuGet instead")]
    public class SendFile
    {
        private const string WellKnownCorrelationScopeKey = "x-mcs-correlation";

        /// <summary>
        /// Parameters are kept as a dictionary and exposed as the string "k1:v1,k2:v2". Every Add
        /// method below rewrites the whole string through the setter.
        /// </summary>
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public byte[] UploadFile { get; set; }

        public string UploadURI { get; set; }

        public string parameters
        {
            get
            {
                if (_parameters.Count == 0)
                {
                    return string.Empty;
                }
                else
                {
                    StringBuilder sbparameters = new StringBuilder();
                    foreach (KeyValuePair<string, string> parametersPair in _parameters)
                    {
                        // Dictionary enumeration order is not guaranteed, so the order of the
                        // output is not necessarily the order of insertion.
                        sbparameters.AppendFormat(",{0}:{1}", parametersPair.Key, parametersPair.Value);
                    }
                    return sbparameters.ToString().TrimStart(new char[] { ',' });
                }
            }
            set
            {
                _parameters.Clear();

                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                try
                {
                    // Only leading and trailing commas are tolerated; an empty pair in the middle,
                    // as in "a:1,,b:2", fails to parse.
                    value = value.TrimStart(new[] { ',' });
                    value = value.TrimEnd(new[] { ',' });
                    string[] scopes = value.Split(new[] { ',' });
                    foreach (string scope in scopes)
                    {
                        string[] scopeparts = scope.Split(new[] { ':' });
                        // A pair with no ':' throws IndexOutOfRange, which is reported as a format
                        // error. Any text after a second ':' is discarded.
                        _parameters.Add(scopeparts[0], scopeparts[1]);
                    }
                }
                catch (ArgumentException)
                {
                    // The {0} placeholder is not formatted; value is passed as the paramName
                    // argument.
                    throw new ArgumentException("Parsing of the provided parameters value failed. Provided value was: {0}.  Duplicate parameter name found.", value);
                }
                catch (Exception)
                {
                    throw new ArgumentException("Parsing of the provided parameters value failed. Provided value was: {0}.  Not in the expected format 'name:value,name2:value2,...'?", value);
                }

            }
        }

        public string OAuthtoken { get; set; }

        public Guid CorrelationID { get; set; }

        /// <summary>
        /// Constructor to initialize.
        /// </summary>
        public SendFile()
        {
            CorrelationID = Guid.Empty;
        }

        /// <summary>
        /// Method to perform single file transfer by adding it to the instance field of this class.
        /// </summary>
        /// <param name="file">The file in the form of byte array to be transferred.</param>
        ///
        public void PrepareSingleFileTransfer(byte[] file)
        {
            UploadFile = file;
        }

        /// <summary>
        /// Method to add parameter to the file to be transferred.
        /// </summary>
        /// <param name="parameterName">Parameter name to be added.</param>
        /// <param name="parameterValue">Parameter value corresponding to the parameter name.</param>
        public void AddParametertoSingleFile(string parameterName, string parameterValue)
        {
            // Names and values must not contain ',' or ':', or the string will not parse back into
            // the same pairs.
            parameters += "," + parameterName + ":" + parameterValue;
        }
        /// <summary>
        /// Method to add the event of the file being transferred.
        /// </summary>
        /// <param name="eventName">The workflow(event) name to be passed to trigger the workflow for the file being uploaded.</param>
        public void AddEventtoSingleFile(string eventName)
        {
            // Workflow is a normal key, so calling this twice throws a duplicate-name error.
            parameters += ",Workflow:" + eventName;
        }
        /// <summary>
        /// Method to add parameter to the event on which the workflow is to be triggered.
        /// </summary>
        /// <param name="eventParameterName">Event parameter name to be added.</param>
        /// <param name="eventParameterValue">Event parameter value corresponding to event parameter name.</param>
        public void AddParametertoSingleFileEvent(string eventParameterName, string eventParameterValue)
        {
            parameters += "," + eventParameterName + ":" + eventParameterValue;
        }

        /// <summary>
        /// Method to perform the actual single file transfer by passing file upoad service endpoint, oauth token, file to be transferred, parameters associated
        /// with the file transfer to the File upload service REST API.
        /// </summary>
        /// <param name="uploadEndpoint">The fileupload service endpoint.</param>
        /// <param name="authToken">The authentication token to be passed in order to communicate with the file upload service.</param>

        public string SendSingleFile(string uploadEndpoint, string authToken)
        {
            this.UploadURI = uploadEndpoint;
            this.OAuthtoken = authToken;
            using (HttpClientHandler requestHandler = new HttpClientHandler())
            {
                requestHandler.UseDefaultCredentials = true;
                using (HttpClient client = new HttpClient(requestHandler))
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    client.BaseAddress = new Uri(uploadEndpoint);
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken);
                    CorrelationID = Guid.NewGuid();
                    client.DefaultRequestHeaders.Add(WellKnownCorrelationScopeKey, CorrelationID.ToString());

                    ByteArrayContent byteData = new ByteArrayContent(UploadFile);
                    content.Add(byteData);
                    List<KeyValuePair<string, string>> parametersDictionary = new List<KeyValuePair<string, string>>();
                    // Writing the trimmed string back through the setter parses it again, so
                    // malformed parameters throw here, before the try block.
                    parameters = parameters.Trim(new[] { ',' });
                    parametersDictionary.Add(new KeyValuePair<string, string>("parameters", parameters));
                    // The parameters are sent as a url-encoded part in the multipart body, next to
                    // the raw file bytes.
                    var formPOSTContent = new FormUrlEncodedContent(parametersDictionary);
                    content.Add(formPOSTContent);
                    try
                    {
                        client.Timeout = new TimeSpan(0, 10, 0);
                        Task<HttpResponseMessage> postResponse = client.PostAsync("/api/v1.1/fileupload", content);
                        // Blocking on Wait wraps a failure in an AggregateException, which the
                        // catch below swallows.
                        postResponse.Wait();
                        return postResponse.Result.Content.ReadAsStringAsync().Result;
                    }
                    catch
                    {
                        return "An error occured while uploading batch files from web api";
                    }
                }
            }
        }
        /// <summary>
        /// Method to perform the actual single file transfer by passing file upoad service endpoint, oauth token, file to be transferred, parameters associated
        /// with the file transfer to the File upload service REST API.
        /// </summary>
        /// <param name="uploadEndpoint">The fileupload service endpoint.</param>
        /// <param name="authToken">The authentication token to be passed in order to communicate with the file upload service.</param>

        public HttpResponseMessage SendSingleFile(string uploadEndpoint, string authToken, string endPointVersion = null)
        {
            if (!string.IsNullOrEmpty(endPointVersion))
            {
                // The pattern is not anchored and '.' matches any character, so values such as
                // "1x2" or "11.0" pass. Only strings that contain no such match fall back to
                // "1.1".
                Regex regex = new Regex("1.[0-2]");
                endPointVersion = regex.IsMatch(endPointVersion) ? endPointVersion : "1.1";
            }
            else
            {
                endPointVersion = "1.1";
            }
            UploadURI = uploadEndpoint;
            OAuthtoken = authToken;
            using (HttpClientHandler requestHandler = new HttpClientHandler())
            {
                requestHandler.UseDefaultCredentials = true;
                // This overload turns off auto-redirect; the string overload keeps the default and
                // follows redirects.
                requestHandler.AllowAutoRedirect = false;
                using (HttpClient client = new HttpClient(requestHandler))
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    client.BaseAddress = new Uri(uploadEndpoint);
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken);
                    CorrelationID = Guid.NewGuid();
                    client.DefaultRequestHeaders.Add(WellKnownCorrelationScopeKey, CorrelationID.ToString());

                    ByteArrayContent byteData = new ByteArrayContent(UploadFile);
                    content.Add(byteData);
                    List<KeyValuePair<string, string>> parametersDictionary = new List<KeyValuePair<string, string>>();
                    parameters = parameters.Trim(new[] { ',' });
                    parametersDictionary.Add(new KeyValuePair<string, string>("parameters", parameters));
                    var formPOSTContent = new FormUrlEncodedContent(parametersDictionary);
                    content.Add(formPOSTContent);
                    try
                    {
                        // This timeout is 100 minutes, ten times the 10 minutes used elsewhere.
                        client.Timeout = new TimeSpan(0, 100, 0);
                        Task<HttpResponseMessage> postResponse = client.PostAsync($"/api/v{endPointVersion}/FileUpload", content);
                        postResponse.Wait();
                        // Non-success status codes are returned as they are; only exceptions
                        // become a built 500 response.
                        return postResponse.Result;
                    }
                    catch
                    {
                        HttpResponseMessage message = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                        message.Content = new StringContent("An error occured while uploading file from web api");
                        return message;
                    }
                }
            }
        }
    }

}

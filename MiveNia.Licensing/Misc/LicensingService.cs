/*
 * Wraps calls to a remote licensing REST service: fetching licensed modules, consuming site and
 * package activation codes, and loading, creating and deleting device activations and license
 * assignments. Every call takes the same path. CreateRequest builds a request with JSON and
 * language headers, and a body or URL segment is then added. The shared RestClient executes the
 * request, HandleErrorCodes turns any non-200 outcome into a LicensingException, and the JSON
 * response body is deserialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using MiveNia.Licensing.Bus;

namespace MiveNia.Licensing.Misc
{
    internal class LicensingService
    {
        /// <summary>
        /// Created once in the constructor from the service base URL; each request's resource path
        /// is resolved against it.
        /// </summary>
        protected RestClient _client;

        public LicensingService(string url)
        {
            _client = new RestClient(url);
        }

        protected void AddHeaders(RestRequest request)
        {
            request.AddHeader("Content-Type", "application/json");
            // Accept-Language takes the calling thread's current UI culture name, so the header
            // can differ between threads that share one service instance.
            request.AddHeader("Accept-Language", Thread.CurrentThread.CurrentUICulture.Name);
        }

        protected RestRequest CreateRequest(string url, Method meth)
        {
            var request = new RestRequest(url, meth);
            AddHeaders(request);
            return request;
        }

        /// <summary>
        /// The checks run in order. A transport failure, such as an unreachable host, is reported
        /// first with RestSharp's error message and exception; then come 400, 404 and any other
        /// non-200 code. A 201 or 204 therefore throws as well.
        /// </summary>
        protected void HandleErrorCodes(IRestResponse response)
        {
            if (response.ResponseStatus == ResponseStatus.Error)
            {
                throw new LicensingException(response.ErrorMessage, response.ErrorException, response.StatusCode);
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // A 400 body is read as an object holding an Errors array of items with an
                // ErrorMessage; the messages are joined with newlines, so errors "A" and "B"
                // become "A\nB". The anonymous template only supplies the shape to deserialize
                // into.
                throw new LicensingException(
                    string.Join("\n",
                        JsonConvert.DeserializeAnonymousType(response.Content, new
                        {
                            Errors = new[] { new { ErrorMessage = "blah" } }.ToList()
                        }).Errors.Select(e => e.ErrorMessage).ToArray()), response.ErrorException, response.StatusCode);
            }
            else if(response.StatusCode == HttpStatusCode.NotFound)
            {
                // A 404 body is read for its Message property alone.
                throw new LicensingException(JsonConvert.DeserializeAnonymousType(response.Content, new
                {
                    Message = "blah"
                }).Message, response.ErrorException, response.StatusCode);
            }
            else if (response.StatusCode != HttpStatusCode.OK)
            {
                // Any other failure passes the raw response body as the exception message.
                throw new LicensingException(response.Content, response.ErrorException, response.StatusCode);
            }
        }

        #region Licensed Modules
        public IEnumerable<string> GetLicensesForSoftware(string siteId, int softwareid)
        {
            // The lookup is sent as a PUT with a JSON body holding the software ID and site ID,
            // not as query parameters.
            var request = CreateRequest("Licenses/GetLicenseForSoftware", Method.PUT);

            request.AddParameter("application/json", JsonConvert.SerializeObject(new { ID = softwareid, Site_ID = siteId }), ParameterType.RequestBody);
            var response = _client.Execute(request);

            HandleErrorCodes(response);

            // The success body is read as a JSON array of strings; an empty array yields an empty
            // list.
            return JsonConvert.DeserializeObject<List<string>>(response.Content);
        }

        public async Task<IEnumerable<string>> GetLicensesForSoftwareAsync(string siteId, int softwareid)
        {
            var request = CreateRequest("Licenses/GetLicenseForSoftware", Method.PUT);

            request.AddParameter("application/json", JsonConvert.SerializeObject(new { ID = softwareid, Site_ID = siteId }), ParameterType.RequestBody);
            // Sends the same request as GetLicensesForSoftware but awaits it; HandleErrorCodes
            // runs after the await, so its exceptions surface through the returned task.
            var response = await _client.ExecuteTaskAsync(request);

            HandleErrorCodes(response);

            return JsonConvert.DeserializeObject<List<string>>(response.Content);
        }
        #endregion

        #region SiteActivation

        public string ActivateSiteCode(string activationCode, string emailAddress)
        {
            var request = CreateRequest("SiteActivationCodes/Consume", Method.PUT);
            request.AddParameter("application/json", JsonConvert.SerializeObject(new { emailAddress, activationCode }), ParameterType.RequestBody);
            var response = _client.Execute(request);

            HandleErrorCodes(response);

            // Only the first string of the returned array is used; First throws
            // InvalidOperationException if the array is empty.
            return JsonConvert.DeserializeObject<List<string>>(response.Content).First();
        }

        public IEnumerable<string> ActivatePackageCode(string activationCode, string emailAddress, string deviceId, out string siteID)
        {
            var request = CreateRequest("PackageActivationCodes/Consume", Method.PUT);
            request.AddParameter("application/json", JsonConvert.SerializeObject(new { emailAddress, activationCode, deviceId }), ParameterType.RequestBody);
            var response = _client.Execute(request);

            HandleErrorCodes(response);

            var siteRetrieval = response.Headers.FirstOrDefault(h => h.Name.Equals("Site-Id", StringComparison.CurrentCultureIgnoreCase));

            // The site ID arrives in the Site-Id response header, matched without regard to case,
            // rather than in the body. It becomes an empty string when the header is absent or its
            // value is not a string.
            siteID = siteRetrieval?.Value as string ?? "";

            return JsonConvert.DeserializeObject<List<string>>(response.Content);
        }

        #endregion

        #region Hardware Verification 
        public IEnumerable<DeviceActivation> GetDeviceActivations(string userguid)
        {
            var request = CreateRequest("DeviceActivations/{userguid}", Method.GET);
            // The userguid value replaces the {userguid} placeholder in the resource path.
            request.AddParameter("userguid", userguid, ParameterType.UrlSegment);
            var response = _client.Execute(request);

            HandleErrorCodes(response);

            return JsonConvert.DeserializeObject<List<DeviceActivation>>(response.Content);
        }

        public DeviceActivation CreateDeviceActivations(DeviceActivation newActivation, string siteid)
        {
            var request = CreateRequest("DeviceActivations/Save", Method.POST);

            // The activation is posted wrapped together with the site ID, as the SiteId and model
            // properties, rather than on its own.
            request.AddParameter("application/json", JsonConvert.SerializeObject(new { SiteId = siteid, model = newActivation }), ParameterType.RequestBody);
            var response = _client.Execute(request);

            HandleErrorCodes(response);

            return JsonConvert.DeserializeObject<DeviceActivation>(response.Content);
        }

        public bool DeleteDeviceActivation(int id)
        {
            var request = CreateRequest("DeviceActivations/{id}", Method.DELETE);

            request.AddParameter("id", id, ParameterType.UrlSegment);

            var response = _client.Execute(request);

            HandleErrorCodes(response);

            // HandleErrorCodes throws for every status other than 200, so reaching this line means
            // the result is true.
            return response.StatusCode == HttpStatusCode.OK;
        }

        #endregion

        #region Usage Verification

        public IEnumerable<LicenseAssignment> GetLicenseAssignments(string siteid, int softwareid)
        {
            var request = CreateRequest("LicenseAssignments/Load", Method.PUT);

            // Loads with a PUT and a JSON body of site ID and software ID, the same pattern as the
            // license lookup.
            request.AddParameter("application/json", JsonConvert.SerializeObject(new { Site_ID = siteid, ID = softwareid }), ParameterType.RequestBody);
            var response = _client.Execute(request);

            HandleErrorCodes(response);

            return JsonConvert.DeserializeObject<List<LicenseAssignment>>(response.Content);
        }

        public LicenseAssignment CreateLicenseAssignments(LicenseAssignment newAssignment)
        {
            var request = CreateRequest("LicenseAssignments", Method.POST);

            // The assignment is posted as it is, with its own property names as the JSON keys.
            request.AddParameter("application/json", JsonConvert.SerializeObject(newAssignment), ParameterType.RequestBody);

            var response = _client.Execute(request);

            HandleErrorCodes(response);

            return JsonConvert.DeserializeObject<LicenseAssignment>(response.Content);
        }

        public bool DeleteLicenseAssignment(int id)
        {
            // The id replaces {id} in the path; as with DeleteDeviceActivation, a return from this
            // method means a 200 was received.
            var request = CreateRequest("LicenseAssignments/{id}", Method.DELETE);

            request.AddParameter("id", id, ParameterType.UrlSegment);

            var response = _client.Execute(request);

            HandleErrorCodes(response);

            return response.StatusCode == HttpStatusCode.OK;
        }

        public bool DeleteAllLicenseAssignments(string siteid)
        {
            var request = CreateRequest("LicenseAssignments/BySiteID", Method.DELETE);

            // The site ID travels in a JSON body on the DELETE request, not in the path.
            request.AddParameter("application/json", JsonConvert.SerializeObject(new { Site_ID = siteid }), ParameterType.RequestBody);


            var response = _client.Execute(request);

            HandleErrorCodes(response);

            return response.StatusCode == HttpStatusCode.OK;
        }
        #endregion
    }
}

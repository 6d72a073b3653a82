/*
 * Builds request URIs from public fields: always https, with the development host in debug builds
 * and the production host otherwise. Then come api and the category, the method, and each id as
 * path segments, followed by filter and access_token as query parameters. Any field left null is
 * skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Api.Utilities
{
    public class UriFactory
    {
        //  uri definition
        //  {protocole}://{url_of_api}/{api_path}/{category}/{method}/{idFamily}/{idEntity}?{filter}&access_token={token}

        private const string PROTOCOLE_HTTP = "http";
        private const string PROTOCOLE_HTTPS = "https";
        private const string PRODUCTION_URL = "prod.gameservice.example/";
        private const string DEVELOPPEMENT_URL = "dev.gameservice.example/";
        private const string API_PATH = "api";
        public const string WEBGL_PATH = "https://gamelinks.example/LINK_ID?gameId=";

        public string token;
        public string category;
        public string method;
        public List<string> iDs;
        public string filter;

        public UriFactory() { }

        public Uri GetUri()
        {
            string sUri = PROTOCOLE_HTTPS + "://";
            sUri += Debug.isDebugBuild ? DEVELOPPEMENT_URL : PRODUCTION_URL;
            if (category != null)
            {
                sUri += API_PATH;
                sUri += "/" + category;
            }
            if (method != null)
            {
                sUri += "/" + method;
            }
            if (iDs != null)
                foreach (string id in iDs)
                {
                    sUri += "/" + id;
                }

            // The ? is written once if either query part is set, and & only when both are; filter
            // f and token t give ?filter=f&access_token=t.
            if (token != null || filter != null)
                sUri += "?";
            if (filter != null)
            {
                sUri += "filter=";
                sUri += filter;
                if (token != null)
                    sUri += "&";
            }
            if (token != null)
            {
                sUri += "access_token=";
                sUri += token;
            }

            return new Uri(sUri);
        }
    }
}

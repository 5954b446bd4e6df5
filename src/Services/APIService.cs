/*
 * Fetches JSON over HTTP GET and turns it into objects with Newtonsoft.Json. Get reads one object
 * of the requested type, and ListGet reads a JSON array into a list. Both calls block until the
 * response arrives or the 30-second timeout passes. The class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace MiroLia.Services
{
    public class APIService
    {
        public Entity Get<Entity>(String url) where Entity : class
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            req.ContentType = "application/json; charset=utf-8";
            req.Timeout = 30000;
            // GetResponse throws a WebException on a timeout or a non-success status, so callers
            // see failures as exceptions, not as a null result.
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            using (var sr = new StreamReader(resp.GetResponseStream()))
            {
                var result = sr.ReadToEnd();
                var entity = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity>(result);
                return entity;
            }
        }

        public List<Entity> ListGet<Entity>(String url) where Entity : class
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            req.ContentType = "application/json; charset=utf-8";
            req.Timeout = 30000;
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            using (var sr = new StreamReader(resp.GetResponseStream()))
            {
                var result = sr.ReadToEnd();
                var entity = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Entity>>(result);
                return entity;
            }
        }
    }
}

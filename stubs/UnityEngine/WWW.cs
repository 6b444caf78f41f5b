// Stands in for the Unity engine, which can't be had here: its web request and JSON reader, handed
// on to HttpClient and System.Text.Json.
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Makes the GET at once; a yield on it has nothing to wait for.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly string _url;
        private readonly byte[] _bytes;


        public WWW(string url)
        {
            _url = url;
            _bytes = _client.GetByteArrayAsync(url).Result;
        }


        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }


        /// <summary>
        /// Named by its address, so that what shows it can tell which image it is.
        /// </summary>
        public Texture2D texture
        {
            get { return new Texture2D { name = _url, data = _bytes }; }
        }
    }


    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };


        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _options);
        }
    }
}

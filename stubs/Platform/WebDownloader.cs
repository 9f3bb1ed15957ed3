// Stand-in for the platform's cloud library client (Brimerel.MIP.Platform.Domain):
// a real HTTP GET of the cloud list, a JSON array of CloudFile.
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Brimerel.MIP.Platform.Domain
{
    public static class WebDownloader
    {
        private static readonly HttpClient Client = new HttpClient();

        public static async Task<IEnumerable<CloudFile>> DownloadFileList(string url)
        {
            string json = await Client.GetStringAsync(url);
            return JsonSerializer.Deserialize<List<CloudFile>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}

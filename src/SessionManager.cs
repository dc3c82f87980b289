/*
 * Sends an empty POST to the logout endpoint under UpdateManager.SERVER_URL, using one HttpClient
 * that every call shares.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace VPNClientApp
{
    public static class SessionManager
    {
        private static readonly HttpClient client = new HttpClient();

        public static async Task Logout()
        {
            await client.PostAsync(UpdateManager.SERVER_URL + "/api/logout", null);
        }
    }
}

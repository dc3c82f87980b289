using System.Net.Http;
using System.Threading.Tasks;

namespace VPNClientApp
{
    public static class SessionManager
    {
        private const string LOGOUT_PATH = "/api/logout";
        private static readonly HttpClient client = new HttpClient();

        // تسجيل الخروج من الخادم
        public static async Task Logout()
        {
            await client.PostAsync(UpdateManager.SERVER_URL + LOGOUT_PATH, null);
        }
    }
}

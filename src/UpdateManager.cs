/*
 * Checks a server-hosted JSON manifest for a newer release and, if the user agrees, downloads and
 * launches its installer, then logs out and exits. CheckForUpdatesAsync fetches the manifest,
 * parses it into VersionInfo and compares versions with IsNewerVersion. It calls
 * DownloadAndInstallAsync only after a Yes answer. All requests share one static HttpClient.
 * Failures during the check are swallowed so the app keeps running, while download failures are
 * shown to the user.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VPNClientApp
{
    public static class UpdateManager
    {
        public const string CURRENT_VERSION = "1.0.2";
        // يغيره متغير البيئة VPN_SERVER_URL
        internal static readonly string SERVER_URL = Environment.GetEnvironmentVariable("VPN_SERVER_URL") ?? "https://vpn.dorrolorapp.example";
        /// <summary>
        /// Built once when the type initializes, so changing the environment variable afterwards
        /// does not change this URL.
        /// </summary>
        private static readonly string VERSION_URL = SERVER_URL + "/updates/version.json";
        private static readonly HttpClient client = new HttpClient();

        public static async Task CheckForUpdatesAsync()
        {
            try
            {
                string json = await client.GetStringAsync(VERSION_URL);
                var info = JsonConvert.DeserializeObject<VersionInfo>(json);

                if (info != null && !string.IsNullOrEmpty(info.Version))
                {
                    // Versions are compared numerically per component, so a server "1.0.10"
                    // against "1.0.2" gives 10 > 2 and counts as newer, unlike a plain string
                    // comparison.
                    if (IsNewerVersion(info.Version, CURRENT_VERSION))
                    {
                        // إظهار رسالة التحديث بشكل غير مزعج
                        var result = MessageBox.Show(
                            $"يوجد إصدار جديد ({info.Version})\n\n{info.ReleaseNotes}\n\nهل تريد التحديث الآن؟",
                            "تحديث متاح",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);

                        if (result == DialogResult.Yes)
                        {
                            await DownloadAndInstallAsync(info.DownloadUrl, info.Version);
                        }
                    }
                }
            }
            catch
            {
                // فشل التحديث لا يمنع استخدام البرنامج
            }
        }

        private static async Task DownloadAndInstallAsync(string url, string version)
        {
            // The version is part of the file name, so each release gets its own temp file;
            // WriteAllBytes overwrites any file already there.
            string installerPath = Path.Combine(Path.GetTempPath(), $"DorroLorVPN_Setup_{version}.exe");

            try
            {
                // A download URL outside SERVER_URL, or a null or malformed one, throws here, and
                // the catch below reports it as a failed download.
                if (!new Uri(SERVER_URL).IsBaseOf(new Uri(url))) throw new ArgumentException(url); // التحميل من خادم التحديث فقط
                // إظهار واجهة تقدم التحميل
                using (var progress = new DownloadProgressForm())
                {
                    progress.Show();
                    // The whole installer is buffered in memory before writing, and no progress
                    // values are passed to the form.
                    byte[] data = await client.GetByteArrayAsync(url);
                    File.WriteAllBytes(installerPath, data);
                    progress.Close();
                }

                // تشغيل المثبت ومغادرة البرنامج الحالي
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(installerPath)
                {
                    UseShellExecute = true,
                    Verb = "runas" // طلب صلاحيات المسؤول إذا لزم
                });

                // Awaited before Application.Exit so logout finishes before the message loop
                // stops.
                await SessionManager.Logout(); // تسجيل الخروج من الخادم
                Application.Exit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("فشل تحميل التحديث:\n" + ex.Message, "خطأ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static bool IsNewerVersion(string serverVer, string currentVer)
        {
            try
            {
                Version v1 = new Version(serverVer);
                Version v2 = new Version(currentVer);
                return v1 > v2;
            }
            catch
            {
                // Unparseable strings such as "v1.1" make Version throw, so no update is offered.
                return false;
            }
        }
    }

    /// <summary>
    /// Missing manifest keys leave properties null, and a null Version skips the prompt entirely.
    /// </summary>
    public class VersionInfo
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("download_url")]
        public string DownloadUrl { get; set; }

        [JsonProperty("release_notes")]
        public string ReleaseNotes { get; set; }
    }
}

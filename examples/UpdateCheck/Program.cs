/*
 * Shows an empty main window titled VPN Client and starts the update check once that window is
 * first shown.
 */
using System;
using System.Windows.Forms;

namespace VPNClientApp
{
    // يبحث عن التحديثات عند ظهور النافذة الرئيسية
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new Form { Text = "VPN Client" };
            form.Shown += async (s, e) => await UpdateManager.CheckForUpdatesAsync();
            Application.Run(form);
        }
    }
}

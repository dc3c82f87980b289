/*
 * Builds a fixed, centered dialog holding a centered caption above an animated marquee bar; it
 * shows that work is under way but never reports how much is done.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VPNClientApp
{
    /// <summary>
    /// نافذة بسيطة تظهر أثناء تحميل ملف التحديث.
    /// </summary>
    public class DownloadProgressForm : Form
    {
        private Label lblMsg;
        private ProgressBar progressBar;

        public DownloadProgressForm()
        {
            Text = "جاري التحديث";
            // The 320-pixel width centers both children: the label spans 10 to 310 and the bar 12
            // to 308.
            ClientSize = new Size(320, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // Without a control box the user cannot close the window from its title bar, so the
            // code that opens it must close it.
            ControlBox = false;
            BackColor = Color.FromArgb(10, 15, 30);

            lblMsg = new Label
            {
                Text = "جاري تحميل التحديث...", Font = new Font("Segoe UI", 10),
                ForeColor = Color.FromArgb(220, 230, 255),
                AutoSize = false, Size = new Size(300, 24),
                Location = new Point(10, 12), TextAlign = ContentAlignment.MiddleCenter
            };
            // Marquee style ignores Value, so the bar keeps animating no matter how far the
            // download has got.
            progressBar = new ProgressBar
            {
                Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30,
                Size = new Size(296, 18), Location = new Point(12, 44)
            };
            Controls.Add(lblMsg);
            Controls.Add(progressBar);
        }
    }
}

/*
 * Shows a setup screen and, once the user clicks Install, downloads the installer and runs it.
 * Form1_Load creates the timer, the buttons and the progress bar, and fetches the version text
 * before any click can happen. Static fields hold the blend panel, progress bar, timer, web client
 * and fade state, so the static WebClient callbacks can update the screen. As the download
 * advances, ChangeImage swaps in a new picture at each quarter and BlendTick fades to it. When the
 * download finishes, the installer is started from the temp folder and the application exits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace SyvaDor
{
    public class Form1 : Form
    {
        /// <summary>
        /// Static copies of the form's controls, set in Form1_Load, so the static timer and
        /// download handlers can reach them.
        /// </summary>
        private static BlendPanel m_ifBlendPanel = null;
        private static NewProgressBar m_ifProgressBar = null;
        private static System.Windows.Forms.Timer m_timer = null;
        /// <summary>
        /// Fade direction: +1 moves mBlend toward Image2 and -1 toward Image1. It flips each time a
        /// fade reaches an end.
        /// </summary>
        private static int mDir = 1;
        private static WebClient m_wc = null;
        /// <summary>
        /// Last percentage written to the progress bar. It is reset to -1 for each download so the
        /// first positive value is always applied.
        /// </summary>
        private static int m_nLastPercent = -1;
        
        private Button m_btnInstall;
        private Button m_btnQuit;

        private System.ComponentModel.IContainer components = null;
        private BlendPanel blendPanel1;

        /// <summary>
        /// Layout fractions of the form's size. With the 441-pixel client height, buttons sit at
        /// 441*0.9 = 396 and are 26 high.
        /// </summary>
        private const double BTN_WIDTH = 0.15;
        private const double BTN_HEIGHT = 0.06;
        private const double BTN_HEIGHT_OFFSET = 0.9;
        private const double PB_HEIGHT = 0.02;
        private const double PB_WIDTH = 0.9;
        /// <summary>
        /// With a 441-pixel client height, the bar sits at 418 and is 8 pixels high.
        /// </summary>
        private const double PB_HEIGHT_OFFSET = 0.95;

        private static float mBlend; // 0.0f = fully mImage1, 1.0f = fully mImage2

        public Form1()
        {
            // Double buffering avoids flicker while the panel repaints on every fade tick.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
        }

        private void RefreshButtonQuit() {
            m_btnQuit.Top = (int)(this.ClientRectangle.Height * BTN_HEIGHT_OFFSET);
            m_btnQuit.Height = (int)(this.ClientRectangle.Height * BTN_HEIGHT);
            m_btnQuit.Width = (int)(this.Width * BTN_WIDTH);
            // Uses the width just assigned, placing Quit 2.4 button widths from the right edge.
            // With width 100, Quit spans W-240..W-140 and Install spans W-120..W-20, leaving a
            // 20-pixel gap.
            m_btnQuit.Left = (int)(this.ClientRectangle.Width - 2.0 * (m_btnQuit.ClientRectangle.Width + m_btnQuit.ClientRectangle.Width * 0.2));
        }

        private void RefreshButtonInstall() {
            m_btnInstall.Top = (int)(this.ClientRectangle.Height * BTN_HEIGHT_OFFSET);
            m_btnInstall.Height = (int)(this.ClientRectangle.Height * BTN_HEIGHT);
            m_btnInstall.Width = (int)(this.Width * BTN_WIDTH);
            m_btnInstall.Left = (int)(this.ClientRectangle.Width - m_btnInstall.ClientRectangle.Width - m_btnInstall.ClientRectangle.Width * 0.2);
        }

        private void RefreshProgressBar() {
            m_ifProgressBar.Top = (int)(this.ClientRectangle.Height * PB_HEIGHT_OFFSET);
            m_ifProgressBar.Height = (int)(this.ClientRectangle.Height * PB_HEIGHT);
            m_ifProgressBar.Width = (int)(this.Width * PB_WIDTH);
            // Centres the bar horizontally using the width just set.
            m_ifProgressBar.Left = (this.ClientRectangle.Width - m_ifProgressBar.ClientRectangle.Width) / 2;
        }

        private void Form1_Resize(object sender, EventArgs e) {
            // Repaints the background first, then repositions the controls that sit over it.
            blendPanel1.Refresh();
            RefreshButtonQuit();
            RefreshButtonInstall();
            RefreshProgressBar();
        }

        /// <summary>
        /// Each tick moves mBlend by 0.02, so one fade takes 50 ticks of 30 ms. Passing an end
        /// clamps the value, reverses mDir and stops the timer, so the next fade runs the other
        /// way.
        /// </summary>
        private static void BlendTick(object sender, EventArgs e)
        {
            mBlend += mDir * 0.02f;

            if (mBlend < 0f) {
                mBlend = 0f;
                mDir = 1;
                m_timer.Stop();
            }
            if (mBlend > 1f) {
                mBlend = 1f;
                mDir = -1;
                m_timer.Stop();
            }
            m_ifBlendPanel.Blend = mBlend;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The timer is created stopped; only ChangeImage starts it.
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 30;
            m_timer.Tick += new EventHandler(BlendTick);

            // Configure blend panel
            m_ifBlendPanel = blendPanel1;
            // Both slots hold the same background, so the panel shows it whatever the blend value.
            // mBlend itself stays at its default of 0 here, so the first fade starts from Image1.
            m_ifBlendPanel.Image1 = global::SyvaDor.Properties.Resources.pc_install_bkg;
            m_ifBlendPanel.Image2 = global::SyvaDor.Properties.Resources.pc_install_bkg;
            m_ifBlendPanel.Blend = 1f; // Image2 is  the displayed image

            // configure Quit button
            m_btnQuit = new Button();
            m_btnQuit.Text = "Quit";
            m_btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
            RefreshButtonQuit();
            Controls.Add(m_btnQuit);
            m_btnQuit.BringToFront();

            // Configure Install button
            m_btnInstall = new Button();
            m_btnInstall.Text = "Install";
            m_btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            RefreshButtonInstall();
            Controls.Add(m_btnInstall);
            m_btnInstall.BringToFront();

            // configure progress bar
            m_ifProgressBar = new NewProgressBar();
            // Visibility of the bar also selects which text blendPanel1_Paint draws.
            m_ifProgressBar.Visible = false;
            m_ifProgressBar.Value = 1;
            RefreshProgressBar();
            Controls.Add(m_ifProgressBar);

            // Synchronous network call inside Load. It also sets m_sProtocol, which
            // btnInstall_Click needs to build the download URL.
            m_sVersion = GetVersion();
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            m_btnQuit.Hide();
            m_btnInstall.Hide();
            m_ifProgressBar.Show();
            m_ifProgressBar.BringToFront();
            // Repaint so Paint switches to the downloading caption now that the bar is visible.
            blendPanel1.Refresh();

            DownloadDorvalinDesktopInBackground(m_sProtocol + "://download.dorvalin.example/products/desktop/win/32/exselodesktop-win32.exe");
        }

        private void btnQuit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        // Global functions
        private static string GetLocalInstallerFileName()
        {
            // The same path is used both to save the download and to start it.
            return Path.GetTempPath() + "DorvalinInstaller.exe";
        }

        private static WebClient GetWebClient() {
            if (m_wc == null) {
                // ORs TLS 1.2 and 1.1 into the enabled protocols without removing others. This
                // runs once, before the single client is created.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
                m_wc = new WebClient();
                // Handlers are attached only once because the client is created once. The same
                // client serves the version request and the file download.
                m_wc.DownloadFileCompleted += new AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                m_wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(Client_DownloadProgressChanged);
            }
            return m_wc;
        }

        // Version is readed from Download Page. We use https
        private string m_sProtocol;
        private string m_sVersion = "";
        /// <summary>
        /// Any failure yields an empty string, and the version is then left out of the caption.
        /// </summary>
        private string GetVersion() {
            string sVersion = "";
            try
            {
                m_sProtocol = "https";
                string sURL = m_sProtocol + "://download.dorvalin.example/products/desktop/win/32/version.txt";
                string sData = GetWebClient().DownloadString(sURL);
                GetVersionInfo(sData, ref sVersion);
                return sVersion;
            }
            catch (Exception)
            {
            }
            return sVersion;
        }
        static private bool GetVersionInfo(string sData, ref string sVersion)
        {
            try
            {
                if (!sData.ToLower().Contains("version:"))
                {
                    sVersion = sData.Replace("\n", "").Replace("\r", "").Trim();
                }
                else
                {
                    foreach (string sLine in sData.Split('\n'))
                    {
                        string sFixedLine = sLine.Replace("\r", "").Trim();
                        if (sFixedLine.ToLower().StartsWith("version:"))
                        {
                            // The first colon is the one in the prefix, since the line starts with
                            // "version:".
                            sVersion = sFixedLine.Substring(sFixedLine.IndexOf(":") + 1).Trim();
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static void DownloadDorvalinDesktopInBackground(string sURL)
        {
            m_nLastPercent = -1;
            Uri uri = new Uri(sURL);
            string localfilename = GetLocalInstallerFileName();
            GetWebClient().DownloadFileAsync(uri, localfilename);
            // The bar's value is still 1 here, so the first picture fades in as soon as the
            // download starts.
            ChangeImage();
        }

        static void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Zero-percent reports are ignored.
            if (e.ProgressPercentage > 0)
            {
                if (e.ProgressPercentage != m_nLastPercent)
                {
                    m_nLastPercent = e.ProgressPercentage;
                    m_ifProgressBar.Value = m_nLastPercent;
                }
                // Runs at 25, 50, 75 and 100. Repeated reports of the same percentage may call it
                // again, but ChangeImage returns while a fade is running.
                if (e.ProgressPercentage % 25 == 0)
                {
                    ChangeImage();
                }
            }
        }

        static void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // On error or cancellation the application exits without starting anything.
            if (e.Error != null || e.Cancelled)
            {
                Application.Exit();
                return;
            }
            string sArgs = "";
            foreach (string sArg in Environment.GetCommandLineArgs())
            {
                // Compared case-insensitively, so "-UPDATE" also passes "/Update" to the
                // installer.
                if (sArg.ToLower() == "-update")
                {
                    sArgs = "/Update";
                }
            }
            Process.Start(GetLocalInstallerFileName(), sArgs);
            Application.Exit();
        }

        private void DisplayText(Graphics g, float x, float y, string sTxt, int nFontSize, FontStyle fontStyle = FontStyle.Regular)
        {
            // Creates and disposes a font, brush and format on every call.
            Font font = new Font("Arial", nFontSize, fontStyle);
            SolidBrush brush = new SolidBrush(Color.White);
            StringFormat stringFormat = new StringFormat();
            g.DrawString(sTxt, font, brush, x, y, stringFormat);
            font.Dispose();
            brush.Dispose();
            stringFormat.Dispose();
        }

        private static void ChangeImage()
        {
            // Change Image every 25% of progress bar
            if (mBlend > 0 && mBlend < 1)
            {
                // Blend started.
                return;
            }
            // Reads the bar's stored value, not the event's. For example, 60 selects the third
            // picture.
            int nPercent = m_ifProgressBar.Value;
            // Image is not changed at 100%
            if (nPercent == 100)
            {
                return;
            }
            Image newImage = null;
            if (nPercent < 25)
            {
                newImage = global::SyvaDor.Properties.Resources.explore;
            }
            else if (nPercent < 50)
            {
                newImage = global::SyvaDor.Properties.Resources.find;
            }
            else if (nPercent < 75)
            {
                newImage = global::SyvaDor.Properties.Resources.collaborate;
            }
            else
            {
                newImage = global::SyvaDor.Properties.Resources.refine;
            }

            // Replaces the slot being faded toward, so the picture now on screen stays as the
            // starting point.
            if (mDir < 0)
            {
                m_ifBlendPanel.Image1 = newImage;
            }
            else
            {
                m_ifBlendPanel.Image2 = newImage;
            }
            // One immediate tick moves mBlend off 0 or 1, so the guard above treats the fade as
            // started before the timer's first tick.
            BlendTick(null, null);
            m_timer.Start();
        }

        private void blendPanel1_Paint(object sender, PaintEventArgs e)
        {
            // Before Install is pressed, intro text is drawn; afterwards, a caption is drawn above
            // the bar.
            if (!m_ifProgressBar.Visible)
            {
                float xLeft = blendPanel1.ClientRectangle.Width * 0.4f;
                float yTop = blendPanel1.ClientRectangle.Height * 0.3f;
                DisplayText(e.Graphics, xLeft, yTop, "Dorvalin Desktop Setup", 14, FontStyle.Bold);
                DisplayText(e.Graphics, xLeft, yTop + 30, "This wizard will guide you through the", 12);
                DisplayText(e.Graphics, xLeft, yTop + 50, "download and installation of Dorvalin Desktop.", 12);

                DisplayText(e.Graphics, xLeft, yTop + 90, "Press the Install button to start.", 12);
            }
            else
            {
                string sTxtVersion = "";
                if (m_sVersion.Length > 0)
                {
                    sTxtVersion = " Version " + (m_sVersion.Contains(".") ? m_sVersion.Substring(0, m_sVersion.LastIndexOf('.')) : m_sVersion);
                    if (sTxtVersion.EndsWith(".0"))
                    {
                        sTxtVersion = sTxtVersion.Substring(0, sTxtVersion.LastIndexOf('.'));
                    }
                }
                // The caption sits 20 pixels above the bar's top edge.
                DisplayText(e.Graphics, m_ifProgressBar.Left, m_ifProgressBar.Top - 20, "Downloading Dorvalin Desktop" + sTxtVersion + "...", 10);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel fills the form and its Paint handler draws all the text. The form cannot
        /// shrink below 640x480.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.blendPanel1 = new BlendPanel();
            this.SuspendLayout();
            // 
            // blendPanel1
            // 
            this.blendPanel1.Blend = 0F;
            this.blendPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.blendPanel1.Image1 = null;
            this.blendPanel1.Image2 = null;
            this.blendPanel1.Location = new System.Drawing.Point(0, 0);
            this.blendPanel1.Name = "blendPanel1";
            this.blendPanel1.Size = new System.Drawing.Size(624, 441);
            this.blendPanel1.TabIndex = 0;
            this.blendPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.blendPanel1_Paint);
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(624, 441);
            this.Controls.Add(this.blendPanel1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "Form1";
            this.Text = "SyvaDor";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Builds a fixed-size About dialog with an info text, an image and one link that opens a web
 * address in the system's default handler. Escape closes the dialog whether the form or the link
 * holds the keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using evdelix.Properties;

namespace evdelix {
    public class AboutWindow : Form {
        /// <summary>
        /// Shared instance used by showWindow and by the link's Escape handler; it must be assigned
        /// before either of them runs.
        /// </summary>
        public static AboutWindow AW = null;
        private static readonly string portfolioWebAddress = "http://portfolio.example";

        private IContainer components = null;
        private PictureBox pictureBox1;
        private LinkLabel aboutPortfolioLink;
        private Label aboutInfoText;

        public AboutWindow() { 
            InitializeComponent();
            KeyDown += new KeyEventHandler(Program.closingOtherWindowsWithEscape);
            // When the link has focus it sees Escape in PreviewKeyDown, so it closes the window
            // itself through AW.
            aboutPortfolioLink.PreviewKeyDown += new PreviewKeyDownEventHandler(aboutPortfolioLink_PreviewKeyDown);
            
            // fixes flickering.
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            UpdateStyles();
        }

        public static void showWindow() {
            AW.ShowDialog();
        }
        private void AboutWindow_Load(object sender, EventArgs e) {
            // Replaces the link created from LinkArea with one that covers the same 16 characters
            // of "See my portfolio" but carries the address as LinkData, which the click handler
            // then opens.
            aboutPortfolioLink.Links.RemoveAt(0);
            aboutPortfolioLink.Links.Add(0, 16, portfolioWebAddress);
        }

        private static void aboutPortfolioLink_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.KeyData == Keys.Escape) {
                AW.Close();
            }
        }
        private void aboutPortfolioLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Mono since 6.6 hands no address to the desktop's opener; there xdg-open is given it.
            if (Type.GetType("Mono.Runtime") != null) System.Diagnostics.Process.Start("xdg-open", e.Link.LinkData.ToString());
            else System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutWindow));
            pictureBox1 = new PictureBox();
            aboutPortfolioLink = new LinkLabel();
            aboutInfoText = new Label();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // pictureBox1
            pictureBox1.Image = Resources.avatarImage;
            pictureBox1.Location = new Point(262, 5);
            pictureBox1.Margin = new Padding(0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(350, 307);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // aboutPortfolioLink
            aboutPortfolioLink.AutoSize = true;
            aboutPortfolioLink.Font = new Font("Tahoma", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            aboutPortfolioLink.ForeColor = Color.Black;
            aboutPortfolioLink.LinkArea = new LinkArea(0, 16);
            aboutPortfolioLink.LinkColor = Color.Navy;
            aboutPortfolioLink.Location = new Point(65, 243);
            aboutPortfolioLink.Margin = new Padding(0);
            aboutPortfolioLink.Name = "aboutPortfolioLink";
            aboutPortfolioLink.Size = new Size(131, 18);
            aboutPortfolioLink.TabIndex = 0;
            aboutPortfolioLink.TabStop = true;
            aboutPortfolioLink.Text = "See my portfolio";
            aboutPortfolioLink.VisitedLinkColor = Color.Navy;
            aboutPortfolioLink.LinkClicked += new LinkLabelLinkClickedEventHandler(aboutPortfolioLink_LinkClicked);
            // aboutInfoText
            aboutInfoText.AutoSize = true;
            aboutInfoText.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            aboutInfoText.ForeColor = Color.Black;
            aboutInfoText.Location = new Point(25, 25);
            aboutInfoText.Margin = new Padding(0);
            aboutInfoText.Name = "aboutInfoText";
            aboutInfoText.Size = new Size(260, 162);
            aboutInfoText.TabIndex = 0;
            aboutInfoText.Text = resources.GetString("aboutInfoText.Text");
            // AboutWindow
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(611, 311);
            Controls.Add(aboutInfoText);
            Controls.Add(aboutPortfolioLink);
            Controls.Add(pictureBox1);
            DoubleBuffered = true;
            ForeColor = Color.Black;
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutWindow";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About";
            Load += new EventHandler(AboutWindow_Load);
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

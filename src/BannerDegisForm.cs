/*
 * Lets the user pick an image file and preview it, then sends the file's bytes over FTP under
 * httpdocs/uploads/banner/ with the same file name and shows the public address built from the
 * domain. The constructor keeps trimmed connection settings for the upload handler. The picker
 * fills the read-only path box, and the upload handler reads the path back from that box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace B2BPanel
{
    // Sitenin bannerını FTP ile httpdocs/uploads/banner/ klasörüne yükler
    public partial class BannerDegisForm : Form
    {
        private readonly string serverIp;
        private readonly string ftpKullanici;
        private readonly string ftpSifre;
        private readonly string domain;

        public BannerDegisForm(string serverIp, string ftpKullanici, string ftpSifre, string domain)
        {
            // Null arguments become empty strings, so later checks and string building never meet
            // null. An empty server address is caught only when uploading.
            this.serverIp = (serverIp ?? "").Trim();
            this.ftpKullanici = (ftpKullanici ?? "").Trim();
            this.ftpSifre = (ftpSifre ?? "").Trim();
            this.domain = (domain ?? "").Trim();

            InitializeComponent();
        }

        private void buttonResimSec_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Resim Dosyaları|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.webp|Tüm Dosyalar|*.*";

                if (ofd.ShowDialog(this) != DialogResult.OK)
                    return;

                textBoxDosya.Text = ofd.FileName;

                try
                {
                    // Dosyayı kilitlememek için kopyasını göster
                    using (var ms = new MemoryStream(File.ReadAllBytes(ofd.FileName)))
                    using (var img = Image.FromStream(ms))
                    {
                        // The preview holds its own Bitmap copy, detached from the stream that
                        // closes right after, so the earlier preview is disposed before it is
                        // replaced.
                        pictureBoxBanner.Image?.Dispose();
                        pictureBoxBanner.Image = new Bitmap(img);
                    }
                }
                catch
                {
                    pictureBoxBanner.Image = null;
                }
            }
        }

        private async void buttonYukle_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(serverIp))
            {
                MessageBox.Show("Ayarlarda server ip yok.");
                return;
            }

            string dosyaYolu = textBoxDosya.Text.Trim();

            // The path box is read-only, but the file can still be moved or deleted after it was
            // picked, so its existence is checked again here.
            if (string.IsNullOrWhiteSpace(dosyaYolu) || !File.Exists(dosyaYolu))
            {
                MessageBox.Show("Önce bir resim dosyası seçin.");
                return;
            }

            string dosyaAdi = Path.GetFileName(dosyaYolu);

            try
            {
                await Form1.FtpYukleAsync(serverIp, ftpKullanici, ftpSifre, "httpdocs/uploads/banner/" + dosyaAdi, File.ReadAllBytes(dosyaYolu));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Banner FTP yükleme hatası: " + ex.Message);
                return;
            }

            string temizDomain = domain.Replace("https://", "").Replace("http://", "").Trim('/');

            MessageBox.Show("Banner yüklendi.\n" + "https://" + temizDomain + "/uploads/banner/" + dosyaAdi);
        }

        /// <summary>
        /// Builds the four controls and wires the two Click handlers. The path box is read-only, so
        /// a path can only come from the file picker.
        /// </summary>
        private void InitializeComponent()
        {
            buttonResimSec = new Button();
            textBoxDosya = new TextBox();
            pictureBoxBanner = new PictureBox();
            buttonYukle = new Button();
            ((ISupportInitialize)pictureBoxBanner).BeginInit();
            SuspendLayout();
            // buttonResimSec
            buttonResimSec.Location = new Point(12, 12);
            buttonResimSec.Name = "buttonResimSec";
            buttonResimSec.Size = new Size(120, 30);
            buttonResimSec.TabIndex = 0;
            buttonResimSec.Text = "Resim Seç";
            buttonResimSec.UseVisualStyleBackColor = true;
            buttonResimSec.Click += buttonResimSec_Click;
            // textBoxDosya
            textBoxDosya.Location = new Point(138, 16);
            textBoxDosya.Name = "textBoxDosya";
            textBoxDosya.ReadOnly = true;
            textBoxDosya.Size = new Size(432, 22);
            textBoxDosya.TabIndex = 1;
            // pictureBoxBanner
            pictureBoxBanner.BorderStyle = BorderStyle.FixedSingle;
            pictureBoxBanner.Location = new Point(12, 50);
            pictureBoxBanner.Name = "pictureBoxBanner";
            pictureBoxBanner.Size = new Size(558, 260);
            pictureBoxBanner.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxBanner.TabIndex = 2;
            pictureBoxBanner.TabStop = false;
            // buttonYukle
            buttonYukle.Location = new Point(436, 320);
            buttonYukle.Name = "buttonYukle";
            buttonYukle.Size = new Size(134, 36);
            buttonYukle.TabIndex = 3;
            buttonYukle.Text = "Yükle";
            buttonYukle.UseVisualStyleBackColor = true;
            buttonYukle.Click += buttonYukle_Click;
            // BannerDegisForm
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(582, 368);
            Controls.Add(buttonYukle);
            Controls.Add(pictureBoxBanner);
            Controls.Add(textBoxDosya);
            Controls.Add(buttonResimSec);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BannerDegisForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Banner Değiştir";
            ((ISupportInitialize)pictureBoxBanner).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private Button buttonResimSec;
        private TextBox textBoxDosya;
        private PictureBox pictureBoxBanner;
        private Button buttonYukle;
    }
}

/*
 * Replaces a product's picture. On load it shows the product name for the barcode. Getir downloads
 * a web address or reads a local file and keeps the bytes only if System.Drawing can decode them.
 * Kaydet converts those bytes to JPEG, uploads them over FTP as barcode plus .jpg, and writes that
 * name into ResimUrl. resimBytes is the state the two buttons share, and on success the dialog
 * closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace B2BPanel
{
    // Sitedeki ürünün resmini değiştiren pencere (adres ya da dosyadan resim → JPG → FTP → ResimUrl)
    public partial class ServerResimAraBOT : Form
    {
        private readonly string barkod;
        private readonly string db;
        /// <summary>
        /// Raw bytes of the last image that decoded, in their original format. This is null until
        /// Getir succeeds, null again while a new Getir runs, and null after a Getir fails.
        /// </summary>
        private byte[] resimBytes;

        public ServerResimAraBOT(string barkod, string db)
        {
            this.barkod = (barkod ?? "").Trim();
            this.db = (db ?? "").Trim();

            InitializeComponent();
        }

        private async void ServerResimAraBOT_Load(object sender, EventArgs e)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(Form1.BaglantiCumlesi(db)))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 1 UrunAdi
FROM dbo.Urunler
WHERE UrunBarkod = @barkod", con))
                {
                    cmd.Parameters.Add("@barkod", SqlDbType.NVarChar).Value = barkod;

                    await con.OpenAsync();

                    object sonuc = await cmd.ExecuteScalarAsync();

                    // ExecuteScalar gives null when no row matches and DBNull when the name is
                    // NULL; both cases leave the label empty instead of raising an error.
                    labelUrunAdi.Text = (sonuc == null || sonuc == DBNull.Value) ? "" : sonuc.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ürün bilgisi alınamadı: " + ex.Message);
            }
        }

        private void buttonGozat_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Resim Dosyaları|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Tüm Dosyalar|*.*";

                if (ofd.ShowDialog(this) == DialogResult.OK)
                    textBoxResimAdres.Text = ofd.FileName;
            }
        }

        private async void buttonGetir_Click(object sender, EventArgs e)
        {
            string adres = textBoxResimAdres.Text.Trim();

            if (string.IsNullOrWhiteSpace(adres))
            {
                MessageBox.Show("Önce bir resim seçin.");
                return;
            }

            // The old image and bytes are dropped first, so a failed fetch leaves nothing that
            // Kaydet could save by mistake.
            resimBytes = null;
            pictureBoxResim.Image?.Dispose();
            pictureBoxResim.Image = null;

            byte[] bytes;
            Image resim;

            try
            {
                if (adres.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    adres.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    bytes = await Form1._http.GetByteArrayAsync(adres);
                else
                    bytes = File.ReadAllBytes(adres);

                // System.Drawing okuyamıyorsa resim değildir
                using (var ms = new MemoryStream(bytes))
                using (var img = Image.FromStream(ms))
                {
                    // Copying into a new Bitmap lets the stream be disposed, because an Image made
                    // by FromStream needs its stream kept open.
                    resim = new Bitmap(img);
                }
            }
            catch
            {
                MessageBox.Show("Bu adresten resim alınamadı.");
                return;
            }

            pictureBoxResim.Image = resim;
            resimBytes = bytes;
        }

        private async void buttonKaydet_Click(object sender, EventArgs e)
        {
            if (resimBytes == null)
            {
                MessageBox.Show("Önce bir resim seçin.");
                return;
            }

            // Every save for a product uses the same remote name, for example 8690001.jpg for
            // barcode 8690001. An empty barcode gives just ".jpg".
            string dosyaAdi = barkod + ".jpg";

            try
            {
                // The conversion runs in the outer try, so a conversion failure reports "Resim
                // kaydedilemedi", while an upload failure shows its own message and returns.
                byte[] jpgBytes = Form1.ConvertToJpeg_SystemDrawing(resimBytes, 72, 1200);

                try
                {
                    await ResmiFtpyeYukleAsync(dosyaAdi, jpgBytes);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Resim FTP'ye yüklenemedi: " + ex.Message);
                    return;
                }

                // The row is updated only after the upload succeeded, so ResimUrl never names a
                // file that failed to upload. It stores only the file name, not a full address.
                using (SqlConnection con = new SqlConnection(Form1.BaglantiCumlesi(db)))
                using (SqlCommand cmd = new SqlCommand(@"
UPDATE dbo.Urunler
SET ResimUrl = @ResimUrl
WHERE UrunBarkod = @barkod", con))
                {
                    cmd.Parameters.Add("@ResimUrl", SqlDbType.NVarChar).Value = dosyaAdi;
                    cmd.Parameters.Add("@barkod", SqlDbType.NVarChar).Value = barkod;

                    await con.OpenAsync();
                    await cmd.ExecuteNonQueryAsync();
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Resim kaydedilemedi: " + ex.Message);
            }
        }

        // Programın kaydettiği FTP ayarlarıyla ürün resmi klasörlerini sırayla dener
        private async Task ResmiFtpyeYukleAsync(string dosyaAdi, byte[] data)
        {
            // Settings are reread on each save. A JSON literal null falls back to defaults with a
            // null server address, while a missing file or bad JSON throws and is shown as an FTP
            // upload failure.
            var ayar = JsonConvert.DeserializeObject<ProgramAyar>(
                File.ReadAllText(Form1.ayarDosyasi, Encoding.UTF8)) ?? new ProgramAyar();

            Exception sonHata = null;

            // Candidate folders are tried in order, and the first successful upload ends the
            // method. If all uploads fail, the last error is rethrown; if the list is empty, a
            // generic exception is thrown.
            foreach (var dir in Form1.FTP_DIR_CANDIDATES)
            {
                try
                {
                    await Form1.FtpYukleAsync(ayar.ServerIp, (ayar.FTPKullanici ?? "").Trim(), (ayar.FTPSifre ?? "").Trim(), dir + "/" + dosyaAdi, data);
                    return;
                }
                catch (Exception ex)
                {
                    sonHata = ex;
                }
            }

            throw sonHata ?? new Exception("FTP klasörü yok.");
        }

        private void InitializeComponent()
        {
            labelUrunAdi = new Label();
            textBoxResimAdres = new TextBox();
            buttonGozat = new Button();
            buttonGetir = new Button();
            pictureBoxResim = new PictureBox();
            buttonKaydet = new Button();
            ((ISupportInitialize)pictureBoxResim).BeginInit();
            SuspendLayout();
            // labelUrunAdi
            labelUrunAdi.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 162);
            labelUrunAdi.Location = new Point(12, 9);
            labelUrunAdi.Name = "labelUrunAdi";
            labelUrunAdi.Size = new Size(558, 36);
            labelUrunAdi.TabIndex = 0;
            labelUrunAdi.Text = "";
            // textBoxResimAdres
            textBoxResimAdres.Location = new Point(12, 62);
            textBoxResimAdres.Name = "textBoxResimAdres";
            textBoxResimAdres.Size = new Size(378, 22);
            textBoxResimAdres.TabIndex = 1;
            // buttonGozat
            buttonGozat.Location = new Point(396, 59);
            buttonGozat.Name = "buttonGozat";
            buttonGozat.Size = new Size(84, 28);
            buttonGozat.TabIndex = 2;
            buttonGozat.Text = "Gözat";
            buttonGozat.UseVisualStyleBackColor = true;
            buttonGozat.Click += buttonGozat_Click;
            // buttonGetir
            buttonGetir.Location = new Point(486, 59);
            buttonGetir.Name = "buttonGetir";
            buttonGetir.Size = new Size(84, 28);
            buttonGetir.TabIndex = 3;
            buttonGetir.Text = "Getir";
            buttonGetir.UseVisualStyleBackColor = true;
            buttonGetir.Click += buttonGetir_Click;
            // pictureBoxResim
            pictureBoxResim.BorderStyle = BorderStyle.FixedSingle;
            pictureBoxResim.Location = new Point(12, 96);
            pictureBoxResim.Name = "pictureBoxResim";
            pictureBoxResim.Size = new Size(558, 380);
            pictureBoxResim.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxResim.TabIndex = 4;
            pictureBoxResim.TabStop = false;
            // buttonKaydet
            buttonKaydet.Location = new Point(436, 486);
            buttonKaydet.Name = "buttonKaydet";
            buttonKaydet.Size = new Size(134, 36);
            buttonKaydet.TabIndex = 5;
            buttonKaydet.Text = "Kaydet";
            buttonKaydet.UseVisualStyleBackColor = true;
            buttonKaydet.Click += buttonKaydet_Click;
            // ServerResimAraBOT
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(582, 534);
            Controls.Add(buttonKaydet);
            Controls.Add(pictureBoxResim);
            Controls.Add(buttonGetir);
            Controls.Add(buttonGozat);
            Controls.Add(textBoxResimAdres);
            Controls.Add(labelUrunAdi);
            Name = "ServerResimAraBOT";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Ürün Resmi Değiştir";
            Load += ServerResimAraBOT_Load;
            ((ISupportInitialize)pictureBoxResim).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelUrunAdi;
        private TextBox textBoxResimAdres;
        private Button buttonGozat;
        private Button buttonGetir;
        private PictureBox pictureBoxResim;
        private Button buttonKaydet;
    }
}

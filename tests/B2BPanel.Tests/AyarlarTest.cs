/*
 * Drives the Ayarlar tab of Form1 end to end. Each test writes or deletes the settings file
 * through Ekran.Ac, sets text boxes by field name, fires button handlers and reads the resulting
 * message boxes in order with Ekran.Mesaj. The checks then look at the settings file on disk, the
 * dbo.Bilgisayar row, the WebView address and the files that land in the FTP folder. Dialogs and
 * extra windows are answered by handlers set on Ekran.Diyalog and Ekran.Pencere before the button
 * that opens them is clicked.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace B2BPanel.Tests
{
    public class AyarlarTest
    {
        /// <summary>
        /// BilgisayarAdi value under which the web settings row is written by WebAyariEkle and read
        /// back by the save test.
        /// </summary>
        private const string KayitAdi = "Web bağlantı Bilgileri";

        /// <summary>
        /// Seeds the row the Ayarla lookup has to find. YerelBaglanti holds the bare domain and
        /// ServerBaglanti a JSON copy of the settings whose DbAdi is "eski", so a test can tell
        /// whether the database name came from that JSON or from where the row sits.
        /// </summary>
        private static void WebAyariEkle(string db, string domain, string domain2)
        {
            Ortam.Calistir(db, "INSERT INTO dbo.Bilgisayar (BilgisayarAdi, YerelBaglanti, ServerBaglanti) VALUES (@p0, @p1, @p2)", KayitAdi, domain,
                JsonConvert.SerializeObject(new { FirmaDomain = domain, Domain2 = domain2, DbAdi = "eski", FTPKullanici = "ftpu", FTPSifre = "ftps", ServerIp = "127.0.0.1" }));
        }

        [Fact]
        public void Kaydet_ayarlari_dosyaya_ve_sunucuya_yazar_tekrar_kayit_ayni_kaydi_gunceller()
        {
            string db = Ortam.YeniVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                // Mixed case, a scheme and a trailing slash are given on purpose: the settings
                // file keeps "Kaydet.Test" while the server row holds "kaydet.test".
                ekran.Al<TextBox>("textBoxDomain").Text = "https://Kaydet.Test/";
                ekran.Al<TextBox>("textBoxFTPsifre").Text = "birinci";
                ekran.Tikla("buttonAyarKaydet");
                Assert.Equal("Ayarlar bilgisayara ve sunucuya kaydedildi.", ekran.Mesaj());

                // A second save with only the FTP password changed must update the same row; the
                // single-row count below fails if it inserts again.
                ekran.Al<TextBox>("textBoxFTPsifre").Text = "ikinci";
                ekran.Tikla("buttonAyarKaydet");
                Assert.Equal("Ayarlar bilgisayara ve sunucuya kaydedildi.", ekran.Mesaj());

                JObject dosya = JObject.Parse(File.ReadAllText(Form1.ayarDosyasi));
                Assert.Equal("Kaydet.Test", (string)dosya["FirmaDomain"]);
                Assert.Equal("ikinci", (string)dosya["FTPSifre"]);
                var kayit = Ortam.Tablo(db, "SELECT YerelBaglanti, ServerBaglanti FROM dbo.Bilgisayar WHERE BilgisayarAdi = @p0", KayitAdi);
                Assert.Equal(1, kayit.Rows.Count);
                Assert.Equal("kaydet.test", kayit.Rows[0][0]);
                Assert.Equal("ikinci", (string)JObject.Parse((string)kayit.Rows[0][1])["FTPSifre"]);
                // Polled rather than read once, because the order page address is expected to
                // change to the lower-cased domain after the save.
                Ekran.Bekle(() => ekran.Al<WebView2>("webViewSiparis").Source.ToString() == "https://kaydet.test/siparis_grup_liste.php");
            }
        }

        [Fact]
        public void Ayarla_ilk_kurulumda_domainin_kaydini_veritabanlari_arasinda_bulur()
        {
            // The first database is left without a settings row, so the lookup has to pass over it
            // and pick the one that holds the row.
            Ortam.YeniVeritabani();
            string db = Ortam.YeniVeritabani();
            WebAyariEkle(db, "ayarla.test", "b2b.ayarla.test");
            using (var ekran = new Ekran())
            {
                // With no settings file the form starts as a first install, so every value checked
                // below has to come from the server row.
                ekran.Ac(null);
                ekran.Al<TextBox>("textBoxDomain").Text = "https://AYARLA.test";
                ekran.Tikla("buttonAyarla");

                Assert.Equal("Ayarlar bilgisayara kaydedildi.", ekran.Mesaj());
                // Expects the name of the database where the row was found, not the "eski" DbAdi
                // stored inside its JSON.
                Assert.Equal(db, ekran.Al<TextBox>("textBoxDB").Text);
                Assert.Equal("b2b.ayarla.test", ekran.Al<TextBox>("textBoxDomain2").Text);
                Assert.Equal("ftps", ekran.Al<TextBox>("textBoxFTPsifre").Text);
                Assert.Equal(db, (string)JObject.Parse(File.ReadAllText(Form1.ayarDosyasi))["DbAdi"]);
            }
        }

        [Fact]
        public void Ayarla_bos_domain_kayitsiz_domain_ve_iki_veritabanindaki_domain_icin_mesaj_verir()
        {
            string a = Ortam.YeniVeritabani(), b = Ortam.YeniVeritabani();
            WebAyariEkle(a, "cift.test", "");
            WebAyariEkle(b, "cift.test", "");
            using (var ekran = new Ekran())
            {
                ekran.Ac(null);
                var domain = ekran.Al<TextBox>("textBoxDomain");

                // A single space counts as an empty domain.
                domain.Text = " ";
                ekran.Tikla("buttonAyarla");
                Assert.Equal("Önce firma domainini yazın.", ekran.Mesaj());

                domain.Text = "yok.test";
                ekran.Tikla("buttonAyarla");
                Assert.Equal("Sunucudan ayar okuma hatası:\n\n'yok.test' için erişilebilen veritabanlarında ayar kaydı bulunamadı.", ekran.Mesaj());

                domain.Text = "cift.test";
                ekran.Tikla("buttonAyarla");
                // The same domain in two databases is refused, with both names listed in the order
                // a then b; textBoxDB stays empty, so no database is chosen.
                Assert.Equal("Sunucudan ayar okuma hatası:\n\n'cift.test' için birden fazla ayar kaydı var (" + a + ", " + b + ").", ekran.Mesaj());
                Assert.Equal("", ekran.Al<TextBox>("textBoxDB").Text);
            }
        }

        [Fact]
        public void Hatali_master_sifre_mesaj_verir_ve_panel_acik_kalir()
        {
            using (var ekran = new Ekran())
            {
                ekran.Ac(null);
                // Index 4 is the Ayarlar tab; Return is sent through OnKeyDown so the form's own
                // key handler runs.
                ekran.Al<TabControl>("tabControl1").SelectedIndex = 4;
                var sifre = ekran.Al<TextBox>("textBoxMaster");
                sifre.Text = "yanlis";
                Ekran.Tetikle(sifre, "OnKeyDown", new KeyEventArgs(Keys.Return));

                Assert.Equal("Hatalı şifre.", ekran.Mesaj());
                Assert.True(ekran.Al<Panel>("panelMaster").Visible);
            }
        }

        [Fact]
        public void Uygulama_rengi_secilir_ve_yeniden_acilista_korunur()
        {
            string db = Ortam.YeniVeritabani();
            Color secilen = Color.FromArgb(20, 130, 90);
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                // Set before the click: Ekran's timer calls it through BeginInvoke once the color
                // dialog is up, and clicking okButton closes the dialog with the chosen color.
                ekran.Diyalog = (diyalog, form) =>
                {
                    Ekran.Al<Panel>(diyalog, "selectedColorPanel").BackColor = secilen;
                    Ekran.Al<Button>(diyalog, "okButton").PerformClick();
                };
                ekran.Tikla("button5");
                Assert.Equal(secilen.ToArgb(), ekran.Al<TabControl>("tabControl1").TabPages[0].BackColor.ToArgb());
            }
            // A second Ekran starts Form1 again without rewriting the settings file, and tab page
            // 6 is checked this time, so the color must be stored and applied beyond the first
            // page.
            using (var ekran = new Ekran())
            {
                ekran.Baslat();
                Assert.Equal(secilen.ToArgb(), ekran.Al<TabControl>("tabControl1").TabPages[6].BackColor.ToArgb());
            }
        }

        [Fact]
        public void Marka_resmi_FTP_ile_yuklenir()
        {
            string dosya = Path.Combine(Ortam.Kok, "marka-logo.png");
            File.WriteAllBytes(dosya, Ortam.Png);
            using (var ekran = new Ekran())
            {
                ekran.Ac(Ortam.YeniVeritabani());
                ekran.Diyalog = (diyalog, form) =>
                {
                    // The file name is typed into the open dialog's own combo box and confirmed,
                    // as a user would.
                    Ekran.Al<ComboBox>(diyalog, "fileNameComboBox").Text = dosya;
                    Ekran.Al<Button>(diyalog, "openSaveButton").PerformClick();
                };
                ekran.Tikla("button6");

                Assert.Equal("Marka resmi yüklendi: marka-logo.png", ekran.Mesaj());
                // The uploaded bytes must match the source file, stored under
                // httpdocs/uploads/markaresimleri with the original file name.
                Assert.Equal(Ortam.Png, File.ReadAllBytes(Ortam.FtpDosyasi("httpdocs/uploads/markaresimleri/marka-logo.png")));
            }
        }

        [Fact]
        public void Banner_penceresi_dosyayi_FTP_ile_yukler()
        {
            string dosya = Path.Combine(Ortam.Kok, "yaz-banner.png");
            File.WriteAllBytes(dosya, Ortam.Png);
            using (var ekran = new Ekran())
            {
                ekran.Ac(Ortam.YeniVeritabani());
                ekran.Al<TextBox>("textBoxDomain").Text = "https://magaza.test/";
                // Controls.Find with true searches nested containers, so the banner window's
                // layout does not matter; the window is closed after the upload so the click can
                // go on to its message.
                ekran.Pencere = banner =>
                {
                    ((TextBox)banner.Controls.Find("textBoxDosya", true)[0]).Text = dosya;
                    ((Button)banner.Controls.Find("buttonYukle", true)[0]).PerformClick();
                    banner.Close();
                };
                ekran.Tikla("buttonBannerDegis");

                // The public link joins textBoxDomain, which already ends in a slash, with
                // uploads/banner/ and the file name without doubling the slash.
                Assert.Equal("Banner yüklendi.\nhttps://magaza.test/uploads/banner/yaz-banner.png", ekran.Mesaj());
                Assert.Equal(Ortam.Png, File.ReadAllBytes(Ortam.FtpDosyasi("httpdocs/uploads/banner/yaz-banner.png")));
            }
        }
    }
}

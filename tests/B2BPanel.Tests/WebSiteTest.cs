/*
 * Tests of the commands the storefront page in webViewSite posts to the main form. Each test seeds
 * one active product and posts a NAME|barcode message from the page side. It answers the form's
 * page scripts through ScriptHandler where needed, then checks the dialogs read with Mesaj, the
 * Urunler row and the product card windows. The commands covered are PASIFYAP, AKTIFYAP,
 * ENCOKEKLE, BARKOD, RESIM and RESIMDEGISTIR.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Xunit;

namespace B2BPanel.Tests
{
    public class WebSiteTest
    {
        private static string UrunluVeritabani()
        {
            string db = Ortam.YeniVeritabani();
            // Grup3 holds the Aktif/Pasif status that the page commands change; the product starts
            // as Aktif with stock 12.
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi, Grup3, StokMiktari) VALUES (N'869001', N'Gemlik Zeytin', N'Aktif', 12)");
            return db;
        }

        private static CoreWebView2 Sayfa(Ekran ekran) => ekran.Al<WebView2>("webViewSite").CoreWebView2;

        [Fact]
        public void Pasif_ve_aktif_yap_sorar_Grup3u_degistirir_karti_gunceller()
        {
            string db = UrunluVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var sayfa = Sayfa(ekran);
                string kartSayisi = "1";
                var betikler = new List<string>();
                // Every script the form runs on the page is recorded, and kartSayisi is returned
                // as the script's result. A value of 0 leads to the card-not-found message further
                // down.
                sayfa.ScriptHandler = js => { betikler.Add(js); return kartSayisi; };
                string Grup3() => (string)Ortam.Deger(db, "SELECT Grup3 FROM dbo.Urunler WHERE UrunBarkod = N'869001'");

                // Answering No to the confirmation leaves Grup3 as Aktif.
                ekran.Cevap = DialogResult.No;
                sayfa.PostWebMessageFromPage("PASIFYAP|869001");
                Assert.Equal("869001 barkodlu ürün Pasif yapılsın mı?", ekran.Mesaj());
                Assert.Equal("Aktif", Grup3());

                ekran.Cevap = DialogResult.Yes;
                sayfa.PostWebMessageFromPage("PASIFYAP|869001");
                // Discards the confirmation. With Yes the status changes and one card-update
                // script runs, carrying the barcode and PASİF.
                ekran.Mesaj();
                Ekran.Bekle(() => betikler.Count == 1);
                Assert.Equal("Pasif", Grup3());
                Assert.Contains("const barkod = \"869001\"", betikler[0]);
                Assert.Contains("const durum = \"PASİF\"", betikler[0]);

                // Asking again when the product is already Pasif still shows the confirmation
                // first, then reports that nothing was updated.
                sayfa.PostWebMessageFromPage("PASIFYAP|869001");
                ekran.Mesaj();
                Assert.Equal("Ürün bulunamadı veya zaten Pasif durumda.", ekran.Mesaj());

                // With the page reporting zero cards, SQL is still updated and only the page
                // update is reported as missing.
                kartSayisi = "0";
                sayfa.PostWebMessageFromPage("AKTIFYAP|869001");
                Assert.Equal("869001 barkodlu ürün Aktif yapılsın mı?", ekran.Mesaj());
                Assert.Equal("Ürün SQL'de güncellendi ancak açık sayfada ürün kartı bulunamadı.", ekran.Mesaj());
                Assert.Equal("Aktif", Grup3());
            }
        }

        [Fact]
        public void Encok_satilanlara_ekler_bilinmeyen_barkodu_bildirir()
        {
            string db = UrunluVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                Sayfa(ekran).PostWebMessageFromPage("ENCOKEKLE|869001");
                Assert.Equal("Ürün en çok satılanlara eklendi.\nSayfayı yenileyince listede görünecektir.", ekran.Mesaj());
                // Adding to the best sellers is stored as Aciklama = EnCok; an unknown barcode is
                // named in the message.
                Assert.Equal("EnCok", Ortam.Deger(db, "SELECT Aciklama FROM dbo.Urunler WHERE UrunBarkod = N'869001'"));

                Sayfa(ekran).PostWebMessageFromPage("ENCOKEKLE|000");
                Assert.Equal("Ürün bulunamadı.\nBarkod: 000", ekran.Mesaj());
            }
        }

        [Fact]
        public void Barkod_tiklamasi_ve_resme_ikinci_tiklama_urun_kartini_acar()
        {
            string db = UrunluVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                Sayfa(ekran).PostWebMessageFromPage("BARKOD|869001");
                Ekran.Bekle(() => Application.OpenForms["ServerUrunKarti"] != null);
                Form kart = Application.OpenForms["ServerUrunKarti"];
                var alanlar = (DataGridView)kart.Controls.Find("dataGridViewUrun", true)[0];
                Ekran.Bekle(() => kart.Text == "Gemlik Zeytin");
                // The card lists fields as name/value rows; a NULL ResimUrl is shown as an empty
                // string.
                var degerler = alanlar.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => (string)r.Cells[1].Value);
                Assert.Equal("869001", degerler["UrunBarkod"]);
                Assert.Equal("Aktif", degerler["Grup3"]);
                Assert.Equal("", degerler["ResimUrl"]);
                kart.Close();

                // An unknown barcode shows a message and opens no card.
                Sayfa(ekran).PostWebMessageFromPage("BARKOD|000");
                Assert.Equal("Ürün bulunamadı.", ekran.Mesaj());
                Ekran.Bekle(() => Application.OpenForms["ServerUrunKarti"] == null);

                // A single RESIM message opens nothing within 300 ms of message pumping. A second
                // message for the same image opens the card of product 869001, whose barcode is
                // the image file name.
                Sayfa(ekran).PostWebMessageFromPage("RESIM|https://magaza.test/uploads/urunresimleri/869001.jpg?_wv=1");
                Ekran.Dondur(300);
                Assert.Null(Application.OpenForms["ServerUrunKarti"]);
                Sayfa(ekran).PostWebMessageFromPage("RESIM|https://magaza.test/uploads/urunresimleri/869001.jpg?_wv=1");
                Ekran.Bekle(() => Application.OpenForms["ServerUrunKarti"]?.Text == "Gemlik Zeytin");
            }
        }

        [Fact]
        public void Resmi_degistir_penceresi_JPEGi_FTPye_yukler_ResimUrlyi_ve_sayfayi_gunceller()
        {
            string db = UrunluVeritabani();
            string dosya = Path.Combine(Ortam.Kok, "yeni-resim.png");
            File.WriteAllBytes(dosya, Ortam.Png);
            string jpg = Ortam.FtpDosyasi("httpdocs/uploads/urunresimleri/869001.jpg");
            // Removes any JPEG left by an earlier test so that the check below sees this upload.
            File.Delete(jpg);
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var betikler = new List<string>();
                Sayfa(ekran).ScriptHandler = js => { betikler.Add(js); return "\"OK\""; };
                // Ekran runs this against the dialog the form opens. Saving with no image first
                // must give a message; then the PNG path is entered, loaded with Getir and saved.
                ekran.Pencere = pencere =>
                {
                    Button Dugme(string ad) => (Button)pencere.Controls.Find(ad, true)[0];
                    Ekran.Bekle(() => pencere.Controls.Find("labelUrunAdi", true)[0].Text == "Gemlik Zeytin");
                    Dugme("buttonKaydet").PerformClick();
                    pencere.Controls.Find("textBoxResimAdres", true)[0].Text = dosya;
                    Dugme("buttonGetir").PerformClick();
                    Dugme("buttonKaydet").PerformClick();
                };
                Sayfa(ekran).PostWebMessageFromPage("RESIMDEGISTIR|869001");

                Assert.Equal("Önce bir resim seçin.", ekran.Mesaj());
                // After saving, exactly one page script refreshes the image of the product with
                // this barcode.
                Ekran.Bekle(() => betikler.Count == 1);
                Assert.Contains("'https://renrelix.com/uploads/urunresimleri/' +", betikler[0]);
                Assert.Contains("let barkod = \"869001\";", betikler[0]);
                // ResimUrl becomes the barcode plus .jpg, and the uploaded file is a JPEG although
                // the source file was a PNG.
                Assert.Equal("869001.jpg", Ortam.Deger(db, "SELECT ResimUrl FROM dbo.Urunler WHERE UrunBarkod = N'869001'"));
                byte[] yuklenen = File.ReadAllBytes(jpg);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, yuklenen.Take(3));
            }
        }
    }
}

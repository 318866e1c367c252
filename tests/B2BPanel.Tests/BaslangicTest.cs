/*
 * Checks what Form1 shows right after start-up in three cases: a seeded database, a first install
 * with no settings file, and a database without a licence row. Ekran.Ac returns only after the
 * load has logged whether today's product tracking started, so every assertion reads the finished
 * state.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace B2BPanel.Tests
{
    public class BaslangicTest
    {
        [Fact]
        public void Form1_sekmeleri_ve_Loadun_doldurdugu_listelerle_acilir()
        {
            string db = Ortam.YeniVeritabani();
            Ortam.Calistir(db, "INSERT INTO dbo.Kullanici (AdSoyad, KullaniciAdi, Sifre) VALUES (N'Ayşe Kaya', N'ayse', N'1')");
            // Categories are inserted as Zeytin then Bal but expected as Bal, Zeytin, so the combo
            // box must be filled in sorted order.
            Ortam.Calistir(db, "INSERT INTO dbo.UrunKategori (Kategori) VALUES (N'Zeytin')");
            Ortam.Calistir(db, "INSERT INTO dbo.UrunKategori (Kategori) VALUES (N'Bal')");
            Ortam.Calistir(db, "INSERT INTO dbo.Sabit (Id, Bitis) VALUES (1, '2027-03-31')");

            using (var ekran = new Ekran())
            {
                Form1 form = ekran.Ac(db);

                Assert.Equal("B2B Panel", form.Text);
                Assert.Equal(new[] { "Sipariş Takip", "WebSitem", "Resim Robotu", "Müşteriler", "Ayarlar", "Kullanıcılar", "Sanal Pos" },
                    ekran.Al<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
                Assert.Equal("ayse", ekran.Al<DataGridView>("YetgilendirmedataGridView").Rows[0].Cells["Column3"].Value);
                Assert.Equal(new[] { "Bal", "Zeytin" }, ekran.Al<ComboBox>("comboBoxAnakategori").Items.Cast<string>());
                // The licence end date 2027-03-31 is expected back in day.month.year form.
                Assert.Equal("31.03.2027", ekran.Al<Label>("LisansLabel").Text);
                // Both web views point at the FirmaDomain that Ekran.Ac writes into the settings
                // file.
                Assert.Equal("https://magaza.test/siparis_grup_liste.php", ekran.Al<WebView2>("webViewSiparis").Source.ToString());
                Assert.Equal("https://magaza.test/index2.php", ekran.Al<WebView2>("webViewSite").Source.ToString());
                Assert.Contains("Bugünkü ürün takibi otomatik başladı.", ekran.Log);
                // No message box may appear during a normal start.
                Assert.Empty(ekran.Mesajlar);
            }
        }

        [Fact]
        public void Ilk_kurulumda_bos_ayar_dosyasi_yazilir_ve_takip_baslamaz()
        {
            using (var ekran = new Ekran())
            {
                ekran.Ac(null);

                // Form1 writes a fresh settings file with an empty DbAdi, and without a database
                // name the tracking is skipped.
                Assert.Equal("", (string)JObject.Parse(File.ReadAllText(Form1.ayarDosyasi))["DbAdi"]);
                Assert.Contains("DB adı boş. Bugün takip başlatılmadı.", ekran.Log);
                Assert.Empty(ekran.Mesajlar);
            }
        }

        [Fact]
        public void Lisans_kaydi_yoksa_tarih_bos_kalir()
        {
            using (var ekran = new Ekran())
            {
                ekran.Ac(Ortam.YeniVeritabani());

                Assert.Equal("", ekran.Al<Label>("LisansLabel").Text);
            }
        }
    }
}

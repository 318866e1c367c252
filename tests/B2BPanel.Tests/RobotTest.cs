/*
 * End-to-end tests of the product image robot. Each test fills a fresh database with two
 * categories and a few products, opens the main form through Ekran, and swaps the robot web view's
 * script handler for AramaSayfasi. It then waits for the robot's log line and checks the Urunler
 * columns, the uploaded file on the FTP disk and the saved settings file.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace B2BPanel.Tests
{
    public class RobotTest
    {
        // Robotun web görünümünde arama sayfası gibi cevap veren sayfa tarafı: tıklama olur,
        // büyük resim Ortam.ResimAdresi'dir (127.0.0.1); çerez/captcha sayfası değildir.
        private static string AramaSayfasi(string js)
        {
            // Answers each script the robot runs according to the script's text. Anything
            // unmatched is taken as the request for the large image's address and gets ResimAdresi
            // as a JSON string, so downloads go to the local HTTP server.
            if (js.Contains("tbm=isch")) return "\"YES\"";
            if (js.Contains("before you continue") || js.Contains("captcha")) return "false";
            if (js.Contains(".click()")) return "true";
            return JsonConvert.SerializeObject(Ortam.ResimAdresi);
        }

        private static string KategorilerleVeritabani()
        {
            string db = Ortam.YeniVeritabani();
            // Keyword columns the robot matches product names against; the product names used
            // below contain these words.
            Ortam.Calistir(db, "INSERT INTO dbo.UrunKategori (Kategori, Alt1, Alt2, Alt3, Alt5) VALUES (N'Gıda', N'Kahvaltılık', N'Zeytin', N'Siyah Zeytin', N'zeytin-siyah-')");
            Ortam.Calistir(db, "INSERT INTO dbo.UrunKategori (Kategori, Alt1, Alt6) VALUES (N'Temizlik', N'Deterjan', N'deterjan--')");
            return db;
        }

        private static object Alan(string db, string alan, string barkod) =>
            Ortam.Deger(db, "SELECT " + alan + " FROM dbo.Urunler WHERE UrunBarkod = @p0", barkod);

        private static void JpegYuklendi(string barkod)
        {
            byte[] jpg = File.ReadAllBytes(Ortam.FtpDosyasi("httpdocs/uploads/urunresimleri/" + barkod + ".jpg"));
            // The local server serves a PNG, yet the uploaded file must start with the JPEG
            // signature bytes.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, jpg.Take(3));
        }

        [Fact]
        public void Bugun_girilen_urune_kategori_ve_bulunan_resim_verilir_konum_kaydedilir()
        {
            string db = KategorilerleVeritabani();
            // R-ESKI is dated yesterday and R-BUGUN a minute into today. Only R-BUGUN is expected
            // to be processed, so R-ESKI's Grup2 stays NULL.
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi, GirisTarihi) VALUES (N'R-ESKI', N'Siyah Zeytin', @p0)", DateTime.Today.AddDays(-1));
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi, GirisTarihi) VALUES (N'R-BUGUN', N'Gemlik Siyah Zeytin', @p0)", DateTime.Today.AddMinutes(1));
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                ekran.Al<WebView2>("webViewResimRobot").CoreWebView2.ScriptHandler = AramaSayfasi;

                Ekran.Bekle(() => ekran.Log.Contains("Resim arama tamamlandı."), 90000);
                Assert.Equal("R-BUGUN.jpg", Alan(db, "ResimUrl", "R-BUGUN"));
                Assert.Equal("Siyah Zeytin", Alan(db, "Grup2", "R-BUGUN"));
                JpegYuklendi("R-BUGUN");
                Assert.Equal(DBNull.Value, Alan(db, "Grup2", "R-ESKI"));
                JObject ayar = JObject.Parse(File.ReadAllText(Form1.ayarDosyasi));
                // 2 is R-BUGUN's UrunId, the second row inserted into the fresh table, and the
                // stored date is its GirisTarihi.
                Assert.Equal(2, (int)ayar["SonBugunIslenenId"]);
                Assert.Equal(DateTime.Today.AddMinutes(1), (DateTime)ayar["SonBugunIslenenTarih"]);
            }
        }

        [Fact]
        public void Tum_urun_taramasi_kayitli_konumdan_resimsiz_urunlere_resim_yukler()
        {
            string db = KategorilerleVeritabani();
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi) VALUES (N'T-ONCE', N'Deterjan')");
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi, ResimUrl) VALUES (N'T-VAR', N'Deterjan', N'T-VAR.jpg')");
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi) VALUES (N'T-YOK', N'Sıvı Deterjan')");
            using (var ekran = new Ekran())
            {
                // A saved full-scan position of 1 makes the scan skip T-ONCE, which has UrunId 1,
                // so T-ONCE stays without an image.
                ekran.Ac(db, ayar => ayar.SonTumDbId = 1);
                ekran.Al<WebView2>("webViewResimRobot").CoreWebView2.ScriptHandler = AramaSayfasi;
                Ekran.Bekle(() => ekran.Log.Contains("Resim arama tamamlandı."));

                // The second click arrives while the scan started by the first is still running,
                // and it must only show a message.
                ekran.Tikla("buttonTumDbTara");
                ekran.Tikla("buttonTumDbTara");
                Assert.Equal("Robot zaten çalışıyor.", ekran.Mesaj());

                Ekran.Bekle(() => ekran.Log.Contains("Tüm DB tarama bitti."), 90000);
                Assert.Equal("T-YOK.jpg", Alan(db, "ResimUrl", "T-YOK"));
                Assert.Equal("Deterjan", Alan(db, "Grup2", "T-YOK"));
                JpegYuklendi("T-YOK");
                Assert.Equal(DBNull.Value, Alan(db, "ResimUrl", "T-ONCE"));
                Assert.Equal(DBNull.Value, Alan(db, "Grup2", "T-VAR"));
                // 3 is T-YOK's UrunId, the last row scanned.
                Assert.Equal(3, (int)JObject.Parse(File.ReadAllText(Form1.ayarDosyasi))["SonTumDbId"]);
            }
        }
    }
}

/*
 * Exercises the Kullanıcılar tab: saving a new user and then updating it, loading a user by
 * double-clicking the grid, refusing incomplete input and clearing the form. Generated barcode and
 * QR images are decoded back to text with ZXing so their content can be compared, and the saved
 * rows are read straight from dbo.Kullanici.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZXing;

namespace B2BPanel.Tests
{
    public class KullaniciTest
    {
        /// <summary>
        /// Returns null when the reader finds no code in the image.
        /// </summary>
        private static string Oku(Image resim) => new BarcodeReader().Decode((Bitmap)resim)?.Text;

        private static void Doldur(Ekran ekran, string adSoyad, string kullaniciAdi, string sifre, string tekrar)
        {
            ekran.Al<TextBox>("AdSoyadtextBox1").Text = adSoyad;
            ekran.Al<TextBox>("KullaniciAditextBox3").Text = kullaniciAdi;
            ekran.Al<TextBox>("SifretextBox4").Text = sifre;
            ekran.Al<TextBox>("TekrarSifretextBox5").Text = tekrar;
        }

        [Fact]
        public void Kaydet_yeni_kullaniciyi_ekler_sonra_gunceller_QR_ve_barkodu_FTPye_yukler()
        {
            string db = Ortam.YeniVeritabani();
            using (var ekran = new Ekran())
            {
                // Domain2 is the only setting changed; its first label "bayi" turns up at the end
                // of the pictureBox1 payload checked below, after the user name and password.
                ekran.Ac(db, ayar => ayar.Domain2 = "bayi.magaza.test");
                Doldur(ekran, "Ali Veli", "aliv", "s1", "s1");
                ekran.Al<CheckBox>("checkBox4").Checked = true;
                ekran.Tikla("button2");
                Assert.Equal("Kullanıcı kaydı/güncellemesi başarılı.", ekran.Mesaj());

                Assert.Equal("aliv", ekran.Al<DataGridView>("YetgilendirmedataGridView").Rows[0].Cells["Column3"].Value);
                Assert.Equal("renrelix.com-1-aliv-s1-bayi", Oku(ekran.Al<PictureBox>("pictureBox1").Image));
                // The user QR holds the user name with a leading underscore, the same value that
                // lands in the Barkod column, and an identical image is uploaded as
                // kullaniciqr/aliv.png.
                Assert.Equal("_aliv", Oku(ekran.Al<PictureBox>("pictureBoxQRkullanici").Image));
                using (var png = new Bitmap(Ortam.FtpDosyasi("httpdocs/uploads/kullaniciqr/aliv.png")))
                    Assert.Equal("_aliv", Oku(png));

                // Saving again with the same user name must update rather than add: one row
                // remains, carrying the new name.
                ekran.Al<TextBox>("AdSoyadtextBox1").Text = "Ali Veli Yeni";
                ekran.Tikla("button2");
                Assert.Equal("Kullanıcı kaydı/güncellemesi başarılı.", ekran.Mesaj());

                var satirlar = Ortam.Tablo(db, "SELECT AdSoyad, Barkod, Stok, Satis, Sube FROM dbo.Kullanici");
                Assert.Equal(1, satirlar.Rows.Count);
                // checkBox4 is the only box ticked, and Stok is the only flag read back as true;
                // Sube holds "1" although no branch was picked.
                Assert.Equal(new object[] { "Ali Veli Yeni", "_aliv", true, false, "1" }, satirlar.Rows[0].ItemArray);
            }
        }

        [Fact]
        public void Cift_tiklanan_kullanici_forma_yuklenir()
        {
            string db = Ortam.YeniVeritabani();
            Ortam.Calistir(db, "INSERT INTO dbo.Kullanici (AdSoyad, Telefon, Eposta, KullaniciAdi, Sifre, Rapor, Odeme, Gorev1, Sube) " +
                               "VALUES (N'Zeynep Ak', N'(555) 123-4567', N'z@ak.test', N'zeynep', N'gizli', 1, 0, N'Etiket', N'3')");
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                // Column 2, row 0 is the first user's cell. The user name is polled because the
                // fields may be filled after the event returns.
                Ekran.Tetikle(ekran.Al<DataGridView>("YetgilendirmedataGridView"), "OnCellDoubleClick", new DataGridViewCellEventArgs(2, 0));

                Ekran.Bekle(() => ekran.Al<TextBox>("KullaniciAditextBox3").Text == "zeynep");
                Assert.Equal("Zeynep Ak", ekran.Al<TextBox>("AdSoyadtextBox1").Text);
                // Both password boxes receive the stored password; Rapor 1 and Odeme 0 show up as
                // checkBox3 ticked and checkBox5 clear.
                Assert.Equal("gizli", ekran.Al<TextBox>("TekrarSifretextBox5").Text);
                Assert.True(ekran.Al<CheckBox>("checkBox3").Checked);
                Assert.False(ekran.Al<CheckBox>("checkBox5").Checked);
                Assert.Equal("Etiket", ekran.Al<ComboBox>("comboBox1").Text);
                Assert.Equal("3", ekran.Al<ComboBox>("SubeComboBox").Text);
                Assert.Equal("_zeynep", Oku(ekran.Al<PictureBox>("pictureBoxQRkullanici").Image));
            }
        }

        [Fact]
        public void Eksik_alan_ve_farkli_sifre_kaydedilmez()
        {
            string db = Ortam.YeniVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                // An empty user name and a mismatched repeat password each get their own message,
                // and the count at the end shows neither attempt wrote a row.
                Doldur(ekran, "Ali", "", "s1", "s1");
                ekran.Tikla("button2");
                Assert.Equal("Zorunlu alanları doldurun.", ekran.Mesaj());

                Doldur(ekran, "Ali", "ali", "s1", "s2");
                ekran.Tikla("button2");
                Assert.Equal("Şifre ve tekrar şifre uyuşmuyor.", ekran.Mesaj());

                Assert.Equal(0, Ortam.Deger(db, "SELECT COUNT(*) FROM dbo.Kullanici"));
            }
        }

        [Fact]
        public void Yeni_kayit_formu_temizler_kullanici_adi_turkce_harfsiz_ve_bosluksuz_olur()
        {
            using (var ekran = new Ekran())
            {
                ekran.Ac(Ortam.YeniVeritabani());
                var ad = ekran.Al<TextBox>("KullaniciAditextBox3");
                ad.Text = "Çağrı Şen Öz";
                // Any key press on the user-name box rewrites its text: Turkish letters become
                // plain Latin and spaces are dropped, and the barcode box gets the result with a
                // leading underscore.
                Ekran.Tetikle(ad, "OnKeyPress", new KeyPressEventArgs('x'));
                Assert.Equal("CagriSenOz", ad.Text);
                Assert.Equal("_CagriSenOz", ekran.Al<TextBox>("BarkodtextBox1").Text);

                Doldur(ekran, "Ad", "kullanici", "1", "1");
                ekran.Al<CheckBox>("checkBox2").Checked = true;
                ekran.Al<PictureBox>("pictureBox1").Image = new Bitmap(4, 4);
                // The form is filled and an image set first, so the clear button is seen resetting
                // the text boxes, the check box and the picture.
                ekran.Tikla("button4");

                Assert.Equal("", ekran.Al<TextBox>("AdSoyadtextBox1").Text);
                Assert.Equal("", ad.Text);
                Assert.False(ekran.Al<CheckBox>("checkBox2").Checked);
                Assert.Null(ekran.Al<PictureBox>("pictureBox1").Image);
            }
        }
    }
}

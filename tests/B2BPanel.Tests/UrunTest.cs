/*
 * UI tests for the product side of the main form: category keyword editing, the private
 * KategoriyeAyir matcher, the critical stock grid, the passive product search and the merging of
 * same-named products. Each test builds its own database with Ortam and opens the form through
 * Ekran. It sets control values directly or calls handlers such as OnCellEndEdit by name through
 * Ekran.Tetikle. It then checks the dialogs, read in the order shown with Mesaj, and the rows left
 * in SQL.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace B2BPanel.Tests
{
    public class UrunTest
    {
        private static void UrunEkle(string db, string barkod, string ad, decimal? stok = null, decimal? kritik = null)
        {
            Ortam.Calistir(db, "INSERT INTO dbo.Urunler (UrunBarkod, UrunAdi, StokMiktari, KritikSeviye) VALUES (@p0, @p1, @p2, @p3)", barkod, ad, stok, kritik);
        }

        /// <summary>
        /// The fifteen keyword boxes textBoxk1 to textBoxk15, where index 0 is textBoxk1.
        /// </summary>
        private static TextBox[] Kutular(Ekran ekran) =>
            Enumerable.Range(1, 15).Select(i => ekran.Al<TextBox>("textBoxk" + i)).ToArray();

        [Fact]
        public void Kategori_kaydedilir_listelenir_secilince_kutular_dolar_ve_silinir()
        {
            string db = Ortam.YeniVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var kategori = ekran.Al<ComboBox>("comboBoxAnakategori");
                var k = Kutular(ekran);

                // The trailing dot is stripped on save, so the stored and listed name is Zeytin.
                kategori.Text = "Zeytin.";
                k[0].Text = "zeytin"; k[1].Text = "siyah"; k[3].Text = "yeşil-zeytin"; k[14].Text = "gemlik";
                ekran.Tikla("buttonKategoriDegis");
                Assert.Equal("Kategori kaydı/güncellemesi başarılı.", ekran.Mesaj());
                Ekran.Bekle(() => kategori.Items.Count == 1);
                Assert.Equal("Zeytin", kategori.Items[0]);
                // Boxes map three per column: 1 to 3 into Alt5, 4 to 6 into Alt6, and so on up to
                // 13 to 15 into Alt9. The three values are joined with '-' and empty slots are
                // kept, e.g. zeytin, siyah and an empty box give zeytin-siyah-. The hyphen inside
                // yeşil-zeytin becomes a space.
                Assert.Equal(new object[] { "zeytin-siyah-", "yeşil zeytin--", "--", "--", "--gemlik" },
                    Ortam.Tablo(db, "SELECT Alt5, Alt6, Alt7, Alt8, Alt9 FROM dbo.UrunKategori WHERE Kategori = N'Zeytin'").Rows[0].ItemArray);
                // Every box is cleared after a successful save.
                Assert.All(k, t => Assert.Equal("", t.Text));

                kategori.SelectedIndex = 0;
                Ekran.Bekle(() => k[14].Text == "gemlik");
                // Selecting the category splits the stored columns back into the boxes; box 4
                // shows yeşil zeytin with the space, not the typed hyphen.
                Assert.Equal(new[] { "zeytin", "siyah", "", "yeşil zeytin", "" }, k.Take(5).Select(t => t.Text));

                ekran.Tikla("button1");
                // Deleting asks for confirmation first and reports the result second.
                Assert.Equal("'Zeytin' kategorisini silmek istediğinize emin misiniz?", ekran.Mesaj());
                Assert.Equal("Kategori silindi.", ekran.Mesaj());
                Assert.Equal(0, Ortam.Deger(db, "SELECT COUNT(*) FROM dbo.UrunKategori"));

                // Deleting again by name still shows the confirmation, which the bare Mesaj call
                // skips, before reporting that nothing matches.
                kategori.Text = "Zeytin";
                ekran.Tikla("button1");
                ekran.Mesaj();
                Assert.Equal("Bu isimde kategori bulunamadı.", ekran.Mesaj());
            }
        }

        [Fact]
        public void Kategori_adi_ya_da_anahtar_kelime_yoksa_kaydedilmez()
        {
            string db = Ortam.YeniVeritabani();
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                Kutular(ekran)[0].Text = "kelime";
                // A name made only of spaces, dots and commas counts as empty.
                ekran.Al<ComboBox>("comboBoxAnakategori").Text = " ., ";
                ekran.Tikla("buttonKategoriDegis");
                Assert.Equal("Ana kategori adı boş olamaz.", ekran.Mesaj());

                Kutular(ekran)[0].Text = "";
                ekran.Al<ComboBox>("comboBoxAnakategori").Text = "Bal";
                ekran.Tikla("buttonKategoriDegis");
                // A valid name with every keyword box empty is refused.
                Assert.Equal("Kategoriye eklenecek bilgilerden en az biri dolu olmalı.", ekran.Mesaj());

                ekran.Al<ComboBox>("comboBoxAnakategori").Text = "";
                ekran.Tikla("button1");
                Assert.Equal("Silinecek kategori adını giriniz.", ekran.Mesaj());
                Assert.Equal(0, Ortam.Deger(db, "SELECT COUNT(*) FROM dbo.UrunKategori"));
            }
        }

        [Fact]
        public void KategoriyeAyir_anahtar_kelimeye_gore_en_ozel_kategoriyi_secer()
        {
            var kategoriler = new List<UrunKategori>
            {
                new UrunKategori { Kategori = "Gıda", Alt1 = "Kahvaltılık", Alt2 = "Zeytin", Alt3 = "Siyah Zeytin", Alt5 = "zeytin-siyah-", Alt6 = "gemlik--" },
                new UrunKategori { Kategori = "Gıda", Alt1 = "Kahvaltılık", Alt2 = "Peynir", Alt3 = "", Alt7 = "peynir-zeytin-" },
                new UrunKategori { Kategori = "Temizlik", Alt1 = "Deterjan", Alt2 = "", Alt3 = "", Alt9 = "deterjan-sıvı-" },
                new UrunKategori { Kategori = "Kırtasiye Defter", Alt1 = "" },
                new UrunKategori { Kategori = "Oyuncak", Alt1 = "", Alt8 = "top-" },
            };
            // KategoriyeAyir is non-public, so it is reached by reflection and invoked with a
            // product name and the category list.
            MethodInfo ayir = typeof(Form1).GetMethod("KategoriyeAyir", BindingFlags.Instance | BindingFlags.NonPublic);
            using (new Ekran())
            using (var form = new Form1())
            {
                string Ayir(string ad) => (string)ayir.Invoke(form, new object[] { ad, kategoriler });

                // These cases expect the following. The deepest filled level wins: Siyah Zeytin
                // over Zeytin, and Peynir when Alt3 is empty. Case, word order and a hyphen
                // between words do not matter. A row with no sub levels returns its Kategori. A
                // name that hits no keywords gives GENEL.
                Assert.Equal("Siyah Zeytin", Ayir("Gemlik Siyah Zeytin 1kg"));
                Assert.Equal("Peynir", Ayir("Beyaz Peynir"));
                Assert.Equal("Deterjan", Ayir("Sıvı-Deterjan 2L"));
                Assert.Equal("Oyuncak", Ayir("Plaj Top"));
                Assert.Equal("Kırtasiye Defter", Ayir("defter kırtasiye"));
                Assert.Equal("GENEL", Ayir("Kırtasiye Kalem"));
                // Inputs such as a b or a single space return null rather than GENEL.
                Assert.Null(Ayir("a b"));
                Assert.Null(Ayir(" "));
            }
        }

        [Fact]
        public void Kritik_stok_listesi_ve_kritik_seviye_duzenleme()
        {
            string db = Ortam.YeniVeritabani();
            UrunEkle(db, "K1", "Az Kalan", 2, 5);
            UrunEkle(db, "K2", "Yeterli", 10, 5);
            UrunEkle(db, "K3", "Tükenen", 0, 20);
            UrunEkle(db, "K4", "Seviyesiz", 0, null);
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var grid = ekran.Al<DataGridView>("dataGridViewSiparisGec");
                // Switching to tab index 4 fills the grids on that tab, and the test waits for the
                // rows because the load is not assumed to be immediate.
                ekran.Al<TabControl>("tabControl1").SelectedIndex = 4;
                Ekran.Bekle(() => grid.Rows.Count == 2);
                // Only products with stock under their level are listed. K2 (10 against 5) and K4
                // (no level) are left out, leaving K3 (0 of 20) and then K1 (2 of 5).
                Assert.Equal(new[] { "K3", "K1" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Barkod"].Value));
                int kolon = grid.Columns["Kritik Seviye"].Index;

                // Lowering K1's level to 1, under its stock of 2, saves the new level and drops
                // the row from the list.
                grid.Rows[1].Cells[kolon].Value = 1m;
                // Setting Value in code does not end an edit, so the end-edit handler is invoked
                // directly.
                Ekran.Tetikle(grid, "OnCellEndEdit", new DataGridViewCellEventArgs(kolon, 1));
                Ekran.Bekle(() => grid.Rows.Count == 1);
                Assert.Equal(1m, Ortam.Deger(db, "SELECT KritikSeviye FROM dbo.Urunler WHERE UrunBarkod = N'K1'"));

                // A negative level is refused with a message, the cell goes back to K3's stored 20
                // and SQL is unchanged.
                grid.Rows[0].Cells[kolon].Value = -3m;
                Ekran.Tetikle(grid, "OnCellEndEdit", new DataGridViewCellEventArgs(kolon, 0));
                Assert.Equal("Geçerli bir kritik seviye giriniz.", ekran.Mesaj());
                Ekran.Bekle(() => (decimal)grid.Rows[0].Cells[kolon].Value == 20m);
                Assert.Equal(20m, Ortam.Deger(db, "SELECT KritikSeviye FROM dbo.Urunler WHERE UrunBarkod = N'K3'"));
            }
        }

        [Fact]
        public void Pasif_urunler_aranir_ve_tiklanan_urunun_karti_acilir()
        {
            string db = Ortam.YeniVeritabani();
            // The third argument is stock. P1 to P3 share a large stock and P4 holds 4, and only
            // the first three are expected in the passive list.
            UrunEkle(db, "P1", "Kırmızı Kalem", 100123);
            UrunEkle(db, "P2", "Mavi Kalem", 100123);
            UrunEkle(db, "P3", "Silgi", 100123);
            UrunEkle(db, "P4", "Siyah Kalem", 4);
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var grid = ekran.Al<DataGridView>("dataGridViewPasifUrunler");
                var ara = ekran.Al<TextBox>("textBoxPasifAra");
                ekran.Al<TabControl>("tabControl1").SelectedIndex = 4;
                Ekran.Bekle(() => grid.Rows.Count == 3);

                ara.Text = "Kalem";
                ekran.Tikla("buttonPasifAra");
                Ekran.Bekle(() => grid.Rows.Count == 2);
                Assert.Equal(new[] { "Kırmızı Kalem", "Mavi Kalem" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Ürün Adı"].Value));

                ara.Text = "Silgi";
                // Enter in the search box runs the same search as the button.
                Ekran.Tetikle(ara, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Ekran.Bekle(() => grid.Rows.Count == 1 && (string)grid.Rows[0].Cells["Barkod"].Value == "P3");

                // A left click on column 2 of row 0 opens that product's card, titled with the
                // product's name.
                Ekran.Tetikle(grid, "OnCellMouseClick", new DataGridViewCellMouseEventArgs(2, 0, 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
                Ekran.Bekle(() => Application.OpenForms["ServerUrunKarti"]?.Text == "Silgi");
            }
        }

        [Fact]
        public void Ayni_isimli_urunler_birlesir_barkodlar_yardimci_barkoda_gider()
        {
            string db = Ortam.YeniVeritabani();
            // Three products share the name Çay 1kg and one has its own name.
            UrunEkle(db, "111", "Çay 1kg");
            UrunEkle(db, "222", "Çay 1kg");
            UrunEkle(db, "333", "Çay 1kg");
            UrunEkle(db, "444", "Şeker");
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                ekran.Tikla("buttonUrunBirlestir");
                Assert.StartsWith("Aynı UrunAdi olan ürünler birleştirilecek.", ekran.Mesaj());
                Assert.Equal("Aynı isimli ürünler birleştirildi ve tekrar eden ürünler silindi.", ekran.Mesaj());

                // The first-inserted duplicate, 111, survives and the others are deleted. Their
                // barcodes are stored as YBarkod rows that point at 111 through KontakBarkod.
                Assert.Equal(new[] { "111", "444" }, Ortam.Tablo(db, "SELECT UrunBarkod FROM dbo.Urunler ORDER BY UrunId").Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
                Assert.Equal(new[] { "111>222", "111>333" }, Ortam.Tablo(db, "SELECT KontakBarkod, YBarkod FROM dbo.YardimciBarkod ORDER BY YBarkod").Rows
                    .Cast<System.Data.DataRow>().Select(r => r[0] + ">" + r[1]));
            }
        }
    }
}

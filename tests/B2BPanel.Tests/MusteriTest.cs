/*
 * Covers the Müşteriler and Sanal Pos tabs and the order timer. Customers and account movements
 * are inserted straight into the test database, then the form's list, filter, save and
 * notification paths are driven through Ekran, and their rows, cell colours and message boxes are
 * checked. Getir is the shared helper that reloads the customer grid and waits until the load has
 * finished.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace B2BPanel.Tests
{
    public class MusteriTest
    {
        /// <summary>
        /// Every customer gets risk limit 1000 and the same e-mail and address. Across these tests
        /// the password suffix (_ONAY, _IPTAL) and the "son|n" value in Grup1 are what vary.
        /// </summary>
        private static void MusteriEkle(string db, string no, string ad, string firma, string telefon, string sifre, string grup1)
        {
            Ortam.Calistir(db, "INSERT INTO dbo.Musteriler (musteriNo, MusteriAdi, FirmaAdi, CepTelefon, email, Adres, sifre, Risklimit, Grup1) " +
                               "VALUES (@p0, @p1, @p2, @p3, N'e@posta.test', N'Adres', @p4, 1000, @p5)", no, ad, firma, telefon, sifre, grup1);
        }

        // Listenin yüklenip birleştirildiğini bekler: MusterileriGetirAsync sonunda Id kolonunu gizler.
        private static string[] Getir(Ekran ekran)
        {
            var grid = ekran.Al<DataGridView>("dataGridViewMusteriler");
            grid.Columns[0].Visible = true;
            ekran.Tikla("buttonMusterileriGetir");
            Ekran.Bekle(() => !grid.Columns[0].Visible);
            // A short extra pump lets any work queued after the column is hidden finish before the
            // cells are read.
            Ekran.Dondur(200);
            // Column 2 holds the customer name; the grid's new-row placeholder is skipped.
            return grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[2].Value).ToArray();
        }

        [Fact]
        public void Musteri_getir_filtreler_renkler_giris_sayilari_ve_tekrarlanan_numara_birlesir()
        {
            string db = Ortam.YeniVeritabani();
            // Two records share number 100 and must merge into one row; the customer named
            // "Fatura-" must not appear at all.
            MusteriEkle(db, "100", "Ahmet Yılmaz", "Yılmaz Ltd", "5551112233", "abc_ONAY", "son|3");
            MusteriEkle(db, "100", "Ahmet Yılmaz", "Yılmaz Ltd", "5551112233", "abc", "son|4");
            MusteriEkle(db, "200", "Mehmet Demir", "Demir AŞ", "5550000000", "q_IPTAL", "bozuk");
            MusteriEkle(db, "300", "Ayşe Kara", "Kara Ticaret", "5559990000", "", "son|1");
            MusteriEkle(db, "400", "Fatura-", "Fatura", "5551234567", "", "son|9");
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var grid = ekran.Al<DataGridView>("dataGridViewMusteriler");

                Assert.Equal(new[] { "Ayşe Kara", "Mehmet Demir", "Ahmet Yılmaz" }, Getir(ekran));
                DataGridViewRow ahmet = grid.Rows[2];
                // The merged row shows the Id of the first record of the pair, and Grup1 sums the
                // counts after "son|" (3 + 4 = 7); Mehmet's unparsable "bozuk" gives 0.
                Assert.Equal("1", ahmet.Cells[0].Value);
                Assert.Equal(7L, ahmet.Cells["Grup1"].Value);
                Assert.Equal(0L, grid.Rows[1].Cells["Grup1"].Value);
                // An _ONAY password suffix gives light green, _IPTAL gives salmon, and no suffix
                // gives white.
                Assert.Equal(Color.LightGreen, ahmet.DefaultCellStyle.BackColor);
                Assert.Equal(Color.Salmon, grid.Rows[1].DefaultCellStyle.BackColor);
                Assert.Equal(Color.White, grid.Rows[0].DefaultCellStyle.BackColor);

                ekran.Al<ComboBox>("comboBoxOnayDurumu").Text = "ONAYLI";
                Assert.Equal(new[] { "Ahmet Yılmaz" }, Getir(ekran));
                // ONAYSIZ still lists all three, Ahmet included, while ONAYLI keeps only him.
                ekran.Al<ComboBox>("comboBoxOnayDurumu").Text = "ONAYSIZ";
                Assert.Equal(new[] { "Ayşe Kara", "Mehmet Demir", "Ahmet Yılmaz" }, Getir(ekran));
                ekran.Al<ComboBox>("comboBoxOnayDurumu").Text = "";
                // The firm filter matches "Demir AŞ" regardless of case; the phone filter below
                // matches part of a number (999 inside 5559990000).
                ekran.Al<TextBox>("textBoxFirmaAdi").Text = "demir";
                Assert.Equal(new[] { "Mehmet Demir" }, Getir(ekran));
                ekran.Al<TextBox>("textBoxFirmaAdi").Text = "";
                ekran.Al<TextBox>("textBoxTelefon").Text = "999";
                Assert.Equal(new[] { "Ayşe Kara" }, Getir(ekran));
            }
        }

        [Fact]
        public void Sag_tik_Kaydet_satiri_kaydeder_sayi_olmayan_risk_limitini_reddeder()
        {
            string db = Ortam.YeniVeritabani();
            MusteriEkle(db, "100", "Ahmet Yılmaz", "Yılmaz Ltd", "5551112233", "abc", "son|3");
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var grid = ekran.Al<DataGridView>("dataGridViewMusteriler");
                Getir(ekran);
                // A right mouse-down on a cell selects its row; the Kaydet item must belong to the
                // grid's own context menu.
                Ekran.Tetikle(grid, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(3, 0, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)));
                Assert.True(grid.Rows[0].Selected);
                var kaydet = ekran.Al<ToolStripMenuItem>("KaydetItem");
                Assert.Same(grid.ContextMenuStrip, kaydet.Owner);

                // Cell 11 is the risk limit; a value that is not a number is refused with a
                // message.
                grid.Rows[0].Cells[11].Value = "çok";
                kaydet.PerformClick();
                Assert.Equal("Risk limiti geçerli bir sayı olmalıdır.", ekran.Mesaj());

                // The Turkish number format is expected: a dot for thousands and a comma for
                // decimals, so "2.500,75" is stored as 2500.75.
                grid.Rows[0].Cells[11].Value = "2.500,75";
                grid.Rows[0].Cells[3].Value = "Yılmaz Gıda";
                kaydet.PerformClick();
                Assert.Equal("Müşteri bilgileri güncellendi.", ekran.Mesaj());
                var satir = Ortam.Tablo(db, "SELECT FirmaAdi, Risklimit FROM dbo.Musteriler WHERE Id = 1").Rows[0];
                Assert.Equal("Yılmaz Gıda", satir[0]);
                Assert.Equal(2500.75m, satir[1]);
            }
        }

        [Fact]
        public void Sanal_pos_listesi_onay_aktarim_tutar_ve_musteri_adini_gosterir()
        {
            string db = Ortam.YeniVeritabani();
            // Customer number 0042 must still match movements whose Musid is 42, leading zeros
            // aside.
            MusteriEkle(db, "0042", "Pos Müşteri", "Pos Firma", "555", "", "");
            string ekle = "INSERT INTO dbo.IslemOzetMusHareket (Tarih, Musid, islemTuru, Tutar, Tahsilat, Kart, islemNo) VALUES (@p0, N'42', @p1, @p2, @p3, @p4, @p5)";
            // Kart true is expected to show as Aktarıldı. The SIPARIS row below is not a POS
            // movement and is left out, which leaves three rows.
            Ortam.Calistir(db, ekle, "2026-01-02 10:00:00", "POS_TEST_ONAY", 10m, 99.90m, true, "A1");
            Ortam.Calistir(db, ekle, "2026-01-03 10:00:00", "POS_TEST_ONAY", 10m, 50m, false, "A2");
            Ortam.Calistir(db, ekle, "2026-01-04 10:00:00", "POS_TEST_BEKLIYOR", 75.5m, 0m, false, "A3");
            Ortam.Calistir(db, ekle, "2026-01-05 10:00:00", "SIPARIS", 12m, 0m, false, "S1");
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var grid = ekran.Al<DataGridView>("dataGridViewSanalPos");
                // Selecting tab 6 starts the load, so the row count is polled.
                ekran.Al<TabControl>("tabControl1").SelectedIndex = 6;
                Ekran.Bekle(() => grid.Rows.Count == 3);

                // Decimals are rendered with two places in the invariant culture, so the
                // comparison does not depend on the machine's locale.
                string[] Satir(int i) => new[] { "IslemNo", "Durum", "AktarimDurumu", "Tutar", "MusteriAdi", "FirmaAdi" }
                    .Select(k => grid.Rows[i].Cells[k].Value is decimal d ? d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : (string)grid.Rows[i].Cells[k].Value).ToArray();
                // Rows come newest first. The approved rows show their Tahsilat (99.90, 50) and
                // the pending one shows its Tutar (75.50), with "-" as its transfer state.
                Assert.Equal(new[] { "A3", "Onay Bekliyor", "-", "75.50", "Pos Müşteri", "Pos Firma" }, Satir(0));
                Assert.Equal(new[] { "A2", "Onaylandı", "Aktarım Bekliyor", "50.00", "Pos Müşteri", "Pos Firma" }, Satir(1));
                Assert.Equal(new[] { "A1", "Onaylandı", "Aktarıldı", "99.90", "Pos Müşteri", "Pos Firma" }, Satir(2));
                // Pending rows are light yellow, and approved rows not yet transferred are
                // honeydew.
                Assert.Equal(Color.LightYellow, grid.Rows[0].DefaultCellStyle.BackColor);
                Assert.Equal(Color.Honeydew, grid.Rows[1].DefaultCellStyle.BackColor);
            }
        }

        [Fact]
        public void Siparis_zamanlayicisi_yeni_siparisleri_ve_onay_bekleyen_musterileri_duyurur()
        {
            string db = Ortam.YeniVeritabani();
            string siparis = "INSERT INTO dbo.IslemOzetMusHareket (Tarih, Musid, islemTuru, Tutar) VALUES ('2026-01-01', N'1', @p0, 1)";
            Ortam.Calistir(db, siparis, "SIPARIS");
            using (var ekran = new Ekran())
            {
                ekran.Ac(db);
                var zamanlayici = ekran.Al<Timer>("siparisTimer");

                // OnTick is called directly instead of waiting for the timer. The first tick only
                // records the last order Id (1) and announces nothing.
                Ekran.Tetikle(zamanlayici, "OnTick", System.EventArgs.Empty);
                Ekran.Bekle(() => ekran.Al<int>("sonSiparisId") == 1);
                Ekran.Dondur(500);
                Assert.Empty(ekran.Mesajlar);

                Ortam.Calistir(db, siparis, "SIPARIS");
                // Of the three new movements only the two SIPARIS rows are expected to count; of
                // the four customers added, two are expected to await approval.
                Ortam.Calistir(db, siparis, "POS_TEST_ONAY");
                Ortam.Calistir(db, siparis, "SIPARIS");
                MusteriEkle(db, "1", "Yeni Bayi", "Bayi", "1", "x", "");
                MusteriEkle(db, "2", "Fatura-", "Bayi", "1", "x", "");
                MusteriEkle(db, "3", "Onaylı Bayi", "Bayi", "1", "x_ONAY", "");
                MusteriEkle(db, "4", "Diğer Bayi", "Bayi", "1", "", "");
                Ekran.Tetikle(zamanlayici, "OnTick", System.EventArgs.Empty);
                // The order message comes before the customer message.
                Assert.Equal("2 yeni sipariş var.", ekran.Mesaj());
                Assert.Equal("2 müşteri onay bekliyor.", ekran.Mesaj());

                // A tick with nothing new adds no message box, while the log keeps the earlier
                // announcement.
                Ekran.Tetikle(zamanlayici, "OnTick", System.EventArgs.Empty);
                Ekran.Dondur(1000);
                Assert.Equal(2, ekran.Mesajlar.Count);
                Assert.Contains("2 yeni sipariş var.", ekran.Log);
            }
        }
    }
}

/*
 * Stores product category rows in SQL Server and also runs a few other admin screens of the form.
 * Category editing uses fifteen text boxes in groups of three. Saving joins each group into one
 * dash-separated Alt5–Alt9 value. Leaving the category combo reads the row back, and Doldur3lu
 * splits each value into its three boxes again. KategoriyeAyir and its helpers match free text
 * against the stored Alt5–Alt9 words to choose a category name. The rest lists virtual POS
 * movements in a grid, upserts a user and uploads that user's barcode image over FTP, with every
 * database call opening its own connection from BuildSqlConnectionString.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Data.SqlClient;
using System.IO;
using ZXing;
using System.Net;
using System.Runtime.InteropServices;
using System.Net.Http;
using ZXing.QrCode;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System.Drawing.Drawing2D;
using Newtonsoft.Json;

namespace B2BPanel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Saves the five three-box groups under the name in the category combo, inserting a new
        /// row or overwriting an existing one, then clears the boxes and refills the combo.
        /// </summary>
        private async void buttonKategoriDegis_Click(object sender, EventArgs e)
        {
            // Dots and commas are removed from the name here and also in the lookup and delete
            // handlers, so all three work on the same form of the name: "Kablo, Aksesuar." becomes
            // "Kablo Aksesuar".
            string ad = comboBoxAnakategori.Text.Trim().Replace(".", "").Replace(",", "");

            if (string.IsNullOrWhiteSpace(ad))
            {
                MessageBox.Show("Ana kategori adı boş olamaz.");
                return;
            }

            // The expression is true when any of boxes 1–14 holds text or when box 15 does, so in
            // effect any of the fifteen boxes is enough.
            bool enAzBirBilgiVar =
                !(string.IsNullOrWhiteSpace(textBoxk1.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk2.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk3.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk4.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk5.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk6.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk7.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk8.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk9.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk10.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk11.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk12.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk13.Text) &&
                  string.IsNullOrWhiteSpace(textBoxk14.Text)) ||
                !string.IsNullOrWhiteSpace(textBoxk15.Text);

            if (!enAzBirBilgiVar)
            {
                MessageBox.Show("Kategoriye eklenecek bilgilerden en az biri dolu olmalı.");
                return;
            }

            // "-" kutuları ayırır: kelimenin içindeki "-" boşluk olur (eşleştirme ikisini aynı sayar).
            foreach (TextBox t in new[] { textBoxk1, textBoxk2, textBoxk3, textBoxk4, textBoxk5, textBoxk6, textBoxk7, textBoxk8, textBoxk9, textBoxk10, textBoxk11, textBoxk12, textBoxk13, textBoxk14, textBoxk15 })
                t.Text = t.Text.Replace("-", " ");
            // Each value joins three trimmed boxes with "-", and an empty box still keeps its
            // slot. For example, k1 "Kablo", k2 empty and k3 "USB-C" (already turned into "USB C"
            // above) give "Kablo--USB C", which Doldur3lu splits back into the same three boxes.
            // The replacement above writes into the boxes themselves, so they keep spaces in place
            // of typed dashes even if the save fails.
            string alt5 = textBoxk1.Text.Trim() + "-" + textBoxk2.Text.Trim() + "-" + textBoxk3.Text.Trim();
            string alt6 = textBoxk4.Text.Trim() + "-" + textBoxk5.Text.Trim() + "-" + textBoxk6.Text.Trim();
            string alt7 = textBoxk7.Text.Trim() + "-" + textBoxk8.Text.Trim() + "-" + textBoxk9.Text.Trim();
            string alt8 = textBoxk10.Text.Trim() + "-" + textBoxk11.Text.Trim() + "-" + textBoxk12.Text.Trim();
            string alt9 = textBoxk13.Text.Trim() + "-" + textBoxk14.Text.Trim() + "-" + textBoxk15.Text.Trim();

            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                {
                    await con.OpenAsync();

                    // The row is updated when one with this Kategori exists and inserted
                    // otherwise. All five Alt columns are always overwritten, so a group with
                    // three empty boxes stores "--".
                    using (SqlCommand cmd = new SqlCommand(@"
IF EXISTS (
    SELECT 1 
    FROM dbo.UrunKategori 
    WHERE Kategori = @Kategori
)
BEGIN
    UPDATE dbo.UrunKategori
    SET
        Alt5 = @Alt5,
        Alt6 = @Alt6,
        Alt7 = @Alt7,
        Alt8 = @Alt8,
        Alt9 = @Alt9
    WHERE Kategori = @Kategori
END
ELSE
BEGIN
    INSERT INTO dbo.UrunKategori
    (
        Kategori,
        Alt5,
        Alt6,
        Alt7,
        Alt8,
        Alt9
    )
    VALUES
    (
        @Kategori,
        @Alt5,
        @Alt6,
        @Alt7,
        @Alt8,
        @Alt9
    )
END
", con))
                    {
                        // Every value is sent as an NVarChar parameter, so names and box texts
                        // reach SQL only as data, whatever characters they contain.
                        cmd.Parameters.Add("@Kategori", SqlDbType.NVarChar).Value = ad;
                        cmd.Parameters.Add("@Alt5", SqlDbType.NVarChar).Value = alt5;
                        cmd.Parameters.Add("@Alt6", SqlDbType.NVarChar).Value = alt6;
                        cmd.Parameters.Add("@Alt7", SqlDbType.NVarChar).Value = alt7;
                        cmd.Parameters.Add("@Alt8", SqlDbType.NVarChar).Value = alt8;
                        cmd.Parameters.Add("@Alt9", SqlDbType.NVarChar).Value = alt9;

                        await cmd.ExecuteNonQueryAsync();
                    }
                }

                // The boxes are cleared only after a successful write. An exception jumps to the
                // catch, so the user's input stays on screen.
                MessageBox.Show("Kategori kaydı/güncellemesi başarılı.");

                textBoxk1.Clear();
                textBoxk2.Clear();
                textBoxk3.Clear();
                textBoxk4.Clear();
                textBoxk5.Clear();
                textBoxk6.Clear();
                textBoxk7.Clear();
                textBoxk8.Clear();
                textBoxk9.Clear();
                textBoxk10.Clear();
                textBoxk11.Clear();
                textBoxk12.Clear();
                textBoxk13.Clear();
                textBoxk14.Clear();
                textBoxk15.Clear();

                // kategoriYukle is 1 while the combo list is refilled, and it goes back to 0 after
                // the try/catch whether or not the save succeeded.
                kategoriYukle = 1;
                await AnakategoriComboDoldurAsync();
                comboBoxAnakategori.Focus();

            }
            catch (Exception ex)
            {
                MessageBox.Show("Kategori kayıt/güncelleme hatası: " + ex.Message);
            }
            kategoriYukle = 0;
        }

        /// <summary>
        /// Refills the boxes for the name left in the combo. The returned bool is ignored, and when
        /// no row matches, the boxes keep whatever they already held.
        /// </summary>
        private async void comboBoxAnakategori_Leave(object sender, EventArgs e)
        {
            await KategoriVarsaTextBoxlariDoldurAsync();
        }

        /// <summary>
        /// Returns true only when a row was found and all fifteen boxes were filled. It returns
        /// false for an empty name, for no matching row, or after showing the error message. The
        /// SQL trims both sides before comparing names, and TOP 1 has no ORDER BY, so duplicate
        /// names give whichever row the server returns first.
        /// </summary>
        private async Task<bool> KategoriVarsaTextBoxlariDoldurAsync()
        {
            string ad = comboBoxAnakategori.Text.Trim().Replace(".", "").Replace(",", "");
            if (string.IsNullOrWhiteSpace(ad))
                return false;

            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 1 Alt5, Alt6, Alt7, Alt8, Alt9
FROM dbo.UrunKategori
WHERE LTRIM(RTRIM(Kategori)) = LTRIM(RTRIM(@Kategori))", con))
                {
                    cmd.Parameters.Add("@Kategori", SqlDbType.NVarChar).Value = ad;

                    await con.OpenAsync();

                    using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                    {
                        if (!await r.ReadAsync())
                            return false;

                        // A NULL column becomes "", which splits into a single empty part, so all
                        // three boxes of that group are cleared rather than left with old text.
                        Doldur3lu(r["Alt5"] == DBNull.Value ? "" : r["Alt5"].ToString(),
                                  textBoxk1, textBoxk2, textBoxk3);

                        Doldur3lu(r["Alt6"] == DBNull.Value ? "" : r["Alt6"].ToString(),
                                  textBoxk4, textBoxk5, textBoxk6);

                        Doldur3lu(r["Alt7"] == DBNull.Value ? "" : r["Alt7"].ToString(),
                                  textBoxk7, textBoxk8, textBoxk9);

                        Doldur3lu(r["Alt8"] == DBNull.Value ? "" : r["Alt8"].ToString(),
                                  textBoxk10, textBoxk11, textBoxk12);

                        Doldur3lu(r["Alt9"] == DBNull.Value ? "" : r["Alt9"].ToString(),
                                  textBoxk13, textBoxk14, textBoxk15);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kategori bilgileri alınamadı: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits a stored value on '-' into up to three boxes. Missing parts become "" and parts
        /// after the third are dropped: "A-B" fills A, B and an empty box, while "A-B-C-D" fills A,
        /// B and C. A null value is treated as "".
        /// </summary>
        private void Doldur3lu(string veri, TextBox t1, TextBox t2, TextBox t3)
        {
            var c = (veri ?? "").Split('-');
            t1.Text = c.Length > 0 ? c[0] : "";
            t2.Text = c.Length > 1 ? c[1] : "";
            t3.Text = c.Length > 2 ? c[2] : "";
        }

        /// <summary>
        /// Asks for Yes/No confirmation, then deletes every row whose trimmed Kategori equals the
        /// normalized name. Duplicate names are therefore removed together.
        /// </summary>
        private async void button1_Click(object sender, EventArgs e)
        {
            string ad = comboBoxAnakategori.Text.Trim().Replace(".", "").Replace(",", "");

            if (string.IsNullOrWhiteSpace(ad))
            {
                MessageBox.Show("Silinecek kategori adını giriniz.");
                return;
            }

            DialogResult cevap = MessageBox.Show(
                "'" + ad + "' kategorisini silmek istediğinize emin misiniz?",
                "Kategori Sil",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (cevap != DialogResult.Yes)
                return;

            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
DELETE FROM dbo.UrunKategori
WHERE LTRIM(RTRIM(Kategori)) = LTRIM(RTRIM(@Kategori))
", con))
                {
                    cmd.Parameters.Add("@Kategori", SqlDbType.NVarChar).Value = ad;

                    await con.OpenAsync();

                    int etkilenenSatir = await cmd.ExecuteNonQueryAsync();

                    // Any affected row counts as success. Zero rows means no stored name matched
                    // after trimming, which is reported as not found and leaves the form
                    // untouched.
                    if (etkilenenSatir > 0)
                    {
                        MessageBox.Show("Kategori silindi.");

                        // Setting -1 clears the combo's selection before the boxes are emptied.
                        comboBoxAnakategori.SelectedIndex = -1;
                        textBoxk1.Clear();
                        textBoxk2.Clear();
                        textBoxk3.Clear();
                        textBoxk4.Clear();
                        textBoxk5.Clear();
                        textBoxk6.Clear();
                        textBoxk7.Clear();
                        textBoxk8.Clear();
                        textBoxk9.Clear();
                        textBoxk10.Clear();
                        textBoxk11.Clear();
                        textBoxk12.Clear();
                        textBoxk13.Clear();
                        textBoxk14.Clear();
                        textBoxk15.Clear();
                        comboBoxAnakategori.Focus();
                    }
                    else
                    {
                        MessageBox.Show("Bu isimde kategori bulunamadı.");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kategori silme hatası: " + ex.Message);
            }
        }

        /// <summary>
        /// Picks a category name for free text such as a product description. It returns null for
        /// empty text or when no usable word remains, and otherwise always returns a non-null name,
        /// with "GENEL" as the last resort.
        /// </summary>
        private string KategoriyeAyir(string kategoriBul, List<UrunKategori> kategoriler)
        {
            if (string.IsNullOrWhiteSpace(kategoriBul))
                return null;

            // Words are split on spaces and dashes, matching how the save handler turns dashes
            // into spaces. Words shorter than two characters are dropped: "USB-C kablo 1m" yields
            // "USB", "kablo" and "1m", because "C" is too short.
            var kelimeler = kategoriBul.Trim()
                .Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Where(GecerliKelimeMi)
                .ToList();

            if (kelimeler.Count == 0)
                return null;

            // 1) Alt5 - Alt6 - Alt7 - Alt8 - Alt9 içindeki yazıya göre en uygun kategoriyi seç
            var uygun = kategoriler
                .Select(x => new
                {
                    Satir = x,
                    Alt5Skor = EslesenKelimeSayisi(x.Alt5, kelimeler),
                    Alt6Skor = EslesenKelimeSayisi(x.Alt6, kelimeler),
                    Alt7Skor = EslesenKelimeSayisi(x.Alt7, kelimeler),
                    Alt8Skor = EslesenKelimeSayisi(x.Alt8, kelimeler),
                    Alt9Skor = EslesenKelimeSayisi(x.Alt9, kelimeler)
                })
                .Select(x => new
                {
                    x.Satir,
                    EnYuksekSkor = new[] { x.Alt5Skor, x.Alt6Skor, x.Alt7Skor, x.Alt8Skor, x.Alt9Skor }.Max()
                })
                .Where(x => x.EnYuksekSkor > 0)
                .OrderByDescending(x => x.EnYuksekSkor)
                .FirstOrDefault();

            // Each row's score is the best single cell among Alt5–Alt9, not a sum, so words spread
            // over different cells do not add up. With the words above, a row whose Alt5 is
            // "Kablo--USB C" scores 2. Rows scoring 0 are skipped, and OrderByDescending is
            // stable, so on a tie the earliest row in the list wins.
            if (uygun != null)
            {
                // The deepest filled level of the winning row is returned, checked in the order
                // Alt3, Alt2, Alt1 and then Kategori itself.
                if (!string.IsNullOrWhiteSpace(uygun.Satir.Alt3))
                    return uygun.Satir.Alt3;

                if (!string.IsNullOrWhiteSpace(uygun.Satir.Alt2))
                    return uygun.Satir.Alt2;

                if (!string.IsNullOrWhiteSpace(uygun.Satir.Alt1))
                    return uygun.Satir.Alt1;

                return uygun.Satir.Kategori;
            }

            // 2) Hiçbir kriter tutmazsa: Alt1 boş olan kategorilerin hepsinde geçenler arasından ilk yakalananı ata
            var alt1BosKategori = kategoriler.FirstOrDefault(x =>
                string.IsNullOrWhiteSpace(x.Alt1) &&
                !string.IsNullOrWhiteSpace(x.Kategori) &&
                kelimeler.All(k => HucredeKelimeVarMi(x.Kategori, k))
            );

            // In this fallback, every search word must appear as a whole word of the Kategori
            // name, not just some of them. The first such row in list order wins.
            if (alt1BosKategori != null)
                return alt1BosKategori.Kategori;

            // 3) Son çare: Genel
            return "GENEL";
        }

        /// <summary>
        /// A word counts only if, after trimming, it has at least two characters, so one-letter
        /// tokens never take part in matching.
        /// </summary>
        private bool GecerliKelimeMi(string kelime)
        {
            if (string.IsNullOrWhiteSpace(kelime))
                return false;

            kelime = kelime.Trim();

            if (kelime.Length < 2)
                return false;

            return true;
        }

        /// <summary>
        /// Counts the search words found as whole words in the cell. Repeated search words each
        /// count, so "kablo kablo" against a cell containing "kablo" gives 2.
        /// </summary>
        private int EslesenKelimeSayisi(string hucre, List<string> kelimeler)
        {
            if (string.IsNullOrWhiteSpace(hucre))
                return 0;

            int sayac = 0;

            foreach (string kelime in kelimeler)
            {
                if (HucredeKelimeVarMi(hucre, kelime))
                    sayac++;
            }

            return sayac;
        }

        /// <summary>
        /// Reads one product's Grup2 value trimmed. There is no try/catch, so connection and query
        /// errors reach the caller.
        /// </summary>
        private async Task<string> GetUrunGrup2Async(int urunId)
        {
            using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
            using (SqlCommand cmd = new SqlCommand(@"
SELECT Grup2
FROM dbo.Urunler
WHERE UrunId = @UrunId", con))
            {
                cmd.Parameters.Add("@UrunId", System.Data.SqlDbType.Int).Value = urunId;

                await con.OpenAsync();

                object sonuc = await cmd.ExecuteScalarAsync();
                // ExecuteScalar gives null when no product row exists and DBNull when the column
                // is NULL, and both cases return "".
                if (sonuc == null || sonuc == DBNull.Value)
                    return "";

                return sonuc.ToString().Trim();
            }
        }

        /// <summary>
        /// Whole-word, case-insensitive match. The cell is split on spaces and dashes, so "kab"
        /// does not match "kablo". Both sides are lowercased with the same current-culture rules,
        /// so they stay comparable under Turkish casing.
        /// </summary>
        private bool HucredeKelimeVarMi(string hucre, string kelime)
        {
            if (string.IsNullOrWhiteSpace(hucre) || string.IsNullOrWhiteSpace(kelime))
                return false;

            var parcalar = hucre.ToLower()
                .Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim());

            return parcalar.Any(x => x == kelime.ToLower().Trim());
        }

        /// <summary>
        /// Uploads whatever image the user QR picture box holds at call time, encoded as PNG, under
        /// the given file name. The transfer runs synchronously, and errors are shown in a message
        /// rather than thrown, so callers continue after a failure.
        /// </summary>
        private void UploadKullaniciBarkodToFtp(string fileName)
        {
            if (pictureBoxQRkullanici.Image == null)
            {
                MessageBox.Show("Barkod resmi oluşturulmamış.");
                return;
            }

            try
            {
                string host = textBoxSERVERip.Text.Trim();

                if (!host.StartsWith("ftp://"))
                    host = "ftp://" + host;

                host = host.TrimEnd('/');

                string remoteFile = host + "/httpdocs/uploads/kullaniciqr/" + fileName;

                var request = (FtpWebRequest)WebRequest.Create(remoteFile);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(
                    textBoxFTPkullanici.Text.Trim(),
                    textBoxFTPsifre.Text.Trim()
                );

                request.UseBinary = true;
                request.UsePassive = true;
                request.KeepAlive = false;

                byte[] imageBytes;
                using (var ms = new MemoryStream())
                {
                    // The image is encoded into memory first, so ContentLength can be set to the
                    // exact byte count before the request stream is opened.
                    pictureBoxQRkullanici.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    imageBytes = ms.ToArray();
                }

                request.ContentLength = imageBytes.Length;

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(imageBytes, 0, imageBytes.Length);
                }

                // The upload is completed by GetResponse, and the empty using block only disposes
                // the response.
                using (var response = request.GetResponse())
                {
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Barkod FTP yükleme hatası: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the virtual POS approved and pending movements into the grid, newest first, with
        /// status texts and row colours.
        /// </summary>
        private async Task SanalPosListeleAsync()
        {
            // sanalPosYukleniyor stops a second call from starting while a load is in progress.
            // The finally block clears it even when the load fails, so later calls are not blocked
            // forever.
            if (sanalPosYukleniyor)
                return;

            sanalPosYukleniyor = true;

            try
            {
                DataTable dt = new DataTable();

                // For approved rows the amount comes from Tahsilat, otherwise from Tutar. The
                // transfer column shows "Aktarıldı" only when Kart is 1 and "Aktarım Bekliyor"
                // only when Kart is 0; any other Kart value gives "-". OUTER APPLY keeps movements
                // that have no customer, and TRY_CONVERT makes non-numeric customer numbers match
                // nothing, so those rows get empty names through ISNULL. When several customers
                // share a number, the one with the lowest Id is used.
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"

SELECT
    h.Id,
    h.Tarih,
    h.Musid AS MusteriNo,
    ISNULL(m.FirmaAdi, '') AS FirmaAdi,
    ISNULL(m.MusteriAdi, '') AS MusteriAdi,
    ISNULL(m.CepTelefon, '') AS Telefon,

    CASE
        WHEN h.islemTuru = 'POS_TEST_ONAY'
            THEN h.Tahsilat
        ELSE h.Tutar
    END AS Tutar,

    CASE
        WHEN h.islemTuru = 'POS_TEST_ONAY'
            THEN N'Onaylandı'
        WHEN h.islemTuru = 'POS_TEST_BEKLIYOR'
            THEN N'Onay Bekliyor'
        ELSE h.islemTuru
    END AS Durum,

    CASE
        WHEN h.islemTuru = 'POS_TEST_ONAY'
             AND h.Kart = 1
            THEN N'Aktarıldı'

        WHEN h.islemTuru = 'POS_TEST_ONAY'
             AND h.Kart = 0
            THEN N'Aktarım Bekliyor'

        ELSE N'-'
    END AS AktarimDurumu,

    h.islemNo AS IslemNo

FROM dbo.IslemOzetMusHareket h

OUTER APPLY
(
    SELECT TOP 1
        FirmaAdi,
        MusteriAdi,
        CepTelefon
    FROM dbo.Musteriler m
    WHERE TRY_CONVERT(bigint, m.musteriNo) =
          TRY_CONVERT(bigint, h.Musid)
    ORDER BY m.Id
) m

WHERE h.islemTuru IN
(
    'POS_TEST_ONAY',
    'POS_TEST_BEKLIYOR'
)

ORDER BY h.Tarih DESC, h.Id DESC;

", con))
                {
                    await con.OpenAsync();

                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                    {
                        dt.Load(reader);
                    }
                }

                // Unbinding and clearing the columns lets AutoGenerateColumns rebuild them from
                // this DataTable, so no columns from an earlier binding remain.
                dataGridViewSanalPos.DataSource = null;
                dataGridViewSanalPos.Columns.Clear();

                dataGridViewSanalPos.AutoGenerateColumns = true;
                dataGridViewSanalPos.DataSource = dt;

                dataGridViewSanalPos.ReadOnly = true;
                dataGridViewSanalPos.AllowUserToAddRows = false;
                dataGridViewSanalPos.AllowUserToDeleteRows = false;
                dataGridViewSanalPos.MultiSelect = false;
                dataGridViewSanalPos.RowHeadersVisible = false;
                dataGridViewSanalPos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dataGridViewSanalPos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

                // These column names are the SQL aliases above. Renaming an alias without changing
                // these lookups makes the indexer return null and the property access throw.
                dataGridViewSanalPos.Columns["Id"].Visible = false;

                dataGridViewSanalPos.Columns["Tarih"].HeaderText = "İşlem Tarihi";
                dataGridViewSanalPos.Columns["MusteriNo"].HeaderText = "Müşteri No";
                dataGridViewSanalPos.Columns["FirmaAdi"].HeaderText = "Firma Adı";
                dataGridViewSanalPos.Columns["MusteriAdi"].HeaderText = "Müşteri Adı";
                dataGridViewSanalPos.Columns["Telefon"].HeaderText = "Cep Telefonu";
                dataGridViewSanalPos.Columns["Tutar"].HeaderText = "Ödeme Tutarı";
                dataGridViewSanalPos.Columns["Durum"].HeaderText = "Ödeme Durumu";
                dataGridViewSanalPos.Columns["AktarimDurumu"].HeaderText = "Aktarım Durumu";
                dataGridViewSanalPos.Columns["IslemNo"].HeaderText = "Sanal POS İşlem No";

                dataGridViewSanalPos.Columns["Tarih"].DefaultCellStyle.Format = "dd.MM.yyyy HH:mm:ss";

                dataGridViewSanalPos.Columns["Tutar"].DefaultCellStyle.Format = "N2";
                dataGridViewSanalPos.Columns["Tutar"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                dataGridViewSanalPos.Columns["FirmaAdi"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                // The colour test compares against the exact Durum texts produced by the SQL CASE,
                // so both places must change together.
                foreach (DataGridViewRow row in dataGridViewSanalPos.Rows)
                {
                    string durum = Convert.ToString(row.Cells["Durum"].Value);

                    if (durum == "Onaylandı")
                    {
                        row.DefaultCellStyle.BackColor = Color.Honeydew;
                        row.Cells["Durum"].Style.ForeColor = Color.DarkGreen;
                    }
                    else if (durum == "Onay Bekliyor")
                    {
                        row.DefaultCellStyle.BackColor = Color.LightYellow;
                        row.Cells["Durum"].Style.ForeColor = Color.DarkOrange;
                    }
                }

                dataGridViewSanalPos.ClearSelection();

                Log("Sanal POS listesi yüklendi. Adet: " + dt.Rows.Count.ToString());
            }
            catch (Exception ex)
            {
                Log("Sanal POS listeleme hatası: " + ex.Message);
                MessageBox.Show("Sanal POS kayıtları yüklenemedi:\n" + ex.Message);
            }
            finally
            {
                sanalPosYukleniyor = false;
            }
        }

        /// <summary>
        /// Validates the form, inserts or updates the user by user name, refreshes the user grid,
        /// and builds and uploads the user's images.
        /// </summary>
        private async void button2_Click(object sender, EventArgs e)
        {
            // The required fields are compared with "" exactly, so a field holding only spaces
            // passes this check.
            if (AdSoyadtextBox1.Text == "" ||
                KullaniciAditextBox3.Text == "" ||
                SifretextBox4.Text == "" ||
                TekrarSifretextBox5.Text == "")
            {
                MessageBox.Show("Zorunlu alanları doldurun.");
                return;
            }

            // The two passwords are compared as typed, while the stored value below is trimmed.
            if (SifretextBox4.Text != TekrarSifretextBox5.Text)
            {
                MessageBox.Show("Şifre ve tekrar şifre uyuşmuyor.");
                return;
            }
            // Every user saved here gets branch "1".
            string sube = "1";

            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                {
                    await con.OpenAsync();

                    // On update, LisansTarihi keeps an existing date and is set to the current
                    // server time only when it is NULL. On insert it always starts at the current
                    // server time.
                    using (SqlCommand cmd = new SqlCommand(@"
IF EXISTS (
    SELECT 1 
    FROM dbo.Kullanici 
    WHERE KullaniciAdi = @KullaniciAdi
)
BEGIN
    UPDATE dbo.Kullanici
    SET
        AdSoyad = @AdSoyad,
        Telefon = @Telefon,
        Eposta = @Eposta,
        Sifre = @Sifre,
        Barkod = @Barkod,
        Aciklama = @Aciklama,
        Satis = @Satis,
        Rapor = @Rapor,
        Stok = @Stok,
        Odeme = @Odeme,
        B2B = @B2B,
        FiyatGuncelle = @FiyatGuncelle,
        UrunGiris = @UrunGiris,
        Ayarlar = @Ayarlar,
        Yedekleme = @Yedekleme,
        SparisOnay = @SparisOnay,
        Gorev1 = @Gorev1,
        Gorev2 = @Gorev2,
        Gorev3 = @Gorev3,
        Gorev4 = @Gorev4,
        Gorev5 = @Gorev5,
        Gorev6 = @Gorev6,
        Sube = @Sube,
        LisansTarihi = ISNULL(LisansTarihi, GETDATE())
    WHERE KullaniciAdi = @KullaniciAdi
END
ELSE
BEGIN
    INSERT INTO dbo.Kullanici
    (
        AdSoyad,
        Telefon,
        Eposta,
        KullaniciAdi,
        Sifre,
        Barkod,
        Aciklama,
        Satis,
        Rapor,
        Stok,
        Odeme,
        B2B,
        FiyatGuncelle,
        UrunGiris,
        Ayarlar,
        Yedekleme,
        SparisOnay,
        Gorev1,
        Gorev2,
        Gorev3,
        Gorev4,
        Gorev5,
        Gorev6,
        Sube,
        LisansTarihi
    )
    VALUES
    (
        @AdSoyad,
        @Telefon,
        @Eposta,
        @KullaniciAdi,
        @Sifre,
        @Barkod,
        @Aciklama,
        @Satis,
        @Rapor,
        @Stok,
        @Odeme,
        @B2B,
        @FiyatGuncelle,
        @UrunGiris,
        @Ayarlar,
        @Yedekleme,
        @SparisOnay,
        @Gorev1,
        @Gorev2,
        @Gorev3,
        @Gorev4,
        @Gorev5,
        @Gorev6,
        @Sube,
        GETDATE()
    )
END
", con))
                    {
                        cmd.Parameters.Add("@AdSoyad", SqlDbType.NVarChar).Value = AdSoyadtextBox1.Text.Trim();
                        cmd.Parameters.Add("@Telefon", SqlDbType.NVarChar).Value = TelefonmaskedTextBox1.Text.Trim();
                        cmd.Parameters.Add("@Eposta", SqlDbType.NVarChar).Value = EpostatextBox2.Text.Trim();
                        cmd.Parameters.Add("@KullaniciAdi", SqlDbType.NVarChar).Value = KullaniciAditextBox3.Text.Trim();
                        cmd.Parameters.Add("@Sifre", SqlDbType.NVarChar).Value = SifretextBox4.Text.Trim();
                        // The barcode value is the trimmed user name with a leading underscore, so
                        // user "ali" gets "_ali".
                        cmd.Parameters.Add("@Barkod", SqlDbType.NVarChar).Value = "_" + KullaniciAditextBox3.Text.Trim();
                        cmd.Parameters.Add("@Aciklama", SqlDbType.NVarChar).Value = "Server Kaydı";

                        // checkBox2–checkBox11 map one-to-one, in order, to the permission bit
                        // columns.
                        cmd.Parameters.Add("@Satis", SqlDbType.Bit).Value = checkBox2.Checked;
                        cmd.Parameters.Add("@Rapor", SqlDbType.Bit).Value = checkBox3.Checked;
                        cmd.Parameters.Add("@Stok", SqlDbType.Bit).Value = checkBox4.Checked;
                        cmd.Parameters.Add("@Odeme", SqlDbType.Bit).Value = checkBox5.Checked;
                        cmd.Parameters.Add("@B2B", SqlDbType.Bit).Value = checkBox6.Checked;
                        cmd.Parameters.Add("@FiyatGuncelle", SqlDbType.Bit).Value = checkBox7.Checked;
                        cmd.Parameters.Add("@UrunGiris", SqlDbType.Bit).Value = checkBox8.Checked;
                        cmd.Parameters.Add("@Ayarlar", SqlDbType.Bit).Value = checkBox9.Checked;
                        cmd.Parameters.Add("@Yedekleme", SqlDbType.Bit).Value = checkBox10.Checked;
                        cmd.Parameters.Add("@SparisOnay", SqlDbType.Bit).Value = checkBox11.Checked;

                        cmd.Parameters.Add("@Gorev1", SqlDbType.NVarChar).Value = comboBox1.Text.Trim();
                        cmd.Parameters.Add("@Gorev2", SqlDbType.NVarChar).Value = comboBox2.Text.Trim();
                        cmd.Parameters.Add("@Gorev3", SqlDbType.NVarChar).Value = comboBox3.Text.Trim();
                        cmd.Parameters.Add("@Gorev4", SqlDbType.NVarChar).Value = comboBox4.Text.Trim();
                        cmd.Parameters.Add("@Gorev5", SqlDbType.NVarChar).Value = comboBox5.Text.Trim();
                        cmd.Parameters.Add("@Gorev6", SqlDbType.NVarChar).Value = comboBox6.Text.Trim();
                        cmd.Parameters.Add("@Sube", SqlDbType.NVarChar).Value = sube;

                        await cmd.ExecuteNonQueryAsync();
                    }
                }

                // From here on the row is already stored. An exception thrown by these later steps
                // is still reported by the catch as a save error.
                await KullanicilariGridDoldurAsync();

                // The QR is built from the user name and password, and the barcode from the user
                // name alone. The upload then names the file after the user name with ".png".
                QROlustur(KullaniciAditextBox3.Text.Trim(), SifretextBox4.Text.Trim());
                BarkodOlustur(KullaniciAditextBox3.Text.Trim());
                string kullaniciBarkodDosyaAdi = KullaniciAditextBox3.Text.Trim() + ".png";
                // Upload failures show their own message and do not throw, so the success message
                // below still appears.
                UploadKullaniciBarkodToFtp(kullaniciBarkodDosyaAdi);

                MessageBox.Show("Kullanıcı kaydı/güncellemesi başarılı.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kullanıcı kayıt/güncelleme hatası: " + ex.Message);
            }
        }
    }
}

/*
 * Handles several tabs of the main form. It searches, colours and saves customers. It fills the
 * category combo box and clears the category boxes. It merges products that share a name, lists
 * critical-stock and passive products, guards a panel with a fixed password and resets the user
 * entry form. Each database method opens its own SqlConnection from BuildSqlConnectionString, runs
 * one parameterised command and then writes the result into a grid or combo on the UI thread. Some
 * steps depend on state that persists between calls: the kategoriYukle flag, the dbAdi value and
 * the rows left in dataGridViewMusteriler, which MusteriTekrarlariniBirlestirAsync reads only
 * after MusterileriGetirAsync has filled them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;


namespace B2BPanel
{
    public partial class Form1 : Form
    {
        // 📌 ComboBox seçim değiştiğinde textBox'ları doldur
        private async void comboBoxAnakategori_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While the shared kategoriYukle flag equals 1, selection changes are ignored.
            // KategoriVarsaTextBoxlariDoldurAsync then runs only for selections made while the
            // flag holds another value.
            if (kategoriYukle == 1)
                return;
            // ⏳ Arka planda güncelle
            await KategoriVarsaTextBoxlariDoldurAsync();
        }

        private void comboBoxAnakategori_Enter(object sender, EventArgs e)
        {

            // Entering the combo empties all fifteen category boxes, textBoxk1 to textBoxk15. No
            // values from an earlier category stay visible before a new selection fills them.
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

        }
        /// <summary>
        /// Reads every Kategori value from dbo.UrunKategori in sorted order and replaces the combo
        /// items with that list. If the query fails, the error is shown and the previous items
        /// stay, because the combo is only cleared after the reading has finished.
        /// </summary>
        private async Task AnakategoriComboDoldurAsync()
        {
            try
            {
                // Values are collected here first, so the combo is touched only after the
                // connection has been disposed.
                var kategoriler = new List<string>();

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT Kategori
FROM dbo.UrunKategori
ORDER BY Kategori", con))
                {
                    await con.OpenAsync();

                    using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                    {
                        while (await r.ReadAsync())
                            kategoriler.Add(r["Kategori"].ToString());
                    }
                }

                comboBoxAnakategori.Items.Clear();
                comboBoxAnakategori.Items.AddRange(kategoriler.ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kategori listesi alınamadı: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns one UrunKategori per row of dbo.UrunKategori, in no guaranteed order, with each
        /// NULL column turned into an empty string. There is no try/catch here, so connection or
        /// query errors propagate to the caller.
        /// </summary>
        private async Task<List<UrunKategori>> UrunKategorileriGetirAsync()
        {
            var liste = new List<UrunKategori>();

            using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
            using (SqlCommand cmd = new SqlCommand(@"
SELECT Kategori, Alt1, Alt2, Alt3, Alt5, Alt6, Alt7, Alt8, Alt9
FROM dbo.UrunKategori", con))
            {
                await con.OpenAsync();

                using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                {
                    while (await r.ReadAsync())
                    {
                        liste.Add(new UrunKategori
                        {
                            Kategori = r["Kategori"] == DBNull.Value ? "" : r["Kategori"].ToString(),
                            Alt1 = r["Alt1"] == DBNull.Value ? "" : r["Alt1"].ToString(),
                            Alt2 = r["Alt2"] == DBNull.Value ? "" : r["Alt2"].ToString(),
                            Alt3 = r["Alt3"] == DBNull.Value ? "" : r["Alt3"].ToString(),
                            Alt5 = r["Alt5"] == DBNull.Value ? "" : r["Alt5"].ToString(),
                            Alt6 = r["Alt6"] == DBNull.Value ? "" : r["Alt6"].ToString(),
                            Alt7 = r["Alt7"] == DBNull.Value ? "" : r["Alt7"].ToString(),
                            Alt8 = r["Alt8"] == DBNull.Value ? "" : r["Alt8"].ToString(),
                            Alt9 = r["Alt9"] == DBNull.Value ? "" : r["Alt9"].ToString()
                        });
                    }
                }
            }

            return liste;
        }
        /// <summary>
        /// Writes the given category text into the Grup2 column of the product with this UrunId. A
        /// null, empty or whitespace-only category returns before any connection is opened. An
        /// unknown UrunId simply updates zero rows without any message, and exceptions reach the
        /// caller.
        /// </summary>
        private async Task UpdateUrunKategoriAsync(int urunId, string kategori)
        {
            if (string.IsNullOrWhiteSpace(kategori))
                return;

            using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
            using (SqlCommand cmd = new SqlCommand(@"
UPDATE dbo.Urunler
SET Grup2 = @Kategori
WHERE UrunId = @UrunId", con))
            {
                cmd.Parameters.Add("@Kategori", SqlDbType.NVarChar).Value = kategori;
                cmd.Parameters.Add("@UrunId", SqlDbType.Int).Value = urunId;

                await con.OpenAsync();
                await cmd.ExecuteNonQueryAsync();
            }
        }
        /// <summary>
        /// Back and Delete clear the fifteen category boxes. The key itself is not suppressed, so
        /// the combo still edits its own text as usual.
        /// </summary>
        private void comboBoxAnakategori_KeyDown(object sender, KeyEventArgs e)
        {
            // 📌 Geri ya da Delete tuşuna basıldıysa
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                // 🔄 Tüm kategori kutularını temizle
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
            }
        }




        /// <summary>
        /// Only Return is handled. The trimmed text is compared with a fixed string; on a match the
        /// label, text box and panel are hidden.
        /// </summary>
        private void textBoxMaster_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (textBoxMaster.Text.Trim() == "<MASTER_PASSWORD>")
                {
                    labelMaster.Visible = false;
                    textBoxMaster.Visible = false;
                    panelMaster.Visible = false;
                }
                else
                {
                    // On a wrong entry, a message is shown and the whole text is selected, so the
                    // next typing replaces it.
                    MessageBox.Show("Hatalı şifre.");
                    textBoxMaster.SelectAll();
                }

                // Suppressing the key press applies to both branches, so the Return key is not
                // passed on to the text box.
                e.SuppressKeyPress = true;
            }
        }




        /// <summary>
        /// The order matters: the merge works only on the grid rows that the fetch has just added.
        /// MusterileriGetirAsync catches its own errors, so the merge still runs over whatever rows
        /// were loaded before a failure.
        /// </summary>
        private async void buttonMusterileriGetir_Click(object sender, EventArgs e)
        {
            await MusterileriGetirAsync();
            await MusteriTekrarlariniBirlestirAsync();
        }

        /// <summary>
        /// Refills dataGridViewMusteriler from dbo.Musteriler using the filter boxes. It turns the
        /// Grup1 text into a login count and colours each row by the state text found in its sifre
        /// value. Any failure is reported in a message box, and the rows added up to that point
        /// stay in the grid.
        /// </summary>
        private async Task MusterileriGetirAsync()
        {
            try
            {
                // Clearing first keeps repeated searches from appending to the previous result.
                dataGridViewMusteriler.Rows.Clear();

                // Grup1 is shown as a read-only long, because the cell holds a number parsed below
                // rather than the raw database text.
                dataGridViewMusteriler.Columns["Grup1"].ReadOnly = true;
                dataGridViewMusteriler.Columns["Grup1"].ValueType = typeof(long);
                dataGridViewMusteriler.Columns["Grup1"].DefaultCellStyle.Alignment =
                    DataGridViewContentAlignment.MiddleCenter;

                // Every empty filter parameter switches its own condition off, and a non-empty one
                // matches as a substring through LIKE. Characters such as % or _ typed into a box
                // therefore act as LIKE wildcards. In the approval filter, [_] makes the
                // underscore literal. Only 'ONAYLI' and 'ONAYSIZ' are handled, so any other
                // non-empty combo text matches no rows at all.
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT
    Id,
    musteriNo,
    MusteriAdi,
    FirmaAdi,
    CepTelefon,
    email,
    Adres,
    ISNULL(sifre, '') AS sifre,
    VergiDairesi,
    VergiNumarasi,
    FaturaAdres,
    Risklimit,
    Grup1
FROM dbo.Musteriler
WHERE
    MusteriAdi <> 'Fatura-'
    AND MusteriAdi <> 'iptalMusteri'
    AND (@MusteriAdi = '' OR MusteriAdi LIKE '%' + @MusteriAdi + '%')
    AND (@FirmaAdi = '' OR FirmaAdi LIKE '%' + @FirmaAdi + '%')
    AND (@Telefon = '' OR CepTelefon LIKE '%' + @Telefon + '%')
    AND (@MusteriNo = '' OR musteriNo LIKE '%' + @MusteriNo + '%')
    AND
    (
        @OnayDurumu = ''
        OR
        (
            @OnayDurumu = 'ONAYLI'
            AND ISNULL(sifre, '') LIKE '%[_]ONAY%'
        )
        OR
        (
            @OnayDurumu = 'ONAYSIZ'
            AND ISNULL(sifre, '') NOT LIKE '%[_]ONAY%'
        )
    )
ORDER BY Id DESC
", con))
                {
                    cmd.Parameters.Add("@MusteriAdi", SqlDbType.NVarChar).Value = textBoxMusteriAdi.Text.Trim();
                    cmd.Parameters.Add("@FirmaAdi", SqlDbType.NVarChar).Value = textBoxFirmaAdi.Text.Trim();
                    cmd.Parameters.Add("@Telefon", SqlDbType.NVarChar).Value = textBoxTelefon.Text.Trim();
                    cmd.Parameters.Add("@MusteriNo", SqlDbType.NVarChar).Value = textBoxMusteriNo.Text.Trim();
                    cmd.Parameters.Add("@OnayDurumu", SqlDbType.NVarChar).Value = comboBoxOnayDurumu.Text.Trim();

                    await con.OpenAsync();

                    using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                    {
                        while (await r.ReadAsync())
                        {
                            int i = dataGridViewMusteriler.Rows.Add();
                            DataGridViewRow row = dataGridViewMusteriler.Rows[i];

                            // Cells are filled by position, so indices 0 to 11 must follow the
                            // grid's column order. SeciliMusteriyiKaydetAsync reads the same
                            // positions back.
                            row.Cells[0].Value = r["Id"].ToString();
                            row.Cells[1].Value = r["musteriNo"].ToString();
                            row.Cells[2].Value = r["MusteriAdi"].ToString();
                            row.Cells[3].Value = r["FirmaAdi"].ToString();
                            row.Cells[4].Value = r["CepTelefon"].ToString();
                            row.Cells[5].Value = r["email"].ToString();
                            row.Cells[6].Value = r["Adres"].ToString();
                            // The query wraps sifre in ISNULL, so this cell is never DBNull and
                            // the colouring loop can always test it.
                            row.Cells[7].Value = r["sifre"].ToString();
                            row.Cells[8].Value = r["VergiDairesi"] == DBNull.Value ? "" : r["VergiDairesi"].ToString();
                            row.Cells[9].Value = r["VergiNumarasi"] == DBNull.Value ? "" : r["VergiNumarasi"].ToString();
                            row.Cells[10].Value = r["FaturaAdres"] == DBNull.Value ? "" : r["FaturaAdres"].ToString();
                            row.Cells[11].Value = r["Risklimit"] == DBNull.Value ? "" : r["Risklimit"].ToString();

                            // Grup1 is expected in the form "text|number". For example, "abc|12"
                            // splits into two parts and gives 12. A value of "12" alone, "a|b|3",
                            // "x|-5" or NULL (which becomes "" and splits into one part) all give
                            // 0.
                            string grup1 = r["Grup1"] == DBNull.Value
                                ? ""
                                : r["Grup1"].ToString().Trim();

                            string[] parcalar = grup1.Split('|');

                            long girisSayisi = 0;
                            long sayi;

                            if (parcalar.Length == 2 &&
                                long.TryParse(parcalar[1], out sayi) &&
                                sayi >= 0)
                            {
                                girisSayisi = sayi;
                            }

                            // A long is stored to match the column's ValueType.
                            // MusteriTekrarlariniBirlestirAsync can then add the values with
                            // Convert.ToInt64.
                            row.Cells["Grup1"].Value = girisSayisi;
                        }
                    }
                }

                // 🔥 RENKLENDİRME
                foreach (DataGridViewRow row in dataGridViewMusteriler.Rows)
                {
                    // The placeholder row for new entries has no data and is skipped.
                    if (row.IsNewRow)
                        continue;

                    string sifre = row.Cells[7].Value?.ToString() ?? "";

                    // "_ONAY" is tested before "_IPTAL", so a value containing both is coloured
                    // green. The green row also gets its own selection colours, so a selected
                    // approved row is still visibly green.
                    if (sifre.Contains("_ONAY"))
                    {
                        row.DefaultCellStyle.BackColor = Color.LightGreen;
                        row.DefaultCellStyle.ForeColor = Color.Black;

                        row.DefaultCellStyle.SelectionBackColor = Color.Green;
                        row.DefaultCellStyle.SelectionForeColor = Color.White;
                    }
                    else if (sifre.Contains("_IPTAL"))
                    {
                        row.DefaultCellStyle.BackColor = Color.Salmon;
                        row.DefaultCellStyle.ForeColor = Color.Black;
                    }
                    else
                    {
                        row.DefaultCellStyle.BackColor = Color.White;
                        row.DefaultCellStyle.ForeColor = Color.Black;
                    }
                }

                // The Id column is hidden but still holds the key. Both the merge ordering and the
                // save read it from cell 0.
                dataGridViewMusteriler.Columns[0].Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Müşteri listesi alınamadı : " + ex.Message);
            }
        }

        // Aynı müşteri numarası listede bir kez kalır: en küçük Id'li satır, giriş sayıları toplanır.
        private Task MusteriTekrarlariniBirlestirAsync()
        {
            // Groups rows on the trimmed customer number, leaving out blank ones, and keeps only
            // groups with two or more rows. ToList fixes the groups before any row is removed, so
            // the Rows collection is not changed while it is still being enumerated.
            var tekrarlar = dataGridViewMusteriler.Rows
                .Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow && !string.IsNullOrWhiteSpace(Convert.ToString(r.Cells[1].Value)))
                .GroupBy(r => Convert.ToString(r.Cells[1].Value).Trim())
                .Where(g => g.Count() > 1)
                .ToList();

            foreach (var grup in tekrarlar)
            {
                // Rows are ordered by Id parsed as an integer and the smallest is kept. For
                // example, Ids 40, 7 and 15 with counts 3, 0 and 5 leave row 7 with Grup1 = 8, and
                // rows 40 and 15 are removed. Only the grid changes; the database rows are
                // untouched.
                var satirlar = grup.OrderBy(r => Convert.ToInt32(r.Cells[0].Value)).ToList();

                satirlar[0].Cells["Grup1"].Value = satirlar.Sum(r => Convert.ToInt64(r.Cells["Grup1"].Value));

                foreach (DataGridViewRow fazla in satirlar.Skip(1))
                    dataGridViewMusteriler.Rows.Remove(fazla);
            }

            // All the work is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }

        private async void KaydetItem_Click(object sender, EventArgs e)
        {
            await SeciliMusteriyiKaydetAsync();
        }
        /// <summary>
        /// Saves the first selected grid row back to dbo.Musteriler by its Id. Grup1 is not
        /// written, so a merged login total stays in the grid only. Validation and database errors
        /// end with a message box, and nothing is saved.
        /// </summary>
        private async Task SeciliMusteriyiKaydetAsync()
        {
            try
            {
                // Ending the edit commits a cell that is still being edited. Without it, the text
                // last typed would not yet be in Cell.Value.
                dataGridViewMusteriler.EndEdit(); // açık hücre düzenlemesini bitir

                if (dataGridViewMusteriler.SelectedRows.Count == 0)
                    return;

                DataGridViewRow row = dataGridViewMusteriler.SelectedRows[0];

                // The Id comes from the hidden cell 0, which MusterileriGetirAsync filled as a
                // string.
                int id = Convert.ToInt32(row.Cells[0].Value);

                string musteriNo = row.Cells[1].Value?.ToString() ?? "";
                string musteriAdi = row.Cells[2].Value?.ToString() ?? "";
                string firmaAdi = row.Cells[3].Value?.ToString() ?? "";
                string telefon = row.Cells[4].Value?.ToString() ?? "";
                string email = row.Cells[5].Value?.ToString() ?? "";
                string adres = row.Cells[6].Value?.ToString() ?? "";
                string sifre = row.Cells[7].Value?.ToString() ?? "";
                string vergiDairesi = row.Cells[8].Value?.ToString() ?? "";
                string vergiNumarasi = row.Cells[9].Value?.ToString() ?? "";
                string faturaAdres = row.Cells[10].Value?.ToString() ?? "";
                string riskMetni = row.Cells[11].Value?.ToString()?.Trim() ?? "";

                decimal riskLimit = 0;

                // The risk limit is parsed with Turkish number rules, so "1.250,50" becomes
                // 1250.50. A blank cell is allowed and saves 0, but text that does not parse stops
                // the save before any connection is opened.
                if (!string.IsNullOrWhiteSpace(riskMetni) &&
                    !decimal.TryParse(riskMetni, NumberStyles.Number, CultureInfo.GetCultureInfo("tr-TR"), out riskLimit))
                {
                    MessageBox.Show("Risk limiti geçerli bir sayı olmalıdır.");
                    return;
                }

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
UPDATE dbo.Musteriler
SET
    musteriNo = @musteriNo,
    MusteriAdi = @MusteriAdi,
    FirmaAdi = @FirmaAdi,
    CepTelefon = @Telefon,
    email = @Email,
    Adres = @Adres,
    sifre = @Sifre,
    VergiDairesi = @VergiDairesi,
    VergiNumarasi = @VergiNumarasi,
    FaturaAdres = @FaturaAdres,
    Risklimit = @Risklimit
WHERE Id = @Id
", con))
                {
                    cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                    cmd.Parameters.Add("@musteriNo", SqlDbType.NVarChar).Value = musteriNo;
                    cmd.Parameters.Add("@MusteriAdi", SqlDbType.NVarChar).Value = musteriAdi;
                    cmd.Parameters.Add("@FirmaAdi", SqlDbType.NVarChar).Value = firmaAdi;
                    cmd.Parameters.Add("@Telefon", SqlDbType.NVarChar).Value = telefon;
                    cmd.Parameters.Add("@Email", SqlDbType.NVarChar).Value = email;
                    cmd.Parameters.Add("@Adres", SqlDbType.NVarChar).Value = adres;
                    // The sifre cell is written back exactly as shown, including any state text
                    // such as "_ONAY" that the colouring and the approval filter look for.
                    cmd.Parameters.Add("@Sifre", SqlDbType.NVarChar).Value = sifre;
                    cmd.Parameters.Add("@VergiDairesi", SqlDbType.NVarChar).Value = vergiDairesi;
                    cmd.Parameters.Add("@VergiNumarasi", SqlDbType.NVarChar).Value = vergiNumarasi;
                    cmd.Parameters.Add("@FaturaAdres", SqlDbType.NVarChar).Value = faturaAdres;

                    // The risk limit is declared as decimal(18,2) to carry a two-digit fractional
                    // part.
                    SqlParameter riskParam = cmd.Parameters.Add("@Risklimit", SqlDbType.Decimal);
                    riskParam.Precision = 18;
                    riskParam.Scale = 2;
                    riskParam.Value = riskLimit;

                    await con.OpenAsync();
                    int etkilenen = await cmd.ExecuteNonQueryAsync();

                    // Zero affected rows means no customer has this Id, for example if it was
                    // removed after the list was loaded.
                    if (etkilenen == 0)
                    {
                        MessageBox.Show("Güncellenecek müşteri bulunamadı.");
                        return;
                    }
                }

                MessageBox.Show("Müşteri bilgileri güncellendi.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Müşteri güncelleme hatası: " + ex.Message);
            }
        }

        /// <summary>
        /// A right click on a data row selects that row alone and moves the current cell there.
        /// SeciliMusteriyiKaydetAsync, which reads SelectedRows[0], then acts on the row under the
        /// mouse. Header clicks, with RowIndex -1, are ignored.
        /// </summary>
        private void dataGridViewMusteriler_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            if (e.Button == MouseButtons.Right)
            {
                dataGridViewMusteriler.ClearSelection();
                dataGridViewMusteriler.Rows[e.RowIndex].Selected = true;

                int hedefKolon = e.ColumnIndex;

                // CurrentCell cannot be set to a cell in a hidden column, such as the Id column.
                // The same applies when the click lands on the row header (ColumnIndex -1), so the
                // first visible column is used instead.
                if (hedefKolon < 0 || !dataGridViewMusteriler.Columns[hedefKolon].Visible)
                {
                    hedefKolon = -1;

                    for (int k = 0; k < dataGridViewMusteriler.Columns.Count; k++)
                    {
                        if (dataGridViewMusteriler.Columns[k].Visible)
                        {
                            hedefKolon = k;
                            break;
                        }
                    }
                }

                // If no column is visible, hedefKolon stays -1 and only the row selection changes.
                if (hedefKolon >= 0)
                {
                    dataGridViewMusteriler.CurrentCell =
                        dataGridViewMusteriler.Rows[e.RowIndex].Cells[hedefKolon];
                }
            }
        }

        private async void buttonUrunBirlestir_Click(object sender, EventArgs e)
        {
            DialogResult onay = MessageBox.Show(
                "Aynı UrunAdi olan ürünler birleştirilecek.\n\n" +
                "İlk ürün kalacak, diğer barkodlar YardimciBarkod tablosuna eklenecek.\n" +
                "Devam edilsin mi?",
                "Ürün Birleştir",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
            );

            // Anything but Yes cancels, and nothing is sent to the database.
            if (onay != DialogResult.Yes)
                return;

            await AyniIsimliUrunleriBirlestirAsync();
        }

        /// <summary>
        /// Runs both statements of the batch in one transaction. They commit together or are rolled
        /// back together, and any error ends in a single message box.
        /// </summary>
        private async Task AyniIsimliUrunleriBirlestirAsync()
        {
            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                {
                    await con.OpenAsync();

                    using (SqlTransaction tr = con.BeginTransaction())
                    {
                        try
                        {
                            // Both CTEs must keep identical filters and the same ordering by
                            // UrunId. The delete then numbers rows exactly as the insert did. For
                            // example, name "X" with Id 3 barcode A, Id 8 barcode B and Id 11
                            // barcode A inserts only (A, B): Id 11 is skipped because its barcode
                            // equals AnaBarkod. Ids 8 and 11 are then deleted, and Id 3 remains.
                            string sql = @"
;WITH Sirali AS
(
    SELECT
        UrunId,
        UrunAdi,
        UrunBarkod,
        FIRST_VALUE(UrunBarkod) OVER
        (
            PARTITION BY UrunAdi
            ORDER BY UrunId ASC
        ) AS AnaBarkod,
        ROW_NUMBER() OVER
        (
            PARTITION BY UrunAdi
            ORDER BY UrunId ASC
        ) AS Sira
    FROM dbo.Urunler
    WHERE
        UrunAdi IS NOT NULL
        AND LTRIM(RTRIM(UrunAdi)) <> ''
        AND UrunBarkod IS NOT NULL
        AND LTRIM(RTRIM(UrunBarkod)) <> ''
),
Tekrarlar AS
(
    SELECT *
    FROM Sirali
    WHERE UrunAdi IN
    (
        SELECT UrunAdi
        FROM dbo.Urunler
        WHERE
            UrunAdi IS NOT NULL
            AND LTRIM(RTRIM(UrunAdi)) <> ''
        GROUP BY UrunAdi
        HAVING COUNT(*) > 1
    )
)
INSERT INTO dbo.YardimciBarkod
(
    KontakBarkod,
    YBarkod
)
SELECT
    AnaBarkod,
    UrunBarkod
FROM Tekrarlar T
WHERE
    T.Sira > 1
    AND T.AnaBarkod <> T.UrunBarkod
    AND NOT EXISTS
    (
        SELECT 1
        FROM dbo.YardimciBarkod Y
        WHERE
            Y.KontakBarkod = T.AnaBarkod
            AND Y.YBarkod = T.UrunBarkod
    );

;WITH Sirali AS
(
    SELECT
        UrunId,
        UrunAdi,
        ROW_NUMBER() OVER
        (
            PARTITION BY UrunAdi
            ORDER BY UrunId ASC
        ) AS Sira
    FROM dbo.Urunler
    WHERE
        UrunAdi IS NOT NULL
        AND LTRIM(RTRIM(UrunAdi)) <> ''
        AND UrunBarkod IS NOT NULL
        AND LTRIM(RTRIM(UrunBarkod)) <> ''
)
DELETE U
FROM dbo.Urunler U
INNER JOIN Sirali S ON S.UrunId = U.UrunId
WHERE S.Sira > 1;
";

                            using (SqlCommand cmd = new SqlCommand(sql, con, tr))
                            {
                                await cmd.ExecuteNonQueryAsync();
                            }

                            // Commit happens only after the whole batch has run.
                            tr.Commit();

                            MessageBox.Show(
                                "Aynı isimli ürünler birleştirildi ve tekrar eden ürünler silindi.");
                        }
                        catch
                        {
                            // Rolling back and rethrowing undoes a partial insert and lets the
                            // outer catch report the error.
                            tr.Rollback();
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Ürün birleştirme hatası:\n" + ex.Message);
            }
        }



        /// <summary>
        /// Lists products whose stock is below a positive critical level, with the largest
        /// shortfall first. For example, level 20 with stock 5 (short by 15) comes before level 10
        /// with stock 8 (short by 2). Rows where KritikSeviye or StokMiktari is NULL fail the
        /// comparisons and are left out. Errors are only logged, not shown.
        /// </summary>
        private async Task KritikStoklariListeleAsync()
        {
            try
            {
                DataTable dt = new DataTable();

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
            SELECT
                UrunId,
                UrunBarkod AS Barkod,
                UrunAdi AS [Ürün Adı],
                StokMiktari AS [Mevcut Stok],
                KritikSeviye AS [Kritik Seviye]
            FROM dbo.Urunler
            WHERE KritikSeviye IS NOT NULL
              AND KritikSeviye > 0
              AND StokMiktari < KritikSeviye
            ORDER BY
                (KritikSeviye - StokMiktari) DESC,
                UrunAdi", con))
                {
                    cmd.CommandTimeout = 30;

                    await con.OpenAsync();

                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                    {
                        // DataTable.Load takes its column names from the SQL aliases. The
                        // Columns["..."] lookups below depend on those exact aliases.
                        dt.Load(reader);
                    }
                }

                // Setting DataSource to null first, with AutoGenerateColumns on, makes the grid
                // rebuild its columns from the new table.
                dataGridViewSiparisGec.DataSource = null;
                dataGridViewSiparisGec.AutoGenerateColumns = true;
                dataGridViewSiparisGec.DataSource = dt;

                dataGridViewSiparisGec.AllowUserToAddRows = false;
                dataGridViewSiparisGec.AllowUserToDeleteRows = false;
                dataGridViewSiparisGec.SelectionMode =
                    DataGridViewSelectionMode.FullRowSelect;
                dataGridViewSiparisGec.AutoSizeColumnsMode =
                    DataGridViewAutoSizeColumnsMode.None;

                // The grid-level ReadOnly must stay false, because true would override the
                // per-column settings. Every column is then locked, and only Kritik Seviye is
                // unlocked below.
                dataGridViewSiparisGec.ReadOnly = false;

                foreach (DataGridViewColumn col in dataGridViewSiparisGec.Columns)
                {
                    col.ReadOnly = true;
                }

                dataGridViewSiparisGec.Columns["UrunId"].Visible = false;
                dataGridViewSiparisGec.Columns["Barkod"].Width = 145;
                dataGridViewSiparisGec.Columns["Ürün Adı"].AutoSizeMode =
                    DataGridViewAutoSizeColumnMode.Fill;
                dataGridViewSiparisGec.Columns["Mevcut Stok"].Width = 105;
                dataGridViewSiparisGec.Columns["Kritik Seviye"].Width = 105;

                dataGridViewSiparisGec.Columns["Kritik Seviye"].ReadOnly = false;
                // The yellow background marks the one editable column. Edits there are saved by
                // dataGridViewSiparisGec_CellEndEdit.
                dataGridViewSiparisGec.Columns["Kritik Seviye"].DefaultCellStyle.BackColor =
                    Color.LightYellow;

                Log("Kritik stok listesi güncellendi. Ürün sayısı: " + dt.Rows.Count);
            }
            catch (Exception ex)
            {
                Log("Kritik stok listeleme hatası: " + ex.Message);
            }
        }



        private async Task PasifUrunleriListeleAsync(string arama = "")
        {
            // A null search becomes an empty string, and the SQL condition then lets every
            // matching product through.
            arama = (arama ?? "").Trim();

            try
            {
                DataTable dt = new DataTable();

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
            SELECT
                UrunId,
                UrunBarkod AS Barkod,
                UrunAdi AS [Ürün Adı],
                KritikSeviye AS [Kritik Seviye]
                 FROM dbo.Urunler
                 WHERE StokMiktari = @PasifStokMiktari
                 AND (@Arama = N'' OR CHARINDEX(@Arama, UrunAdi) > 0)
                 ORDER BY UrunAdi, UrunId;", con))
                {
                    cmd.CommandTimeout = 30;
                    cmd.Parameters.Add("@PasifStokMiktari", SqlDbType.Int).Value = 100123;
                    // A size of -1 declares the parameter as nvarchar(max).
                    cmd.Parameters.Add("@Arama", SqlDbType.NVarChar, -1).Value = arama;

                    await con.OpenAsync();

                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                    {
                        dt.Load(reader);
                    }
                }

                DataGridView grid = dataGridViewPasifUrunler;

                // The grid is unbound and configured before the table is attached. The
                // automatically created columns then exist for the lookups by alias below.
                grid.DataSource = null;
                grid.AutoGenerateColumns = true;
                grid.AllowUserToAddRows = false;
                grid.AllowUserToDeleteRows = false;
                grid.ReadOnly = true;
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

                grid.DataSource = dt;

                grid.Columns["UrunId"].Visible = false;
                grid.Columns["Barkod"].Width = 145;
                grid.Columns["Ürün Adı"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                grid.Columns["Kritik Seviye"].Width = 105;

                Log("Pasif ürün listesi güncellendi. Ürün sayısı: " + dt.Rows.Count);
            }
            catch (Exception ex)
            {
                Log("Pasif ürün listeleme hatası: " + ex.Message);
            }
        }


        private async void buttonPasifAra_Click(object sender, EventArgs e)
        {
            await PasifUrunleriListeleAsync(textBoxPasifAra.Text);
        }

        /// <summary>
        /// Only Enter triggers a search. Suppressing the key press keeps the Enter from reaching
        /// the text box.
        /// </summary>
        private async void textBoxPasifAra_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;

            e.SuppressKeyPress = true;
            await PasifUrunleriListeleAsync(textBoxPasifAra.Text);
        }

        /// <summary>
        /// A click on a data row opens a new ServerUrunKarti window for that row's barcode and the
        /// trimmed textBoxDB text. Header clicks and blank barcodes do nothing, and each click
        /// opens another window.
        /// </summary>
        private void dataGridViewPasifUrunler_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            string barkod = Convert.ToString(dataGridViewPasifUrunler.Rows[e.RowIndex].Cells["Barkod"].Value);

            if (string.IsNullOrWhiteSpace(barkod))
                return;

            ServerUrunKarti kart = new ServerUrunKarti(barkod, textBoxDB.Text.Trim());
            kart.Show();
        }

        /// <summary>
        /// Saves an edited Kritik Seviye to dbo.Urunler and then reloads the list. After reloading,
        /// the product may drop out of the list: with stock 5 and a new level of 4, or with a level
        /// of 0, the filter in KritikStoklariListeleAsync no longer matches it.
        /// </summary>
        private async void dataGridViewSiparisGec_CellEndEdit(object sender,
    DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            if (dataGridViewSiparisGec.Columns[e.ColumnIndex].Name != "Kritik Seviye")
                return;

            DataGridViewRow row = dataGridViewSiparisGec.Rows[e.RowIndex];

            int urunId = Convert.ToInt32(row.Cells["UrunId"].Value);

            decimal kritikSeviye;

            // The text is parsed with the current culture, unlike the risk limit, which uses
            // Turkish rules. A negative or unparsable value is rejected.
            if (!decimal.TryParse(
                Convert.ToString(row.Cells["Kritik Seviye"].Value),
                out kritikSeviye) ||
                kritikSeviye < 0)
            {
                MessageBox.Show("Geçerli bir kritik seviye giriniz.");
                // Reloading discards the invalid cell value by rebuilding the grid from the
                // database.
                await KritikStoklariListeleAsync();
                return;
            }

            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
            UPDATE dbo.Urunler
            SET KritikSeviye = @KritikSeviye
            WHERE UrunId = @UrunId", con))
                {
                    // The critical level is declared as decimal(18,2). Precision and Scale are set
                    // after the value, through the parameter collection.
                    cmd.Parameters.Add("@KritikSeviye", SqlDbType.Decimal).Value = kritikSeviye;
                    cmd.Parameters["@KritikSeviye"].Precision = 18;
                    cmd.Parameters["@KritikSeviye"].Scale = 2;
                    cmd.Parameters.Add("@UrunId", SqlDbType.Int).Value = urunId;

                    await con.OpenAsync();
                    await cmd.ExecuteNonQueryAsync();
                }

                Log("Kritik seviye güncellendi. Ürün ID: " + urunId +
                    " Yeni seviye: " + kritikSeviye);

                await KritikStoklariListeleAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Kritik seviye kaydedilemedi:\n" + ex.Message);

                // The list is also reloaded on failure, so the grid shows what is actually stored
                // rather than the edit that was not saved.
                await KritikStoklariListeleAsync();
            }
        }

        /// <summary>
        /// Opening tabPage4 loads the critical-stock list and then the unfiltered passive list, one
        /// after the other. Opening tabPage7 loads the virtual POS list only when dbAdi is not
        /// blank.
        /// </summary>
        private async void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedTab == tabPage4)
            {
                await KritikStoklariListeleAsync();
                await PasifUrunleriListeleAsync("");
            }
            else if (tabControl1.SelectedTab == tabPage7)
            {
                if (!string.IsNullOrWhiteSpace(dbAdi))
                {
                    await SanalPosListeleAsync();
                }
            }
        }

        /// <summary>
        /// Resets the user entry form: six text boxes, ten check boxes (checkBox2 to checkBox11),
        /// seven combos and two pictures.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            AdSoyadtextBox1.Clear();
            TelefonmaskedTextBox1.Clear();
            EpostatextBox2.Clear();
            KullaniciAditextBox3.Clear();
            SifretextBox4.Clear();
            TekrarSifretextBox5.Clear();

            // Check kutularını temizle
            foreach (var cb in new[] { checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7, checkBox8, checkBox9, checkBox10, checkBox11 })
                cb.Checked = false;

            // ComboBox'ları temizle
            foreach (var cmb in new[] { comboBox1, comboBox2, comboBox3, comboBox4, comboBox5, comboBox6 })
            {
                // SelectedIndex = -1 alone can leave typed text in an editable combo, so Text is
                // cleared as well.
                cmb.SelectedIndex = -1;
                cmb.Text = "";
            }

            SubeComboBox.SelectedIndex = -1;
            SubeComboBox.Text = "";

            // Resimleri temizle
            Image img = pictureBox1.Image;
            // Each image is detached from its PictureBox before it is disposed. The control then
            // never holds a disposed image; a null image is skipped by the ?. call.
            pictureBox1.Image = null;
            img?.Dispose();

            Image qr = pictureBoxQRkullanici.Image;
            pictureBoxQRkullanici.Image = null;
            qr?.Dispose();

            // İmleci ilk alana gönder
            AdSoyadtextBox1.Focus();
        }


    }


}

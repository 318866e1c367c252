/*
 * Shows every column of the first dbo.Urunler row with the given barcode as name/value pairs in a
 * read-only grid, loaded when the form opens. The window title becomes the product name when that
 * column has text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace B2BPanel
{
    // Sitedeki ürüne tıklanınca açılan ürün kartı (dbo.Urunler satırının tüm alanları)
    public partial class ServerUrunKarti : Form
    {
        private readonly string barkod;
        private readonly string db;

        public ServerUrunKarti(string barkod, string db)
        {
            this.barkod = (barkod ?? "").Trim();
            this.db = (db ?? "").Trim();

            // InitializeComponent must run after barkod is set, because it writes the barcode into
            // the label.
            InitializeComponent();
        }

        private async void ServerUrunKarti_Load(object sender, EventArgs e)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(Form1.BaglantiCumlesi(db)))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 1 *
FROM dbo.Urunler
WHERE UrunBarkod = @barkod", con))
                {
                    cmd.Parameters.Add("@barkod", SqlDbType.NVarChar).Value = barkod;

                    await con.OpenAsync();

                    using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                    {
                        // When no row matches, the user is told and the form closes without
                        // filling the grid.
                        if (!await r.ReadAsync())
                        {
                            MessageBox.Show("Ürün bulunamadı.");
                            Close();
                            return;
                        }

                        dataGridViewUrun.Rows.Clear();

                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            string alan = r.GetName(i);
                            // NULL columns show as an empty cell. Other values become text through
                            // Convert.ToString, which formats numbers and dates with the current
                            // culture.
                            string deger = r.IsDBNull(i) ? "" : Convert.ToString(r.GetValue(i));

                            dataGridViewUrun.Rows.Add(alan, deger);

                            // The column name is matched ignoring case. An empty product name
                            // keeps the default title "Ürün Kartı".
                            if (string.Equals(alan, "UrunAdi", StringComparison.OrdinalIgnoreCase) &&
                                !string.IsNullOrWhiteSpace(deger))
                            {
                                Text = deger;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ürün kartı yüklenemedi: " + ex.Message);
            }
        }

        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
            labelBarkod = new Label();
            dataGridViewUrun = new DataGridView();
            Alan = new DataGridViewTextBoxColumn();
            Deger = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)dataGridViewUrun).BeginInit();
            SuspendLayout();
            // labelBarkod
            labelBarkod.AutoSize = true;
            labelBarkod.Location = new Point(12, 9);
            labelBarkod.Name = "labelBarkod";
            labelBarkod.Size = new Size(60, 16);
            labelBarkod.TabIndex = 0;
            labelBarkod.Text = "Barkod: " + barkod;
            // dataGridViewUrun
            dataGridViewUrun.AllowUserToAddRows = false;
            dataGridViewUrun.AllowUserToDeleteRows = false;
            dataGridViewUrun.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridViewUrun.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewUrun.BackgroundColor = Color.White;
            columnHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 162);
            dataGridViewUrun.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            dataGridViewUrun.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewUrun.Columns.AddRange(new DataGridViewColumn[] { Alan, Deger });
            dataGridViewUrun.Location = new Point(12, 34);
            dataGridViewUrun.Name = "dataGridViewUrun";
            dataGridViewUrun.ReadOnly = true;
            dataGridViewUrun.RowHeadersVisible = false;
            dataGridViewUrun.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewUrun.Size = new Size(558, 507);
            dataGridViewUrun.TabIndex = 1;
            // Alan
            Alan.FillWeight = 35F;
            Alan.HeaderText = "Alan";
            Alan.Name = "Alan";
            Alan.ReadOnly = true;
            // Deger
            Deger.FillWeight = 65F;
            Deger.HeaderText = "Değer";
            Deger.Name = "Deger";
            Deger.ReadOnly = true;
            // ServerUrunKarti
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(582, 553);
            Controls.Add(dataGridViewUrun);
            Controls.Add(labelBarkod);
            Name = "ServerUrunKarti";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Ürün Kartı";
            Load += ServerUrunKarti_Load;
            ((ISupportInitialize)dataGridViewUrun).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelBarkod;
        private DataGridView dataGridViewUrun;
        private DataGridViewTextBoxColumn Alan;
        private DataGridViewTextBoxColumn Deger;
    }
}

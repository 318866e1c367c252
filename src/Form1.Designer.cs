using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace B2BPanel
{
    public partial class Form1 : Form
    {
        private void InitializeComponent()
        {
            components = new Container();
            DataGridViewCellStyle alternatingRowStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            webViewSiparis = new WebView2();
            tabPage5 = new TabPage();
            webViewSite = new WebView2();
            tabPage2 = new TabPage();
            richTextBoxLOG = new RichTextBox();
            webViewResimRobot = new WebView2();
            tabPage3 = new TabPage();
            splitContainerSiparis = new SplitContainer();
            label20 = new Label();
            label19 = new Label();
            label18 = new Label();
            buttonMusteriYenile = new Button();
            buttonMusteriKaydet = new Button();
            buttonMusteriDetay = new Button();
            buttonMusterileriGetir = new Button();
            comboBoxOnayDurumu = new ComboBox();
            textBoxMusteriNo = new TextBox();
            textBoxTelefon = new TextBox();
            textBoxFirmaAdi = new TextBox();
            textBoxMusteriAdi = new TextBox();
            dataGridViewMusteriler = new DataGridView();
            Id = new DataGridViewTextBoxColumn();
            MusteriNo = new DataGridViewTextBoxColumn();
            MusteriAdi = new DataGridViewTextBoxColumn();
            FirmaAdi = new DataGridViewTextBoxColumn();
            Telefon = new DataGridViewTextBoxColumn();
            Eposta = new DataGridViewTextBoxColumn();
            Adres = new DataGridViewTextBoxColumn();
            sifre = new DataGridViewTextBoxColumn();
            VergiDairesi = new DataGridViewTextBoxColumn();
            VergiNumarasi = new DataGridViewTextBoxColumn();
            FaturaAdres = new DataGridViewTextBoxColumn();
            Risklimit = new DataGridViewTextBoxColumn();
            Grup1 = new DataGridViewTextBoxColumn();
            tabPage4 = new TabPage();
            groupBox2 = new GroupBox();
            dataGridViewPasifUrunler = new DataGridView();
            panel2 = new Panel();
            label21 = new Label();
            buttonPasifAra = new Button();
            textBoxPasifAra = new TextBox();
            groupBox1 = new GroupBox();
            dataGridViewSiparisGec = new DataGridView();
            buttonUrunBirlestir = new Button();
            panel1 = new Panel();
            checkBoxPasifAktif = new CheckBox();
            buttonAyarla = new Button();
            button6 = new Button();
            button5 = new Button();
            comboBoxAnakategori = new ComboBox();
            button1 = new Button();
            panelMaster = new Panel();
            labelMaster = new Label();
            label17 = new Label();
            textBoxMaster = new TextBox();
            label5 = new Label();
            textBoxk15 = new TextBox();
            label4 = new Label();
            buttonBannerDegis = new Button();
            label3 = new Label();
            textBoxk14 = new TextBox();
            textBoxSERVERip = new TextBox();
            textBoxk13 = new TextBox();
            textBoxFTPsifre = new TextBox();
            textBoxk12 = new TextBox();
            textBoxFTPkullanici = new TextBox();
            textBoxk11 = new TextBox();
            buttonTumDbTara = new Button();
            textBoxk10 = new TextBox();
            label2 = new Label();
            textBoxk9 = new TextBox();
            textBoxDB = new TextBox();
            textBoxk8 = new TextBox();
            buttonAyarKaydet = new Button();
            textBoxk7 = new TextBox();
            textBoxDomain = new TextBox();
            label1 = new Label();
            textBoxk6 = new TextBox();
            textBoxDomain2 = new TextBox();
            textBoxk5 = new TextBox();
            textBoxk4 = new TextBox();
            textBoxk3 = new TextBox();
            textBoxk2 = new TextBox();
            label7 = new Label();
            textBoxk1 = new TextBox();
            label6 = new Label();
            buttonKategoriDegis = new Button();
            tabPage6 = new TabPage();
            button4 = new Button();
            panel5 = new Panel();
            pictureBoxQRkullanici = new PictureBox();
            YetgilendirmedataGridView = new DataGridView();
            Column1 = new DataGridViewTextBoxColumn();
            Column2 = new DataGridViewTextBoxColumn();
            Column3 = new DataGridViewTextBoxColumn();
            button3 = new Button();
            LisansLabel = new Label();
            label43 = new Label();
            label28 = new Label();
            label29 = new Label();
            label30 = new Label();
            comboBox6 = new ComboBox();
            comboBox5 = new ComboBox();
            comboBox4 = new ComboBox();
            label27 = new Label();
            SubeComboBox = new ComboBox();
            pictureBox1 = new PictureBox();
            label26 = new Label();
            label25 = new Label();
            label24 = new Label();
            comboBox3 = new ComboBox();
            comboBox2 = new ComboBox();
            comboBox1 = new ComboBox();
            BarkodtextBox1 = new TextBox();
            label9 = new Label();
            idlabel9 = new Label();
            TelefonmaskedTextBox1 = new MaskedTextBox();
            checkBox11 = new CheckBox();
            checkBox10 = new CheckBox();
            checkBox9 = new CheckBox();
            checkBox8 = new CheckBox();
            checkBox7 = new CheckBox();
            checkBox6 = new CheckBox();
            checkBox5 = new CheckBox();
            checkBox4 = new CheckBox();
            checkBox3 = new CheckBox();
            checkBox2 = new CheckBox();
            button2 = new Button();
            TekrarSifretextBox5 = new TextBox();
            SifretextBox4 = new TextBox();
            KullaniciAditextBox3 = new TextBox();
            EpostatextBox2 = new TextBox();
            AdSoyadtextBox1 = new TextBox();
            label8 = new Label();
            label10 = new Label();
            label11 = new Label();
            label12 = new Label();
            label13 = new Label();
            label14 = new Label();
            label15 = new Label();
            label16 = new Label();
            siparisTimer = new Timer(components);
            resimRobotTimer = new Timer(components);
            tabPage7 = new TabPage();
            dataGridViewSanalPos = new DataGridView();
            contextMenuStripMusteri = new ContextMenuStrip(components);
            KaydetItem = new ToolStripMenuItem();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            ((ISupportInitialize)webViewSiparis).BeginInit();
            tabPage5.SuspendLayout();
            ((ISupportInitialize)webViewSite).BeginInit();
            tabPage2.SuspendLayout();
            ((ISupportInitialize)webViewResimRobot).BeginInit();
            tabPage3.SuspendLayout();
            ((ISupportInitialize)splitContainerSiparis).BeginInit();
            splitContainerSiparis.Panel1.SuspendLayout();
            splitContainerSiparis.Panel2.SuspendLayout();
            splitContainerSiparis.SuspendLayout();
            ((ISupportInitialize)dataGridViewMusteriler).BeginInit();
            tabPage4.SuspendLayout();
            groupBox2.SuspendLayout();
            ((ISupportInitialize)dataGridViewPasifUrunler).BeginInit();
            panel2.SuspendLayout();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)dataGridViewSiparisGec).BeginInit();
            panel1.SuspendLayout();
            panelMaster.SuspendLayout();
            tabPage6.SuspendLayout();
            panel5.SuspendLayout();
            ((ISupportInitialize)pictureBoxQRkullanici).BeginInit();
            ((ISupportInitialize)YetgilendirmedataGridView).BeginInit();
            ((ISupportInitialize)pictureBox1).BeginInit();
            tabPage7.SuspendLayout();
            ((ISupportInitialize)dataGridViewSanalPos).BeginInit();
            contextMenuStripMusteri.SuspendLayout();
            SuspendLayout();
            // tabControl1
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage5);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Controls.Add(tabPage3);
            tabControl1.Controls.Add(tabPage4);
            tabControl1.Controls.Add(tabPage6);
            tabControl1.Controls.Add(tabPage7);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(1262, 731);
            tabControl1.TabIndex = 0;
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
            // tabPage1
            tabPage1.Controls.Add(webViewSiparis);
            tabPage1.Location = new Point(4, 25);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new Size(1254, 702);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Sipariş Takip";
            tabPage1.UseVisualStyleBackColor = true;
            // webViewSiparis
            webViewSiparis.AllowExternalDrop = true;
            webViewSiparis.CreationProperties = null;
            webViewSiparis.DefaultBackgroundColor = Color.White;
            webViewSiparis.Dock = DockStyle.Fill;
            webViewSiparis.Location = new Point(3, 3);
            webViewSiparis.Name = "webViewSiparis";
            webViewSiparis.Size = new Size(1248, 696);
            webViewSiparis.TabIndex = 0;
            webViewSiparis.ZoomFactor = 1D;
            // tabPage5
            tabPage5.Controls.Add(webViewSite);
            tabPage5.Location = new Point(4, 25);
            tabPage5.Name = "tabPage5";
            tabPage5.Size = new Size(1254, 702);
            tabPage5.TabIndex = 4;
            tabPage5.Text = "WebSitem";
            tabPage5.UseVisualStyleBackColor = true;
            // webViewSite
            webViewSite.AllowExternalDrop = true;
            webViewSite.CreationProperties = null;
            webViewSite.DefaultBackgroundColor = Color.White;
            webViewSite.Dock = DockStyle.Fill;
            webViewSite.Location = new Point(0, 0);
            webViewSite.Name = "webViewSite";
            webViewSite.Size = new Size(1254, 702);
            webViewSite.TabIndex = 0;
            webViewSite.ZoomFactor = 1D;
            // tabPage2
            tabPage2.Controls.Add(richTextBoxLOG);
            tabPage2.Controls.Add(webViewResimRobot);
            tabPage2.Location = new Point(4, 25);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Size = new Size(1254, 702);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Resim Robotu";
            tabPage2.UseVisualStyleBackColor = true;
            // richTextBoxLOG
            richTextBoxLOG.BackColor = Color.Black;
            richTextBoxLOG.Dock = DockStyle.Right;
            richTextBoxLOG.Font = new Font("Consolas", 10.2F, FontStyle.Regular, GraphicsUnit.Point, 162);
            richTextBoxLOG.ForeColor = Color.Lime;
            richTextBoxLOG.Location = new Point(656, 3);
            richTextBoxLOG.Name = "richTextBoxLOG";
            richTextBoxLOG.ReadOnly = true;
            richTextBoxLOG.Size = new Size(595, 696);
            richTextBoxLOG.TabIndex = 1;
            richTextBoxLOG.Text = "";
            // webViewResimRobot
            webViewResimRobot.AllowExternalDrop = true;
            webViewResimRobot.CreationProperties = null;
            webViewResimRobot.DefaultBackgroundColor = Color.White;
            webViewResimRobot.Dock = DockStyle.Fill;
            webViewResimRobot.Location = new Point(3, 3);
            webViewResimRobot.Name = "webViewResimRobot";
            webViewResimRobot.Size = new Size(1248, 696);
            webViewResimRobot.TabIndex = 0;
            webViewResimRobot.ZoomFactor = 1D;
            webViewResimRobot.NavigationCompleted += WebViewResimRobot_NavigationCompleted;
            // tabPage3
            tabPage3.Controls.Add(splitContainerSiparis);
            tabPage3.Location = new Point(4, 25);
            tabPage3.Name = "tabPage3";
            tabPage3.Padding = new Padding(3);
            tabPage3.Size = new Size(1254, 702);
            tabPage3.TabIndex = 2;
            tabPage3.Text = "Müşteriler";
            tabPage3.UseVisualStyleBackColor = true;
            // splitContainerSiparis
            splitContainerSiparis.Dock = DockStyle.Fill;
            splitContainerSiparis.Location = new Point(3, 3);
            splitContainerSiparis.Name = "splitContainerSiparis";
            splitContainerSiparis.Orientation = Orientation.Horizontal;
            splitContainerSiparis.Panel1.Controls.Add(label20);
            splitContainerSiparis.Panel1.Controls.Add(label19);
            splitContainerSiparis.Panel1.Controls.Add(label18);
            splitContainerSiparis.Panel1.Controls.Add(buttonMusteriYenile);
            splitContainerSiparis.Panel1.Controls.Add(buttonMusteriKaydet);
            splitContainerSiparis.Panel1.Controls.Add(buttonMusteriDetay);
            splitContainerSiparis.Panel1.Controls.Add(buttonMusterileriGetir);
            splitContainerSiparis.Panel1.Controls.Add(comboBoxOnayDurumu);
            splitContainerSiparis.Panel1.Controls.Add(textBoxMusteriNo);
            splitContainerSiparis.Panel1.Controls.Add(textBoxTelefon);
            splitContainerSiparis.Panel1.Controls.Add(textBoxFirmaAdi);
            splitContainerSiparis.Panel1.Controls.Add(textBoxMusteriAdi);
            splitContainerSiparis.Panel2.Controls.Add(dataGridViewMusteriler);
            splitContainerSiparis.Size = new Size(1248, 696);
            splitContainerSiparis.SplitterDistance = 61;
            splitContainerSiparis.TabIndex = 0;
            // label20
            label20.AutoSize = true;
            label20.Location = new Point(324, 9);
            label20.Name = "label20";
            label20.Size = new Size(53, 16);
            label20.TabIndex = 11;
            label20.Text = "Telefon";
            // label19
            label19.AutoSize = true;
            label19.Location = new Point(164, 10);
            label19.Name = "label19";
            label19.Size = new Size(64, 16);
            label19.TabIndex = 10;
            label19.Text = "Firma Adı";
            // label18
            label18.AutoSize = true;
            label18.Location = new Point(6, 9);
            label18.Name = "label18";
            label18.Size = new Size(73, 16);
            label18.TabIndex = 9;
            label18.Text = "Müşteri Adı";
            // buttonMusteriYenile
            buttonMusteriYenile.Location = new Point(1145, 9);
            buttonMusteriYenile.Name = "buttonMusteriYenile";
            buttonMusteriYenile.Size = new Size(75, 23);
            buttonMusteriYenile.TabIndex = 8;
            buttonMusteriYenile.Text = "Yenile";
            buttonMusteriYenile.UseVisualStyleBackColor = true;
            buttonMusteriYenile.Visible = false;
            // buttonMusteriKaydet
            buttonMusteriKaydet.Location = new Point(1063, 10);
            buttonMusteriKaydet.Name = "buttonMusteriKaydet";
            buttonMusteriKaydet.Size = new Size(75, 23);
            buttonMusteriKaydet.TabIndex = 7;
            buttonMusteriKaydet.Text = "kaydet";
            buttonMusteriKaydet.UseVisualStyleBackColor = true;
            buttonMusteriKaydet.Visible = false;
            // buttonMusteriDetay
            buttonMusteriDetay.Location = new Point(981, 10);
            buttonMusteriDetay.Name = "buttonMusteriDetay";
            buttonMusteriDetay.Size = new Size(75, 23);
            buttonMusteriDetay.TabIndex = 6;
            buttonMusteriDetay.Text = "detay";
            buttonMusteriDetay.UseVisualStyleBackColor = true;
            buttonMusteriDetay.Visible = false;
            // buttonMusterileriGetir
            buttonMusterileriGetir.Location = new Point(777, 32);
            buttonMusterileriGetir.Name = "buttonMusterileriGetir";
            buttonMusterileriGetir.Size = new Size(110, 23);
            buttonMusterileriGetir.TabIndex = 5;
            buttonMusterileriGetir.Text = "Müşteri getir";
            buttonMusterileriGetir.UseVisualStyleBackColor = true;
            buttonMusterileriGetir.Click += buttonMusterileriGetir_Click;
            // comboBoxOnayDurumu
            comboBoxOnayDurumu.FormattingEnabled = true;
            comboBoxOnayDurumu.Items.AddRange(new object[] { "ONAYLI", "ONAYSIZ" });
            comboBoxOnayDurumu.Location = new Point(650, 31);
            comboBoxOnayDurumu.Name = "comboBoxOnayDurumu";
            comboBoxOnayDurumu.Size = new Size(121, 24);
            comboBoxOnayDurumu.TabIndex = 4;
            // textBoxMusteriNo
            textBoxMusteriNo.Location = new Point(490, 31);
            textBoxMusteriNo.Name = "textBoxMusteriNo";
            textBoxMusteriNo.Size = new Size(154, 22);
            textBoxMusteriNo.TabIndex = 3;
            textBoxMusteriNo.Visible = false;
            // textBoxTelefon
            textBoxTelefon.Location = new Point(327, 31);
            textBoxTelefon.Name = "textBoxTelefon";
            textBoxTelefon.Size = new Size(157, 22);
            textBoxTelefon.TabIndex = 2;
            // textBoxFirmaAdi
            textBoxFirmaAdi.Location = new Point(167, 31);
            textBoxFirmaAdi.Name = "textBoxFirmaAdi";
            textBoxFirmaAdi.Size = new Size(153, 22);
            textBoxFirmaAdi.TabIndex = 1;
            // textBoxMusteriAdi
            textBoxMusteriAdi.Location = new Point(9, 31);
            textBoxMusteriAdi.Name = "textBoxMusteriAdi";
            textBoxMusteriAdi.Size = new Size(152, 22);
            textBoxMusteriAdi.TabIndex = 0;
            // dataGridViewMusteriler
            dataGridViewMusteriler.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewMusteriler.Columns.AddRange(new DataGridViewColumn[] { Id, MusteriNo, MusteriAdi, FirmaAdi, Telefon, Eposta, Adres, sifre, VergiDairesi, VergiNumarasi, FaturaAdres, Risklimit, Grup1 });
            dataGridViewMusteriler.Dock = DockStyle.Fill;
            dataGridViewMusteriler.Location = new Point(0, 0);
            dataGridViewMusteriler.Name = "dataGridViewMusteriler";
            dataGridViewMusteriler.RowHeadersWidth = 51;
            dataGridViewMusteriler.RowTemplate.Height = 24;
            dataGridViewMusteriler.Size = new Size(1248, 631);
            dataGridViewMusteriler.TabIndex = 0;
            dataGridViewMusteriler.CellMouseDown += dataGridViewMusteriler_CellMouseDown;
            dataGridViewMusteriler.ContextMenuStrip = contextMenuStripMusteri;
            // Id
            Id.HeaderText = "id";
            Id.MinimumWidth = 6;
            Id.Name = "Id";
            Id.Visible = false;
            Id.Width = 125;
            // MusteriNo
            MusteriNo.HeaderText = "Müşteri No";
            MusteriNo.MinimumWidth = 6;
            MusteriNo.Name = "MusteriNo";
            MusteriNo.Width = 60;
            // MusteriAdi
            MusteriAdi.HeaderText = "Müşteri Adı";
            MusteriAdi.MinimumWidth = 6;
            MusteriAdi.Name = "MusteriAdi";
            MusteriAdi.Width = 200;
            // FirmaAdi
            FirmaAdi.HeaderText = "Firma Adı";
            FirmaAdi.MinimumWidth = 6;
            FirmaAdi.Name = "FirmaAdi";
            FirmaAdi.Width = 125;
            // Telefon
            Telefon.HeaderText = "Telefon";
            Telefon.MinimumWidth = 6;
            Telefon.Name = "Telefon";
            Telefon.Width = 125;
            // Eposta
            Eposta.HeaderText = "Eposta";
            Eposta.MinimumWidth = 6;
            Eposta.Name = "Eposta";
            Eposta.Width = 125;
            // Adres
            Adres.HeaderText = "Adres";
            Adres.MinimumWidth = 6;
            Adres.Name = "Adres";
            Adres.Width = 125;
            // sifre
            sifre.HeaderText = "Şifresi";
            sifre.MinimumWidth = 6;
            sifre.Name = "sifre";
            sifre.Width = 125;
            // VergiDairesi
            VergiDairesi.HeaderText = "VergiDairesi";
            VergiDairesi.MinimumWidth = 6;
            VergiDairesi.Name = "VergiDairesi";
            VergiDairesi.Width = 125;
            // VergiNumarasi
            VergiNumarasi.HeaderText = "VergiNumarasi";
            VergiNumarasi.MinimumWidth = 6;
            VergiNumarasi.Name = "VergiNumarasi";
            VergiNumarasi.Width = 125;
            // FaturaAdres
            FaturaAdres.HeaderText = "FaturaAdres";
            FaturaAdres.MinimumWidth = 6;
            FaturaAdres.Name = "FaturaAdres";
            FaturaAdres.Width = 125;
            // Risklimit
            Risklimit.HeaderText = "Risklimit";
            Risklimit.MinimumWidth = 6;
            Risklimit.Name = "Risklimit";
            Risklimit.Width = 60;
            // Grup1
            Grup1.HeaderText = "Giriş Sayısı";
            Grup1.MinimumWidth = 6;
            Grup1.Name = "Grup1";
            Grup1.Width = 125;
            // tabPage4
            tabPage4.Controls.Add(groupBox2);
            tabPage4.Controls.Add(groupBox1);
            tabPage4.Controls.Add(buttonUrunBirlestir);
            tabPage4.Controls.Add(panel1);
            tabPage4.Location = new Point(4, 25);
            tabPage4.Name = "tabPage4";
            tabPage4.Padding = new Padding(3);
            tabPage4.Size = new Size(1254, 702);
            tabPage4.TabIndex = 3;
            tabPage4.Text = "Ayarlar";
            tabPage4.UseVisualStyleBackColor = true;
            // groupBox2
            groupBox2.Controls.Add(dataGridViewPasifUrunler);
            groupBox2.Controls.Add(panel2);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Location = new Point(557, 345);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(694, 354);
            groupBox2.TabIndex = 21;
            groupBox2.TabStop = false;
            groupBox2.Text = "Pasife Alınan Ürünler";
            // dataGridViewPasifUrunler
            dataGridViewPasifUrunler.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewPasifUrunler.Dock = DockStyle.Fill;
            dataGridViewPasifUrunler.Location = new Point(3, 49);
            dataGridViewPasifUrunler.Name = "dataGridViewPasifUrunler";
            dataGridViewPasifUrunler.RowHeadersWidth = 51;
            dataGridViewPasifUrunler.RowTemplate.Height = 24;
            dataGridViewPasifUrunler.Size = new Size(688, 302);
            dataGridViewPasifUrunler.TabIndex = 19;
            dataGridViewPasifUrunler.CellMouseClick += dataGridViewPasifUrunler_CellMouseClick;
            // panel2
            panel2.Controls.Add(label21);
            panel2.Controls.Add(buttonPasifAra);
            panel2.Controls.Add(textBoxPasifAra);
            panel2.Dock = DockStyle.Top;
            panel2.Location = new Point(3, 18);
            panel2.Name = "panel2";
            panel2.Size = new Size(688, 31);
            panel2.TabIndex = 20;
            // label21
            label21.AutoSize = true;
            label21.Location = new Point(149, 8);
            label21.Name = "label21";
            label21.Size = new Size(64, 16);
            label21.TabIndex = 2;
            label21.Text = "Ürün Adı :";
            // buttonPasifAra
            buttonPasifAra.Dock = DockStyle.Right;
            buttonPasifAra.Location = new Point(552, 0);
            buttonPasifAra.Name = "buttonPasifAra";
            buttonPasifAra.Size = new Size(136, 31);
            buttonPasifAra.TabIndex = 1;
            buttonPasifAra.Text = "Ara";
            buttonPasifAra.UseVisualStyleBackColor = true;
            buttonPasifAra.Click += buttonPasifAra_Click;
            // textBoxPasifAra
            textBoxPasifAra.BackColor = Color.Thistle;
            textBoxPasifAra.Location = new Point(233, 4);
            textBoxPasifAra.Name = "textBoxPasifAra";
            textBoxPasifAra.Size = new Size(313, 22);
            textBoxPasifAra.TabIndex = 0;
            textBoxPasifAra.KeyDown += textBoxPasifAra_KeyDown;
            // groupBox1
            groupBox1.Controls.Add(dataGridViewSiparisGec);
            groupBox1.Dock = DockStyle.Top;
            groupBox1.Location = new Point(557, 3);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(694, 342);
            groupBox1.TabIndex = 20;
            groupBox1.TabStop = false;
            groupBox1.Text = "Stoğu Kritik Seviye Altına Düşen Ürünler";
            // dataGridViewSiparisGec
            dataGridViewSiparisGec.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewSiparisGec.Dock = DockStyle.Fill;
            dataGridViewSiparisGec.Location = new Point(3, 18);
            dataGridViewSiparisGec.Name = "dataGridViewSiparisGec";
            dataGridViewSiparisGec.RowHeadersWidth = 51;
            dataGridViewSiparisGec.RowTemplate.Height = 24;
            dataGridViewSiparisGec.Size = new Size(688, 321);
            dataGridViewSiparisGec.TabIndex = 18;
            dataGridViewSiparisGec.CellEndEdit += dataGridViewSiparisGec_CellEndEdit;
            // buttonUrunBirlestir
            buttonUrunBirlestir.Location = new Point(944, 589);
            buttonUrunBirlestir.Name = "buttonUrunBirlestir";
            buttonUrunBirlestir.Size = new Size(302, 107);
            buttonUrunBirlestir.TabIndex = 17;
            buttonUrunBirlestir.Text = "Aynı isimde ki ürünleri Birleştir";
            buttonUrunBirlestir.UseVisualStyleBackColor = true;
            buttonUrunBirlestir.Visible = false;
            buttonUrunBirlestir.Click += buttonUrunBirlestir_Click;
            // panel1
            panel1.BackColor = Color.Goldenrod;
            panel1.Controls.Add(checkBoxPasifAktif);
            panel1.Controls.Add(buttonAyarla);
            panel1.Controls.Add(button6);
            panel1.Controls.Add(button5);
            panel1.Controls.Add(comboBoxAnakategori);
            panel1.Controls.Add(button1);
            panel1.Controls.Add(panelMaster);
            panel1.Controls.Add(label5);
            panel1.Controls.Add(textBoxk15);
            panel1.Controls.Add(label4);
            panel1.Controls.Add(buttonBannerDegis);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(textBoxk14);
            panel1.Controls.Add(textBoxSERVERip);
            panel1.Controls.Add(textBoxk13);
            panel1.Controls.Add(textBoxFTPsifre);
            panel1.Controls.Add(textBoxk12);
            panel1.Controls.Add(textBoxFTPkullanici);
            panel1.Controls.Add(textBoxk11);
            panel1.Controls.Add(buttonTumDbTara);
            panel1.Controls.Add(textBoxk10);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(textBoxk9);
            panel1.Controls.Add(textBoxDB);
            panel1.Controls.Add(textBoxk8);
            panel1.Controls.Add(buttonAyarKaydet);
            panel1.Controls.Add(textBoxk7);
            panel1.Controls.Add(textBoxDomain);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(textBoxk6);
            panel1.Controls.Add(textBoxDomain2);
            panel1.Controls.Add(textBoxk5);
            panel1.Controls.Add(textBoxk4);
            panel1.Controls.Add(textBoxk3);
            panel1.Controls.Add(textBoxk2);
            panel1.Controls.Add(label7);
            panel1.Controls.Add(textBoxk1);
            panel1.Controls.Add(label6);
            panel1.Controls.Add(buttonKategoriDegis);
            panel1.Dock = DockStyle.Left;
            panel1.Location = new Point(3, 3);
            panel1.Name = "panel1";
            panel1.Size = new Size(554, 696);
            panel1.TabIndex = 14;
            // checkBoxPasifAktif
            checkBoxPasifAktif.AutoSize = true;
            checkBoxPasifAktif.Checked = true;
            checkBoxPasifAktif.CheckState = CheckState.Checked;
            checkBoxPasifAktif.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBoxPasifAktif.Location = new Point(111, 338);
            checkBoxPasifAktif.Margin = new Padding(3, 2, 3, 2);
            checkBoxPasifAktif.Name = "checkBoxPasifAktif";
            checkBoxPasifAktif.Size = new Size(186, 22);
            checkBoxPasifAktif.TabIndex = 134;
            checkBoxPasifAktif.Text = "Ürünleri Kalıcı Pasif Yap";
            checkBoxPasifAktif.UseVisualStyleBackColor = true;
            // buttonAyarla
            buttonAyarla.Location = new Point(445, 299);
            buttonAyarla.Name = "buttonAyarla";
            buttonAyarla.Size = new Size(100, 28);
            buttonAyarla.TabIndex = 36;
            buttonAyarla.Text = "Ayarla";
            buttonAyarla.UseVisualStyleBackColor = true;
            buttonAyarla.Click += buttonAyarla_Click;
            // button6
            button6.Location = new Point(377, 371);
            button6.Name = "button6";
            button6.Size = new Size(168, 42);
            button6.TabIndex = 35;
            button6.Text = "Marka Resmi Yükle";
            button6.UseVisualStyleBackColor = true;
            button6.Click += button6_Click;
            // button5
            button5.Location = new Point(221, 371);
            button5.Name = "button5";
            button5.Size = new Size(149, 42);
            button5.TabIndex = 34;
            button5.Text = "Uygulama Rengi";
            button5.UseVisualStyleBackColor = true;
            button5.Click += button5_Click;
            // comboBoxAnakategori
            comboBoxAnakategori.FormattingEnabled = true;
            comboBoxAnakategori.Location = new Point(111, 429);
            comboBoxAnakategori.Name = "comboBoxAnakategori";
            comboBoxAnakategori.Size = new Size(250, 24);
            comboBoxAnakategori.TabIndex = 33;
            comboBoxAnakategori.SelectedIndexChanged += comboBoxAnakategori_SelectedIndexChanged;
            comboBoxAnakategori.KeyDown += comboBoxAnakategori_KeyDown;
            comboBoxAnakategori.Enter += comboBoxAnakategori_Enter;
            comboBoxAnakategori.Leave += comboBoxAnakategori_Leave;
            // button1
            button1.Location = new Point(384, 431);
            button1.Name = "button1";
            button1.Size = new Size(154, 23);
            button1.TabIndex = 32;
            button1.Text = "Kategoriyi Sil";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // panelMaster
            panelMaster.BackColor = Color.IndianRed;
            panelMaster.Controls.Add(labelMaster);
            panelMaster.Controls.Add(label17);
            panelMaster.Controls.Add(textBoxMaster);
            panelMaster.Dock = DockStyle.Top;
            panelMaster.Location = new Point(0, 0);
            panelMaster.Name = "panelMaster";
            panelMaster.Size = new Size(554, 280);
            panelMaster.TabIndex = 15;
            // labelMaster
            labelMaster.AutoSize = true;
            labelMaster.Location = new Point(233, 110);
            labelMaster.Name = "labelMaster";
            labelMaster.Size = new Size(78, 16);
            labelMaster.TabIndex = 2;
            labelMaster.Text = "Master Giriş";
            // label17
            label17.AutoSize = true;
            label17.Location = new Point(0, 0);
            label17.Name = "label17";
            label17.Size = new Size(51, 16);
            label17.TabIndex = 1;
            label17.Text = "label17";
            // textBoxMaster
            textBoxMaster.Location = new Point(199, 138);
            textBoxMaster.Name = "textBoxMaster";
            textBoxMaster.Size = new Size(149, 22);
            textBoxMaster.TabIndex = 0;
            textBoxMaster.UseSystemPasswordChar = true;
            textBoxMaster.KeyDown += textBoxMaster_KeyDown;
            // label5
            label5.AutoSize = true;
            label5.Location = new Point(17, 173);
            label5.Name = "label5";
            label5.Size = new Size(61, 16);
            label5.TabIndex = 11;
            label5.Text = "Server ip";
            // textBoxk15
            textBoxk15.Location = new Point(367, 612);
            textBoxk15.Name = "textBoxk15";
            textBoxk15.Size = new Size(171, 22);
            textBoxk15.TabIndex = 31;
            // label4
            label4.AutoSize = true;
            label4.Location = new Point(17, 136);
            label4.Name = "label4";
            label4.Size = new Size(61, 16);
            label4.TabIndex = 10;
            label4.Text = "FTP şifre";
            // buttonBannerDegis
            buttonBannerDegis.Location = new Point(17, 371);
            buttonBannerDegis.Name = "buttonBannerDegis";
            buttonBannerDegis.Size = new Size(198, 42);
            buttonBannerDegis.TabIndex = 12;
            buttonBannerDegis.Text = "Banner Değiştir";
            buttonBannerDegis.UseVisualStyleBackColor = true;
            buttonBannerDegis.Click += buttonBannerDegis_Click;
            // label3
            label3.AutoSize = true;
            label3.Location = new Point(17, 102);
            label3.Name = "label3";
            label3.Size = new Size(84, 16);
            label3.TabIndex = 9;
            label3.Text = "FTP kullanıcı";
            // textBoxk14
            textBoxk14.Location = new Point(190, 612);
            textBoxk14.Name = "textBoxk14";
            textBoxk14.Size = new Size(171, 22);
            textBoxk14.TabIndex = 30;
            // textBoxSERVERip
            textBoxSERVERip.Location = new Point(111, 167);
            textBoxSERVERip.Name = "textBoxSERVERip";
            textBoxSERVERip.Size = new Size(280, 22);
            textBoxSERVERip.TabIndex = 8;
            // textBoxk13
            textBoxk13.Location = new Point(13, 612);
            textBoxk13.Name = "textBoxk13";
            textBoxk13.Size = new Size(171, 22);
            textBoxk13.TabIndex = 29;
            // textBoxFTPsifre
            textBoxFTPsifre.Location = new Point(111, 130);
            textBoxFTPsifre.Name = "textBoxFTPsifre";
            textBoxFTPsifre.Size = new Size(280, 22);
            textBoxFTPsifre.TabIndex = 7;
            // textBoxk12
            textBoxk12.Location = new Point(367, 584);
            textBoxk12.Name = "textBoxk12";
            textBoxk12.Size = new Size(171, 22);
            textBoxk12.TabIndex = 28;
            // textBoxFTPkullanici
            textBoxFTPkullanici.Location = new Point(111, 96);
            textBoxFTPkullanici.Name = "textBoxFTPkullanici";
            textBoxFTPkullanici.Size = new Size(280, 22);
            textBoxFTPkullanici.TabIndex = 6;
            // textBoxk11
            textBoxk11.Location = new Point(190, 584);
            textBoxk11.Name = "textBoxk11";
            textBoxk11.Size = new Size(171, 22);
            textBoxk11.TabIndex = 27;
            // buttonTumDbTara
            buttonTumDbTara.Location = new Point(397, 58);
            buttonTumDbTara.Name = "buttonTumDbTara";
            buttonTumDbTara.Size = new Size(138, 23);
            buttonTumDbTara.TabIndex = 5;
            buttonTumDbTara.Text = "Tüm Ürünlere Bak Resimsizlere Resim Yükle";
            buttonTumDbTara.UseVisualStyleBackColor = true;
            buttonTumDbTara.Click += buttonTumDbTara_Click;
            // textBoxk10
            textBoxk10.Location = new Point(13, 584);
            textBoxk10.Name = "textBoxk10";
            textBoxk10.Size = new Size(171, 22);
            textBoxk10.TabIndex = 26;
            // label2
            label2.AutoSize = true;
            label2.Location = new Point(17, 63);
            label2.Name = "label2";
            label2.Size = new Size(48, 16);
            label2.TabIndex = 4;
            label2.Text = "DB adı";
            // textBoxk9
            textBoxk9.Location = new Point(367, 556);
            textBoxk9.Name = "textBoxk9";
            textBoxk9.Size = new Size(171, 22);
            textBoxk9.TabIndex = 25;
            // textBoxDB
            textBoxDB.Location = new Point(111, 59);
            textBoxDB.Name = "textBoxDB";
            textBoxDB.Size = new Size(280, 22);
            textBoxDB.TabIndex = 3;
            // textBoxk8
            textBoxk8.Location = new Point(190, 556);
            textBoxk8.Name = "textBoxk8";
            textBoxk8.Size = new Size(171, 22);
            textBoxk8.TabIndex = 24;
            // buttonAyarKaydet
            buttonAyarKaydet.Location = new Point(111, 195);
            buttonAyarKaydet.Name = "buttonAyarKaydet";
            buttonAyarKaydet.Size = new Size(125, 23);
            buttonAyarKaydet.TabIndex = 2;
            buttonAyarKaydet.Text = "Kaydet";
            buttonAyarKaydet.UseVisualStyleBackColor = true;
            buttonAyarKaydet.Click += buttonKaydet_Click;
            // textBoxk7
            textBoxk7.Location = new Point(13, 556);
            textBoxk7.Name = "textBoxk7";
            textBoxk7.Size = new Size(171, 22);
            textBoxk7.TabIndex = 23;
            // textBoxDomain
            textBoxDomain.Location = new Point(111, 304);
            textBoxDomain.Name = "textBoxDomain";
            textBoxDomain.Size = new Size(161, 22);
            textBoxDomain.TabIndex = 1;
            // label1
            label1.AutoSize = true;
            label1.Location = new Point(17, 307);
            label1.Name = "label1";
            label1.Size = new Size(72, 16);
            label1.TabIndex = 0;
            label1.Text = "Site Adresi";
            // textBoxk6
            textBoxk6.Location = new Point(367, 528);
            textBoxk6.Name = "textBoxk6";
            textBoxk6.Size = new Size(171, 22);
            textBoxk6.TabIndex = 22;
            // textBoxDomain2
            textBoxDomain2.Location = new Point(278, 304);
            textBoxDomain2.Name = "textBoxDomain2";
            textBoxDomain2.Size = new Size(161, 22);
            textBoxDomain2.TabIndex = 16;
            // textBoxk5
            textBoxk5.Location = new Point(190, 528);
            textBoxk5.Name = "textBoxk5";
            textBoxk5.Size = new Size(171, 22);
            textBoxk5.TabIndex = 21;
            // textBoxk4
            textBoxk4.Location = new Point(13, 528);
            textBoxk4.Name = "textBoxk4";
            textBoxk4.Size = new Size(171, 22);
            textBoxk4.TabIndex = 20;
            // textBoxk3
            textBoxk3.Location = new Point(367, 500);
            textBoxk3.Name = "textBoxk3";
            textBoxk3.Size = new Size(171, 22);
            textBoxk3.TabIndex = 19;
            // textBoxk2
            textBoxk2.Location = new Point(190, 500);
            textBoxk2.Name = "textBoxk2";
            textBoxk2.Size = new Size(171, 22);
            textBoxk2.TabIndex = 18;
            // label7
            label7.AutoSize = true;
            label7.Location = new Point(10, 481);
            label7.Name = "label7";
            label7.Size = new Size(299, 16);
            label7.TabIndex = 17;
            label7.Text = "kategori içeriği anahtar kelimeleri aşağıya giriniz !";
            // textBoxk1
            textBoxk1.Location = new Point(13, 500);
            textBoxk1.Name = "textBoxk1";
            textBoxk1.Size = new Size(171, 22);
            textBoxk1.TabIndex = 16;
            // label6
            label6.AutoSize = true;
            label6.Location = new Point(14, 435);
            label6.Name = "label6";
            label6.Size = new Size(75, 16);
            label6.TabIndex = 15;
            label6.Text = "KATEGORİ";
            // buttonKategoriDegis
            buttonKategoriDegis.Location = new Point(311, 640);
            buttonKategoriDegis.Name = "buttonKategoriDegis";
            buttonKategoriDegis.Size = new Size(227, 23);
            buttonKategoriDegis.TabIndex = 13;
            buttonKategoriDegis.Text = "Kategori Oluştur/Güncelle";
            buttonKategoriDegis.UseVisualStyleBackColor = true;
            buttonKategoriDegis.Click += buttonKategoriDegis_Click;
            // tabPage6
            tabPage6.Controls.Add(button4);
            tabPage6.Controls.Add(panel5);
            tabPage6.Controls.Add(LisansLabel);
            tabPage6.Controls.Add(label43);
            tabPage6.Controls.Add(label28);
            tabPage6.Controls.Add(label29);
            tabPage6.Controls.Add(label30);
            tabPage6.Controls.Add(comboBox6);
            tabPage6.Controls.Add(comboBox5);
            tabPage6.Controls.Add(comboBox4);
            tabPage6.Controls.Add(label27);
            tabPage6.Controls.Add(SubeComboBox);
            tabPage6.Controls.Add(pictureBox1);
            tabPage6.Controls.Add(label26);
            tabPage6.Controls.Add(label25);
            tabPage6.Controls.Add(label24);
            tabPage6.Controls.Add(comboBox3);
            tabPage6.Controls.Add(comboBox2);
            tabPage6.Controls.Add(comboBox1);
            tabPage6.Controls.Add(BarkodtextBox1);
            tabPage6.Controls.Add(label9);
            tabPage6.Controls.Add(idlabel9);
            tabPage6.Controls.Add(TelefonmaskedTextBox1);
            tabPage6.Controls.Add(checkBox11);
            tabPage6.Controls.Add(checkBox10);
            tabPage6.Controls.Add(checkBox9);
            tabPage6.Controls.Add(checkBox8);
            tabPage6.Controls.Add(checkBox7);
            tabPage6.Controls.Add(checkBox6);
            tabPage6.Controls.Add(checkBox5);
            tabPage6.Controls.Add(checkBox4);
            tabPage6.Controls.Add(checkBox3);
            tabPage6.Controls.Add(checkBox2);
            tabPage6.Controls.Add(button2);
            tabPage6.Controls.Add(TekrarSifretextBox5);
            tabPage6.Controls.Add(SifretextBox4);
            tabPage6.Controls.Add(KullaniciAditextBox3);
            tabPage6.Controls.Add(EpostatextBox2);
            tabPage6.Controls.Add(AdSoyadtextBox1);
            tabPage6.Controls.Add(label8);
            tabPage6.Controls.Add(label10);
            tabPage6.Controls.Add(label11);
            tabPage6.Controls.Add(label12);
            tabPage6.Controls.Add(label13);
            tabPage6.Controls.Add(label14);
            tabPage6.Controls.Add(label15);
            tabPage6.Controls.Add(label16);
            tabPage6.Location = new Point(4, 25);
            tabPage6.Name = "tabPage6";
            tabPage6.Size = new Size(1254, 702);
            tabPage6.TabIndex = 5;
            tabPage6.Text = "Kullanıcılar";
            tabPage6.UseVisualStyleBackColor = true;
            // button4
            button4.BackColor = Color.FromArgb(192, 0, 0);
            button4.FlatAppearance.BorderColor = Color.FromArgb(53, 109, 134);
            button4.FlatAppearance.BorderSize = 2;
            button4.FlatAppearance.MouseOverBackColor = Color.DeepSkyBlue;
            button4.FlatStyle = FlatStyle.Flat;
            button4.Font = new Font("Franklin Gothic Medium", 10.2F, FontStyle.Regular, GraphicsUnit.Point, 162);
            button4.ForeColor = SystemColors.ButtonFace;
            button4.ImageAlign = ContentAlignment.MiddleLeft;
            button4.Location = new Point(591, 85);
            button4.Margin = new Padding(1);
            button4.Name = "button4";
            button4.Size = new Size(167, 48);
            button4.TabIndex = 163;
            button4.Text = "Yeni Kayıt Aç";
            button4.UseVisualStyleBackColor = false;
            button4.Click += button4_Click;
            // panel5
            panel5.Controls.Add(pictureBoxQRkullanici);
            panel5.Controls.Add(YetgilendirmedataGridView);
            panel5.Controls.Add(button3);
            panel5.Dock = DockStyle.Right;
            panel5.Location = new Point(784, 0);
            panel5.Margin = new Padding(3, 2, 3, 2);
            panel5.Name = "panel5";
            panel5.Size = new Size(470, 702);
            panel5.TabIndex = 162;
            // pictureBoxQRkullanici
            pictureBoxQRkullanici.Location = new Point(95, 601);
            pictureBoxQRkullanici.Name = "pictureBoxQRkullanici";
            pictureBoxQRkullanici.Size = new Size(273, 88);
            pictureBoxQRkullanici.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBoxQRkullanici.TabIndex = 60;
            pictureBoxQRkullanici.TabStop = false;
            pictureBoxQRkullanici.Visible = false;
            // YetgilendirmedataGridView
            YetgilendirmedataGridView.AllowUserToAddRows = false;
            alternatingRowStyle.BackColor = Color.FromArgb(192, 255, 255);
            YetgilendirmedataGridView.AlternatingRowsDefaultCellStyle = alternatingRowStyle;
            YetgilendirmedataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            YetgilendirmedataGridView.BackgroundColor = SystemColors.Control;
            YetgilendirmedataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            columnHeaderStyle.BackColor = Color.DarkGoldenrod;
            columnHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 162);
            columnHeaderStyle.ForeColor = SystemColors.Window;
            columnHeaderStyle.Padding = new Padding(2);
            columnHeaderStyle.SelectionBackColor = Color.DarkKhaki;
            columnHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeaderStyle.WrapMode = DataGridViewTriState.True;
            YetgilendirmedataGridView.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            YetgilendirmedataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            YetgilendirmedataGridView.Columns.AddRange(new DataGridViewColumn[] { Column1, Column2, Column3 });
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 162);
            defaultCellStyle.ForeColor = Color.Black;
            defaultCellStyle.SelectionBackColor = Color.Salmon;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            YetgilendirmedataGridView.DefaultCellStyle = defaultCellStyle;
            YetgilendirmedataGridView.EnableHeadersVisualStyles = false;
            YetgilendirmedataGridView.GridColor = Color.White;
            YetgilendirmedataGridView.Location = new Point(4, 52);
            YetgilendirmedataGridView.Margin = new Padding(4);
            YetgilendirmedataGridView.Name = "YetgilendirmedataGridView";
            YetgilendirmedataGridView.ReadOnly = true;
            rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = SystemColors.Control;
            rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, 162);
            rowHeaderStyle.ForeColor = SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = Color.White;
            rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = DataGridViewTriState.True;
            YetgilendirmedataGridView.RowHeadersDefaultCellStyle = rowHeaderStyle;
            YetgilendirmedataGridView.RowHeadersVisible = false;
            YetgilendirmedataGridView.RowHeadersWidth = 51;
            YetgilendirmedataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            YetgilendirmedataGridView.Size = new Size(462, 532);
            YetgilendirmedataGridView.TabIndex = 37;
            YetgilendirmedataGridView.CellDoubleClick += YetgilendirmedataGridView_CellDoubleClick;
            // Column1
            Column1.DataPropertyName = "Id";
            Column1.HeaderText = "Id";
            Column1.MinimumWidth = 6;
            Column1.Name = "Column1";
            Column1.ReadOnly = true;
            Column1.Visible = false;
            // Column2
            Column2.DataPropertyName = "AdSoyad";
            Column2.HeaderText = "Ad Soyad";
            Column2.MinimumWidth = 6;
            Column2.Name = "Column2";
            Column2.ReadOnly = true;
            // Column3
            Column3.DataPropertyName = "KullaniciAdi";
            Column3.HeaderText = "Kullanıcı Adı";
            Column3.MinimumWidth = 6;
            Column3.Name = "Column3";
            Column3.ReadOnly = true;
            // button3
            button3.BackColor = Color.FromArgb(44, 101, 135);
            button3.BackgroundImage = (Image)resources.GetObject("button3.BackgroundImage");
            button3.BackgroundImageLayout = ImageLayout.Stretch;
            button3.Dock = DockStyle.Top;
            button3.FlatAppearance.BorderColor = Color.FromArgb(53, 109, 134);
            button3.FlatAppearance.BorderSize = 2;
            button3.FlatAppearance.MouseOverBackColor = Color.Goldenrod;
            button3.FlatStyle = FlatStyle.Flat;
            button3.Font = new Font("Franklin Gothic Medium", 18F, FontStyle.Regular, GraphicsUnit.Point, 162);
            button3.ForeColor = SystemColors.ButtonFace;
            button3.ImageAlign = ContentAlignment.MiddleLeft;
            button3.Location = new Point(0, 0);
            button3.Margin = new Padding(1);
            button3.Name = "button3";
            button3.Size = new Size(470, 52);
            button3.TabIndex = 36;
            button3.Text = "Kullanıcılar";
            button3.UseVisualStyleBackColor = false;
            // LisansLabel
            LisansLabel.AutoSize = true;
            LisansLabel.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 162);
            LisansLabel.ForeColor = Color.Black;
            LisansLabel.Location = new Point(380, 660);
            LisansLabel.Name = "LisansLabel";
            LisansLabel.Size = new Size(125, 17);
            LisansLabel.TabIndex = 161;
            LisansLabel.Text = "Lisans Süreniz :";
            // label43
            label43.AutoSize = true;
            label43.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label43.ForeColor = Color.Red;
            label43.Location = new Point(233, 660);
            label43.Name = "label43";
            label43.Size = new Size(125, 17);
            label43.TabIndex = 160;
            label43.Text = "Lisans Süreniz :";
            // label28
            label28.AutoSize = true;
            label28.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label28.ForeColor = Color.Crimson;
            label28.Location = new Point(408, 438);
            label28.Name = "label28";
            label28.Size = new Size(137, 20);
            label28.TabIndex = 159;
            label28.Text = "Geliş Fiyat Gör";
            label28.Visible = false;
            // label29
            label29.AutoSize = true;
            label29.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label29.ForeColor = Color.Navy;
            label29.Location = new Point(270, 629);
            label29.Name = "label29";
            label29.Size = new Size(87, 20);
            label29.TabIndex = 158;
            label29.Text = "Görev 5 :";
            label29.Visible = false;
            // label30
            label30.AutoSize = true;
            label30.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label30.ForeColor = Color.Navy;
            label30.Location = new Point(270, 599);
            label30.Name = "label30";
            label30.Size = new Size(87, 20);
            label30.TabIndex = 157;
            label30.Text = "Görev 4 :";
            label30.Visible = false;
            // comboBox6
            comboBox6.FormattingEnabled = true;
            comboBox6.Items.AddRange(new object[] { "Hayır", "Evet" });
            comboBox6.Location = new Point(332, 434);
            comboBox6.Name = "comboBox6";
            comboBox6.Size = new Size(67, 24);
            comboBox6.TabIndex = 156;
            comboBox6.Visible = false;
            // comboBox5
            comboBox5.FormattingEnabled = true;
            comboBox5.Items.AddRange(new object[] { "Magaza Sorumlusu", "Reyon Görevlisi", "Etiket" });
            comboBox5.Location = new Point(382, 625);
            comboBox5.Name = "comboBox5";
            comboBox5.Size = new Size(121, 24);
            comboBox5.TabIndex = 155;
            comboBox5.Visible = false;
            // comboBox4
            comboBox4.FormattingEnabled = true;
            comboBox4.Items.AddRange(new object[] { "Magaza Sorumlusu", "Reyon Görevlisi", "Etiket" });
            comboBox4.Location = new Point(382, 595);
            comboBox4.Name = "comboBox4";
            comboBox4.Size = new Size(121, 24);
            comboBox4.TabIndex = 154;
            comboBox4.Visible = false;
            // label27
            label27.AutoSize = true;
            label27.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label27.ForeColor = Color.Navy;
            label27.Location = new Point(288, 479);
            label27.Name = "label27";
            label27.Size = new Size(63, 20);
            label27.TabIndex = 153;
            label27.Text = "Şube :";
            // SubeComboBox
            SubeComboBox.FormattingEnabled = true;
            SubeComboBox.Items.AddRange(new object[] { "Merkez", "2", "3", "4", "5" });
            SubeComboBox.Location = new Point(382, 475);
            SubeComboBox.Name = "SubeComboBox";
            SubeComboBox.Size = new Size(121, 24);
            SubeComboBox.TabIndex = 152;
            // pictureBox1
            pictureBox1.Location = new Point(16, 489);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(195, 164);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 151;
            pictureBox1.TabStop = false;
            // label26
            label26.AutoSize = true;
            label26.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label26.ForeColor = Color.Navy;
            label26.Location = new Point(270, 569);
            label26.Name = "label26";
            label26.Size = new Size(87, 20);
            label26.TabIndex = 150;
            label26.Text = "Görev 3 :";
            label26.Visible = false;
            // label25
            label25.AutoSize = true;
            label25.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label25.ForeColor = Color.Navy;
            label25.Location = new Point(270, 539);
            label25.Name = "label25";
            label25.Size = new Size(87, 20);
            label25.TabIndex = 149;
            label25.Text = "Görev 2 :";
            label25.Visible = false;
            // label24
            label24.AutoSize = true;
            label24.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label24.ForeColor = Color.Navy;
            label24.Location = new Point(270, 509);
            label24.Name = "label24";
            label24.Size = new Size(87, 20);
            label24.TabIndex = 148;
            label24.Text = "Görev 1 :";
            label24.Visible = false;
            // comboBox3
            comboBox3.FormattingEnabled = true;
            comboBox3.Items.AddRange(new object[] { "Magaza Sorumlusu", "Reyon Görevlisi", "Etiket" });
            comboBox3.Location = new Point(382, 565);
            comboBox3.Name = "comboBox3";
            comboBox3.Size = new Size(121, 24);
            comboBox3.TabIndex = 147;
            comboBox3.Visible = false;
            // comboBox2
            comboBox2.FormattingEnabled = true;
            comboBox2.Items.AddRange(new object[] { "Magaza Sorumlusu", "Reyon Görevlisi", "Etiket" });
            comboBox2.Location = new Point(382, 535);
            comboBox2.Name = "comboBox2";
            comboBox2.Size = new Size(121, 24);
            comboBox2.TabIndex = 146;
            comboBox2.Visible = false;
            // comboBox1
            comboBox1.FormattingEnabled = true;
            comboBox1.Items.AddRange(new object[] { "Magaza Sorumlusu", "Reyon Görevlisi", "Etiket" });
            comboBox1.Location = new Point(382, 505);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(121, 24);
            comboBox1.TabIndex = 145;
            comboBox1.Visible = false;
            // BarkodtextBox1
            BarkodtextBox1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            BarkodtextBox1.Location = new Point(15, 458);
            BarkodtextBox1.Margin = new Padding(3, 2, 3, 2);
            BarkodtextBox1.Name = "BarkodtextBox1";
            BarkodtextBox1.Size = new Size(168, 26);
            BarkodtextBox1.TabIndex = 144;
            BarkodtextBox1.Visible = false;
            // label9
            label9.AutoSize = true;
            label9.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label9.ForeColor = Color.Navy;
            label9.Location = new Point(11, 429);
            label9.Name = "label9";
            label9.Size = new Size(147, 25);
            label9.TabIndex = 143;
            label9.Text = "Barkodlu Giriş";
            label9.Visible = false;
            // idlabel9
            idlabel9.AutoSize = true;
            idlabel9.Font = new Font("Microsoft Sans Serif", 15F, FontStyle.Regular, GraphicsUnit.Point, 162);
            idlabel9.Location = new Point(577, 8);
            idlabel9.Name = "idlabel9";
            idlabel9.Size = new Size(27, 29);
            idlabel9.TabIndex = 142;
            idlabel9.Text = "0";
            idlabel9.Visible = false;
            // TelefonmaskedTextBox1
            TelefonmaskedTextBox1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            TelefonmaskedTextBox1.Location = new Point(15, 162);
            TelefonmaskedTextBox1.Margin = new Padding(3, 2, 3, 2);
            TelefonmaskedTextBox1.Mask = "(999) 000-0000";
            TelefonmaskedTextBox1.Name = "TelefonmaskedTextBox1";
            TelefonmaskedTextBox1.Size = new Size(247, 26);
            TelefonmaskedTextBox1.TabIndex = 141;
            // checkBox11
            checkBox11.AutoSize = true;
            checkBox11.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox11.Location = new Point(381, 365);
            checkBox11.Margin = new Padding(3, 2, 3, 2);
            checkBox11.Name = "checkBox11";
            checkBox11.Size = new Size(143, 29);
            checkBox11.TabIndex = 140;
            checkBox11.Text = "Spariş Onay";
            checkBox11.UseVisualStyleBackColor = true;
            checkBox11.Visible = false;
            // checkBox10
            checkBox10.AutoSize = true;
            checkBox10.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox10.Location = new Point(381, 330);
            checkBox10.Margin = new Padding(3, 2, 3, 2);
            checkBox10.Name = "checkBox10";
            checkBox10.Size = new Size(132, 29);
            checkBox10.TabIndex = 139;
            checkBox10.Text = "Yedekleme";
            checkBox10.UseVisualStyleBackColor = true;
            checkBox10.Visible = false;
            // checkBox9
            checkBox9.AutoSize = true;
            checkBox9.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox9.Location = new Point(381, 400);
            checkBox9.Margin = new Padding(3, 2, 3, 2);
            checkBox9.Name = "checkBox9";
            checkBox9.Size = new Size(96, 29);
            checkBox9.TabIndex = 138;
            checkBox9.Text = "Ayarlar";
            checkBox9.UseVisualStyleBackColor = true;
            checkBox9.Visible = false;
            // checkBox8
            checkBox8.AutoSize = true;
            checkBox8.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox8.Location = new Point(381, 295);
            checkBox8.Margin = new Padding(3, 2, 3, 2);
            checkBox8.Name = "checkBox8";
            checkBox8.Size = new Size(120, 29);
            checkBox8.TabIndex = 137;
            checkBox8.Text = "Ürün Giriş";
            checkBox8.UseVisualStyleBackColor = true;
            checkBox8.Visible = false;
            // checkBox7
            checkBox7.AutoSize = true;
            checkBox7.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox7.Location = new Point(381, 259);
            checkBox7.Margin = new Padding(3, 2, 3, 2);
            checkBox7.Name = "checkBox7";
            checkBox7.Size = new Size(158, 29);
            checkBox7.TabIndex = 136;
            checkBox7.Text = "Fiyat Guncelle";
            checkBox7.UseVisualStyleBackColor = true;
            checkBox7.Visible = false;
            // checkBox6
            checkBox6.AutoSize = true;
            checkBox6.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox6.Location = new Point(381, 225);
            checkBox6.Margin = new Padding(3, 2, 3, 2);
            checkBox6.Name = "checkBox6";
            checkBox6.Size = new Size(71, 29);
            checkBox6.TabIndex = 135;
            checkBox6.Text = "B2B";
            checkBox6.UseVisualStyleBackColor = true;
            checkBox6.Visible = false;
            // checkBox5
            checkBox5.AutoSize = true;
            checkBox5.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox5.Location = new Point(381, 190);
            checkBox5.Margin = new Padding(3, 2, 3, 2);
            checkBox5.Name = "checkBox5";
            checkBox5.Size = new Size(99, 29);
            checkBox5.TabIndex = 134;
            checkBox5.Text = "Ödeme";
            checkBox5.UseVisualStyleBackColor = true;
            checkBox5.Visible = false;
            // checkBox4
            checkBox4.AutoSize = true;
            checkBox4.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox4.Location = new Point(381, 155);
            checkBox4.Margin = new Padding(3, 2, 3, 2);
            checkBox4.Name = "checkBox4";
            checkBox4.Size = new Size(74, 29);
            checkBox4.TabIndex = 133;
            checkBox4.Text = "Stok";
            checkBox4.UseVisualStyleBackColor = true;
            checkBox4.Visible = false;
            // checkBox3
            checkBox3.AutoSize = true;
            checkBox3.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox3.Location = new Point(381, 120);
            checkBox3.Margin = new Padding(3, 2, 3, 2);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new Size(86, 29);
            checkBox3.TabIndex = 132;
            checkBox3.Text = "Rapor";
            checkBox3.UseVisualStyleBackColor = true;
            checkBox3.Visible = false;
            // checkBox2
            checkBox2.AutoSize = true;
            checkBox2.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 162);
            checkBox2.Location = new Point(381, 85);
            checkBox2.Margin = new Padding(3, 2, 3, 2);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new Size(78, 29);
            checkBox2.TabIndex = 131;
            checkBox2.Text = "Satış";
            checkBox2.UseVisualStyleBackColor = true;
            checkBox2.Visible = false;
            // button2
            button2.BackColor = Color.FromArgb(44, 101, 135);
            button2.BackgroundImage = (Image)resources.GetObject("button2.BackgroundImage");
            button2.FlatAppearance.BorderColor = Color.FromArgb(53, 109, 134);
            button2.FlatAppearance.BorderSize = 2;
            button2.FlatAppearance.MouseOverBackColor = Color.DeepSkyBlue;
            button2.FlatStyle = FlatStyle.Flat;
            button2.Font = new Font("Franklin Gothic Medium", 15F, FontStyle.Regular, GraphicsUnit.Point, 162);
            button2.ForeColor = SystemColors.ButtonFace;
            button2.ImageAlign = ContentAlignment.MiddleLeft;
            button2.Location = new Point(582, 629);
            button2.Margin = new Padding(1);
            button2.Name = "button2";
            button2.Size = new Size(167, 48);
            button2.TabIndex = 130;
            button2.Text = "Kaydet";
            button2.UseVisualStyleBackColor = false;
            button2.Click += button2_Click;
            // TekrarSifretextBox5
            TekrarSifretextBox5.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            TekrarSifretextBox5.Location = new Point(15, 398);
            TekrarSifretextBox5.Margin = new Padding(3, 2, 3, 2);
            TekrarSifretextBox5.Name = "TekrarSifretextBox5";
            TekrarSifretextBox5.Size = new Size(247, 26);
            TekrarSifretextBox5.TabIndex = 129;
            // SifretextBox4
            SifretextBox4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            SifretextBox4.Location = new Point(15, 339);
            SifretextBox4.Margin = new Padding(3, 2, 3, 2);
            SifretextBox4.Name = "SifretextBox4";
            SifretextBox4.Size = new Size(247, 26);
            SifretextBox4.TabIndex = 128;
            // KullaniciAditextBox3
            KullaniciAditextBox3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            KullaniciAditextBox3.Location = new Point(15, 280);
            KullaniciAditextBox3.Margin = new Padding(3, 2, 3, 2);
            KullaniciAditextBox3.Name = "KullaniciAditextBox3";
            KullaniciAditextBox3.Size = new Size(247, 26);
            KullaniciAditextBox3.TabIndex = 127;
            KullaniciAditextBox3.TextChanged += KullaniciAditextBox3_TextChanged;
            KullaniciAditextBox3.KeyPress += KullaniciAditextBox3_KeyPress;
            // EpostatextBox2
            EpostatextBox2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            EpostatextBox2.Location = new Point(15, 221);
            EpostatextBox2.Margin = new Padding(3, 2, 3, 2);
            EpostatextBox2.Name = "EpostatextBox2";
            EpostatextBox2.Size = new Size(247, 26);
            EpostatextBox2.TabIndex = 126;
            // AdSoyadtextBox1
            AdSoyadtextBox1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 162);
            AdSoyadtextBox1.Location = new Point(15, 103);
            AdSoyadtextBox1.Margin = new Padding(3, 2, 3, 2);
            AdSoyadtextBox1.Name = "AdSoyadtextBox1";
            AdSoyadtextBox1.Size = new Size(247, 26);
            AdSoyadtextBox1.TabIndex = 125;
            // label8
            label8.AutoSize = true;
            label8.Font = new Font("Microsoft Sans Serif", 15F, FontStyle.Regular, GraphicsUnit.Point, 162);
            label8.Location = new Point(357, 30);
            label8.Name = "label8";
            label8.Size = new Size(167, 29);
            label8.TabIndex = 124;
            label8.Text = "Yetkilendirme";
            label8.Visible = false;
            // label10
            label10.AutoSize = true;
            label10.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Regular, GraphicsUnit.Point, 162);
            label10.Location = new Point(8, 10);
            label10.Name = "label10";
            label10.Size = new Size(283, 39);
            label10.TabIndex = 123;
            label10.Text = "Kullanıcı İşlemleri";
            // label11
            label11.AutoSize = true;
            label11.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label11.ForeColor = Color.Navy;
            label11.Location = new Point(11, 370);
            label11.Name = "label11";
            label11.Size = new Size(209, 25);
            label11.TabIndex = 122;
            label11.Text = "Şifreyi Tekrar Giriniz";
            // label12
            label12.AutoSize = true;
            label12.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label12.ForeColor = Color.Navy;
            label12.Location = new Point(11, 311);
            label12.Name = "label12";
            label12.Size = new Size(57, 25);
            label12.TabIndex = 121;
            label12.Text = "Şifre";
            // label13
            label13.AutoSize = true;
            label13.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label13.ForeColor = Color.Navy;
            label13.Location = new Point(11, 252);
            label13.Name = "label13";
            label13.Size = new Size(132, 25);
            label13.TabIndex = 120;
            label13.Text = "Kullanıcı Adi";
            // label14
            label14.AutoSize = true;
            label14.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label14.ForeColor = Color.Navy;
            label14.Location = new Point(11, 193);
            label14.Name = "label14";
            label14.Size = new Size(101, 25);
            label14.TabIndex = 119;
            label14.Text = "E - Posta";
            // label15
            label15.AutoSize = true;
            label15.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label15.ForeColor = Color.Navy;
            label15.Location = new Point(11, 134);
            label15.Name = "label15";
            label15.Size = new Size(85, 25);
            label15.TabIndex = 118;
            label15.Text = "Telefon";
            // label16
            label16.AutoSize = true;
            label16.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 162);
            label16.ForeColor = Color.Navy;
            label16.Location = new Point(11, 74);
            label16.Name = "label16";
            label16.Size = new Size(107, 25);
            label16.TabIndex = 117;
            label16.Text = "Ad Soyad";
            // siparisTimer
            siparisTimer.Enabled = true;
            siparisTimer.Interval = 300000;
            siparisTimer.Tick += siparisTimer_Tick;
            // resimRobotTimer
            resimRobotTimer.Tick += resimRobotTimer_Tick;
            // contextMenuStripMusteri
            contextMenuStripMusteri.Items.AddRange(new ToolStripItem[] { KaydetItem });
            contextMenuStripMusteri.Name = "contextMenuStripMusteri";
            contextMenuStripMusteri.Size = new Size(123, 28);
            // KaydetItem
            KaydetItem.Name = "KaydetItem";
            KaydetItem.Size = new Size(122, 24);
            KaydetItem.Text = "Kaydet";
            KaydetItem.Click += KaydetItem_Click;
            // tabPage7
            tabPage7.Controls.Add(dataGridViewSanalPos);
            tabPage7.Location = new Point(4, 25);
            tabPage7.Name = "tabPage7";
            tabPage7.Padding = new Padding(3);
            tabPage7.Size = new Size(1254, 702);
            tabPage7.TabIndex = 6;
            tabPage7.Text = "Sanal Pos";
            tabPage7.UseVisualStyleBackColor = true;
            // dataGridViewSanalPos
            dataGridViewSanalPos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewSanalPos.Dock = DockStyle.Fill;
            dataGridViewSanalPos.Location = new Point(3, 3);
            dataGridViewSanalPos.Name = "dataGridViewSanalPos";
            dataGridViewSanalPos.RowHeadersWidth = 51;
            dataGridViewSanalPos.RowTemplate.Height = 24;
            dataGridViewSanalPos.Size = new Size(1248, 696);
            dataGridViewSanalPos.TabIndex = 0;
            // Form1
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1262, 731);
            Controls.Add(tabControl1);
            Name = "Form1";
            Text = "B2B Panel";
            Load += Form1_Load;
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            ((ISupportInitialize)webViewSiparis).EndInit();
            tabPage5.ResumeLayout(false);
            ((ISupportInitialize)webViewSite).EndInit();
            tabPage2.ResumeLayout(false);
            ((ISupportInitialize)webViewResimRobot).EndInit();
            tabPage3.ResumeLayout(false);
            splitContainerSiparis.Panel1.ResumeLayout(false);
            splitContainerSiparis.Panel1.PerformLayout();
            splitContainerSiparis.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainerSiparis).EndInit();
            splitContainerSiparis.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewMusteriler).EndInit();
            tabPage4.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewPasifUrunler).EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            groupBox1.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewSiparisGec).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panelMaster.ResumeLayout(false);
            panelMaster.PerformLayout();
            tabPage6.ResumeLayout(false);
            tabPage6.PerformLayout();
            panel5.ResumeLayout(false);
            ((ISupportInitialize)pictureBoxQRkullanici).EndInit();
            ((ISupportInitialize)YetgilendirmedataGridView).EndInit();
            ((ISupportInitialize)pictureBox1).EndInit();
            tabPage7.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewSanalPos).EndInit();
            contextMenuStripMusteri.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Kullanılan kaynakları temizler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private WebView2 webViewSiparis;
        private TabPage tabPage5;
        private WebView2 webViewSite;
        private TabPage tabPage2;
        private RichTextBox richTextBoxLOG;
        private WebView2 webViewResimRobot;
        private TabPage tabPage3;
        private SplitContainer splitContainerSiparis;
        private Label label20;
        private Label label19;
        private Label label18;
        private Button buttonMusteriYenile;
        private Button buttonMusteriKaydet;
        private Button buttonMusteriDetay;
        private Button buttonMusterileriGetir;
        private ComboBox comboBoxOnayDurumu;
        private TextBox textBoxMusteriNo;
        private TextBox textBoxTelefon;
        private TextBox textBoxFirmaAdi;
        private TextBox textBoxMusteriAdi;
        private DataGridView dataGridViewMusteriler;
        private DataGridViewTextBoxColumn Id;
        private DataGridViewTextBoxColumn MusteriNo;
        private DataGridViewTextBoxColumn MusteriAdi;
        private DataGridViewTextBoxColumn FirmaAdi;
        private DataGridViewTextBoxColumn Telefon;
        private DataGridViewTextBoxColumn Eposta;
        private DataGridViewTextBoxColumn Adres;
        private DataGridViewTextBoxColumn sifre;
        private DataGridViewTextBoxColumn VergiDairesi;
        private DataGridViewTextBoxColumn VergiNumarasi;
        private DataGridViewTextBoxColumn FaturaAdres;
        private DataGridViewTextBoxColumn Risklimit;
        private DataGridViewTextBoxColumn Grup1;
        private TabPage tabPage4;
        private GroupBox groupBox2;
        private DataGridView dataGridViewPasifUrunler;
        private Panel panel2;
        private Label label21;
        private Button buttonPasifAra;
        private TextBox textBoxPasifAra;
        private GroupBox groupBox1;
        private DataGridView dataGridViewSiparisGec;
        private Button buttonUrunBirlestir;
        private Panel panel1;
        private CheckBox checkBoxPasifAktif;
        private Button buttonAyarla;
        private Button button6;
        private Button button5;
        private ComboBox comboBoxAnakategori;
        private Button button1;
        private Panel panelMaster;
        private Label labelMaster;
        private Label label17;
        private TextBox textBoxMaster;
        private Label label5;
        private TextBox textBoxk15;
        private Label label4;
        private Button buttonBannerDegis;
        private Label label3;
        private TextBox textBoxk14;
        private TextBox textBoxSERVERip;
        private TextBox textBoxk13;
        private TextBox textBoxFTPsifre;
        private TextBox textBoxk12;
        private TextBox textBoxFTPkullanici;
        private TextBox textBoxk11;
        private Button buttonTumDbTara;
        private TextBox textBoxk10;
        private Label label2;
        private TextBox textBoxk9;
        private TextBox textBoxDB;
        private TextBox textBoxk8;
        private Button buttonAyarKaydet;
        private TextBox textBoxk7;
        private TextBox textBoxDomain;
        private Label label1;
        private TextBox textBoxk6;
        private TextBox textBoxDomain2;
        private TextBox textBoxk5;
        private TextBox textBoxk4;
        private TextBox textBoxk3;
        private TextBox textBoxk2;
        private Label label7;
        private TextBox textBoxk1;
        private Label label6;
        private Button buttonKategoriDegis;
        private TabPage tabPage6;
        private Button button4;
        private Panel panel5;
        private PictureBox pictureBoxQRkullanici;
        private DataGridView YetgilendirmedataGridView;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private Button button3;
        private Label LisansLabel;
        private Label label43;
        private Label label28;
        private Label label29;
        private Label label30;
        private ComboBox comboBox6;
        private ComboBox comboBox5;
        private ComboBox comboBox4;
        private Label label27;
        private ComboBox SubeComboBox;
        private PictureBox pictureBox1;
        private Label label26;
        private Label label25;
        private Label label24;
        private ComboBox comboBox3;
        private ComboBox comboBox2;
        private ComboBox comboBox1;
        private TextBox BarkodtextBox1;
        private Label label9;
        private Label idlabel9;
        private MaskedTextBox TelefonmaskedTextBox1;
        private CheckBox checkBox11;
        private CheckBox checkBox10;
        private CheckBox checkBox9;
        private CheckBox checkBox8;
        private CheckBox checkBox7;
        private CheckBox checkBox6;
        private CheckBox checkBox5;
        private CheckBox checkBox4;
        private CheckBox checkBox3;
        private CheckBox checkBox2;
        private Button button2;
        private TextBox TekrarSifretextBox5;
        private TextBox SifretextBox4;
        private TextBox KullaniciAditextBox3;
        private TextBox EpostatextBox2;
        private TextBox AdSoyadtextBox1;
        private Label label8;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label label15;
        private Label label16;
        private Timer siparisTimer;
        private Timer resimRobotTimer;
        private TabPage tabPage7;
        private DataGridView dataGridViewSanalPos;
        private ContextMenuStrip contextMenuStripMusteri;
        private ToolStripMenuItem KaydetItem;
    }
}

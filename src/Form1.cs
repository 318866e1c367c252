/*
 * Main panel window. On load it reads settings, prepares the web views, opens the order page and
 * the site, and, when a database name is known, fills the user grid, license info and category
 * list before starting the daily product check. The site web view gets a document script that
 * reloads product images, adds a right-click menu to product cards, and posts "COMMAND|barcode"
 * strings back. webViewSite_WebMessageReceived routes those strings by prefix to dbo.Urunler
 * updates, an image dialog or a product card window. Every SQL call gets its connection string
 * through BuildSqlConnectionString, which throws while dbAdi is empty.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;


namespace B2BPanel
{
   

    public partial class Form1 : Form
    {
        /// <summary>
        /// Database used as Initial Catalog when BuildSqlConnectionString gets no explicit name;
        /// while it is empty, Form1_Load skips the data loads and BugunTakibiBaslat refuses to
        /// start.
        /// </summary>
        private string dbAdi = "";
        private string firmaDomain = "";
        private int sonTumDbId = 0;
        /// <summary>
        /// Day that the daily tracking position belongs to; BugunTakibiBaslat moves it to today and
        /// zeroes sonBugunIslenenId when the stored date is older.
        /// </summary>
        private DateTime sonBugunIslenenTarih = DateTime.Today;
        /// <summary>
        /// Reset to 0 together with sonBugunIslenenTarih whenever a new day is detected.
        /// </summary>
        private int sonBugunIslenenId = 0;
        private string uygulamaRengi = "";

        private bool robotCalisiyor = false;
        private bool bugunTakipAktif = false;
        private int kategoriYukle = 0;
        private bool sanalPosYukleniyor = false;
        /// <summary>
        /// Barcode of the last single click on a product image; the RESIM branch opens the card
        /// only when the next click gives the same barcode, then clears this.
        /// </summary>
        private string SonBarkod = "";
        private int sonSiparisId = -1;
        private int sonGosterilenOnaySayisi = 0;

        private readonly Random rnd = new Random();
        /// <summary>
        /// One static instance shared by all Form1 objects and reachable from other classes in the
        /// assembly.
        /// </summary>
        internal static readonly HttpClient _http = new HttpClient();
        /// <summary>
        /// Completed by WebViewResimRobot_NavigationCompleted, so code that set it and awaits its
        /// Task resumes after the next navigation finishes; with no instance set, completion does
        /// nothing.
        /// </summary>
        private TaskCompletionSource<bool> _tcsNav;
        private string lastFoundImageUrl;
        private string lastUploadedPublicUrl;
        private string _lastEngineSuccess = "";
        private string _lastEngineTried = "";

        /// <summary>
        /// Per-user folder under the local application data directory; ayarDosyasi below is the
        /// ayarlar.json file inside it.
        /// </summary>
        internal static readonly string ayarKlasoru = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "B2BPanel");
        internal static readonly string ayarDosyasi = Path.Combine(ayarKlasoru, "ayarlar.json");

        // dbo.Bilgisayar içindeki Web bağlantı Bilgileri kaydının BilgisayarAdi değeri.
        private const string WebAyarKayitAdi = "Web bağlantı Bilgileri";

        /// <summary>
        /// Read from the text boxes and trimmed on every access, so edits take effect right away
        /// without saving first.
        /// </summary>
        private string FTP_HOST => textBoxSERVERip.Text.Trim();
        private string FTP_USER => textBoxFTPkullanici.Text.Trim();
        private string FTP_PASS => textBoxFTPsifre.Text.Trim();
        private const int FTP_PORT = 21;
        internal static readonly string[] FTP_DIR_CANDIDATES = { "httpdocs/uploads/urunresimleri", "uploads/urunresimleri" };
        /// <summary>
        /// Public web folder for product images; the injected page script matches the same
        /// /uploads/urunresimleri/ path when it reloads and reports image clicks.
        /// </summary>
        private const string PUBLIC_BASE_URL = "https://renrelix.com/uploads/urunresimleri/";

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: AyarlariOku runs first because dbAdi and the domain text boxes feed every
        /// later step, and the web views are prepared before any navigation.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            InitLogUI();
            AyarlariOku();
            await EnsureResimRobotWebViewReadyAsync();
            await SiparisSayfasiniAc();

            // A failure while opening the site is reported but does not stop the user, license and
            // category loading below.
            try
            {
                await SiteyiAc();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Site açılırken hata: " + ex.Message);
            }

            // Skipped with no database name, because each of these calls would otherwise end in
            // the "DB adı boş." exception from BuildSqlConnectionString.
            if (!string.IsNullOrWhiteSpace(dbAdi))
            {
                await KullanicilariGridDoldurAsync();
                await LisansBilgisiGetirAsync();
                await AnakategoriComboDoldurAsync();
            }

            // Runs even without a database name; BugunTakibiBaslat checks dbAdi itself and only
            // logs in that case.
            BugunTakibiBaslat();
        }

        /// <summary>
        /// Loads Id, AdSoyad and KullaniciAdi of every user, highest Id first, into the grid. With
        /// AutoGenerateColumns off, the designer columns stay and are bound by position below, so
        /// the grid needs at least three columns in Id, name, user-name order.
        /// </summary>
        private async Task KullanicilariGridDoldurAsync()
        {
            try
            {
                YetgilendirmedataGridView.AutoGenerateColumns = false;

                string sql = @"
SELECT
    Id,
    AdSoyad,
    KullaniciAdi
FROM dbo.Kullanici
ORDER BY Id DESC";

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    DataTable dt = new DataTable();

                    // The connection is opened asynchronously, but da.Fill then reads all rows
                    // synchronously on the UI thread.
                    await con.OpenAsync();

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }

                    YetgilendirmedataGridView.DataSource = dt;

                    // Kolon bağlantıları
                    YetgilendirmedataGridView.Columns[0].DataPropertyName = "Id";
                    // Id stays in the row data while its column is hidden.
                    YetgilendirmedataGridView.Columns[0].Visible = false;

                    YetgilendirmedataGridView.Columns[1].DataPropertyName = "AdSoyad";
                    YetgilendirmedataGridView.Columns[2].DataPropertyName = "KullaniciAdi";

                }
            }
            catch (Exception ex)
            {
                // Any failure, including an empty database name, ends here and leaves the grid as
                // it was.
                MessageBox.Show("Kullanıcı listesi yüklenemedi: " + ex.Message);
            }


        }



        /// <summary>
        /// Header clicks arrive with RowIndex -1 and are ignored; the user name is read from the
        /// cell of the column named Column3 and used as the lookup key.
        /// </summary>
        private async void YetgilendirmedataGridView_CellDoubleClick(object sender,DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            try
            {
                // Column3 = KullaniciAdi kolonunun Name değeri
                string kullaniciAdi =
                    YetgilendirmedataGridView.Rows[e.RowIndex]
                    .Cells["Column3"].Value?.ToString();

                if (string.IsNullOrWhiteSpace(kullaniciAdi))
                {
                    MessageBox.Show("Kullanıcı adı bulunamadı.");
                    return;
                }

                await KullaniciBilgileriniGetirAsync(kullaniciAdi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kullanıcı seçme hatası: " + ex.Message);
            }
        }
        /// <summary>
        /// Looks up one dbo.Kullanici row by user name with a typed parameter and copies it into
        /// the editor. NULL text columns become empty strings, NULL flag columns become unchecked,
        /// and a missing row only shows a message. Setting KullaniciAditextBox3.Text also fires its
        /// TextChanged handler, which refreshes BarkodtextBox1.
        /// </summary>
        private async Task KullaniciBilgileriniGetirAsync(string kullaniciAdi)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 1 *
FROM dbo.Kullanici
WHERE KullaniciAdi = @KullaniciAdi", con))
                {
                    cmd.Parameters.Add("@KullaniciAdi", System.Data.SqlDbType.NVarChar).Value = kullaniciAdi;

                    await con.OpenAsync();

                    using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                    {
                        if (!await r.ReadAsync())
                        {
                            MessageBox.Show("Kullanıcı bulunamadı.");
                            return;
                        }

                        // Üst bilgiler
                        idlabel9.Text = r["Id"] == DBNull.Value ? "0" : r["Id"].ToString();
                        AdSoyadtextBox1.Text = r["AdSoyad"] == DBNull.Value ? "" : r["AdSoyad"].ToString();
                        TelefonmaskedTextBox1.Text = r["Telefon"] == DBNull.Value ? "" : r["Telefon"].ToString();
                        EpostatextBox2.Text = r["Eposta"] == DBNull.Value ? "" : r["Eposta"].ToString();
                        KullaniciAditextBox3.Text = r["KullaniciAdi"] == DBNull.Value ? "" : r["KullaniciAdi"].ToString();
                        SifretextBox4.Text = r["Sifre"] == DBNull.Value ? "" : r["Sifre"].ToString();
                        // The confirmation box is filled with the same value so a loaded user
                        // starts with matching passwords.
                        TekrarSifretextBox5.Text = SifretextBox4.Text;

                        // Checkboxlar
                        checkBox2.Checked = r["Satis"] != DBNull.Value && Convert.ToBoolean(r["Satis"]);
                        checkBox3.Checked = r["Rapor"] != DBNull.Value && Convert.ToBoolean(r["Rapor"]);
                        checkBox4.Checked = r["Stok"] != DBNull.Value && Convert.ToBoolean(r["Stok"]);
                        checkBox5.Checked = r["Odeme"] != DBNull.Value && Convert.ToBoolean(r["Odeme"]);
                        checkBox6.Checked = r["B2B"] != DBNull.Value && Convert.ToBoolean(r["B2B"]);
                        checkBox7.Checked = r["FiyatGuncelle"] != DBNull.Value && Convert.ToBoolean(r["FiyatGuncelle"]);
                        checkBox8.Checked = r["UrunGiris"] != DBNull.Value && Convert.ToBoolean(r["UrunGiris"]);
                        checkBox10.Checked = r["Yedekleme"] != DBNull.Value && Convert.ToBoolean(r["Yedekleme"]);
                        checkBox11.Checked = r["SparisOnay"] != DBNull.Value && Convert.ToBoolean(r["SparisOnay"]);
                        checkBox9.Checked = r["Ayarlar"] != DBNull.Value && Convert.ToBoolean(r["Ayarlar"]);

                        // Görevler
                        comboBox1.Text = r["Gorev1"] == DBNull.Value ? "" : r["Gorev1"].ToString();
                        comboBox2.Text = r["Gorev2"] == DBNull.Value ? "" : r["Gorev2"].ToString();
                        comboBox3.Text = r["Gorev3"] == DBNull.Value ? "" : r["Gorev3"].ToString();
                        comboBox4.Text = r["Gorev4"] == DBNull.Value ? "" : r["Gorev4"].ToString();
                        comboBox5.Text = r["Gorev5"] == DBNull.Value ? "" : r["Gorev5"].ToString();
                        comboBox6.Text = r["Gorev6"] == DBNull.Value ? "" : r["Gorev6"].ToString();

                        // Şube
                        string sube = r["Sube"] == DBNull.Value ? "1" : r["Sube"].ToString();
                        SubeComboBox.Text = (sube == "1") ? "Merkez" : sube;

                        // QR
                        QROlustur(KullaniciAditextBox3.Text, SifretextBox4.Text);
                        BarkodOlustur(KullaniciAditextBox3.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kullanıcı bilgileri alınamadı: " + ex.Message);
            }
        }
        /// <summary>
        /// Encodes a hyphen-joined text: the site prefix, branch "1", user name, password and the
        /// part of textBoxDomain2 before its first dot (a domain starting "abc." gives "abc").
        /// Renders a 300x300 QR code with UTF-8 so non-ASCII letters survive, shown in pictureBox1.
        /// </summary>
        private void QROlustur(string kullaniciAdi, string sifre)
        {

            string sube = "1"; // şimdilik sabit
            string dbname = textBoxDomain2.Text.Trim().Split('.')[0];

            string qrText = $"renrelix.com-{sube}-{kullaniciAdi}-{sifre}-{dbname}";

            var writer = new ZXing.BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.QrCode.QrCodeEncodingOptions
                {
                    Width = 300,
                    Height = 300,
                    CharacterSet = "UTF-8"
                }
            };

            pictureBox1.Image = writer.Write(qrText);
        }
        private void BarkodOlustur(string kullaniciAdi)
        {

            // The leading underscore matches the value KullaniciAditextBox3_TextChanged writes
            // into BarkodtextBox1.
            string barkodMetni ="_"+kullaniciAdi;

            // Code 128 at 300x100 with a 2-module margin; PureBarcode leaves out the readable text
            // under the bars.
            var writer = new ZXing.BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.CODE_128,
                Options = new ZXing.Common.EncodingOptions
                {
                    Width = 300,
                    Height = 100,
                    Margin = 2,
                    PureBarcode = true
                }
            };

            pictureBoxQRkullanici.Image = writer.Write(barkodMetni);
        }

        /// <summary>
        /// Keeps user names to ASCII letters without spaces. The text already in the box is
        /// rewritten and the caret put back at its old index. The key being pressed is mapped
        /// through two index-aligned strings, e.g. 'ş' at index 8 becomes 's' at index 8. A space
        /// is dropped by marking the key handled.
        /// </summary>
        private void KullaniciAditextBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            int cursorPosition = KullaniciAditextBox3.SelectionStart;

            string text = KullaniciAditextBox3.Text;

            text = text
                .Replace("ç", "c").Replace("Ç", "C")
                .Replace("ğ", "g").Replace("Ğ", "G")
                .Replace("ı", "i").Replace("İ", "I")
                .Replace("ö", "o").Replace("Ö", "O")
                .Replace("ş", "s").Replace("Ş", "S")
                .Replace("ü", "u").Replace("Ü", "U")
                .Replace(" ", "");

            KullaniciAditextBox3.Text = text;
            KullaniciAditextBox3.SelectionStart = cursorPosition;

            // Basılan tuş kutuya henüz girmedi: o da aynı kurala göre çevrilir, boşluksa girmez.
            int harf = "çÇğĞıİöÖşŞüÜ".IndexOf(e.KeyChar);
            if (harf >= 0)
                e.KeyChar = "cCgGiIoOsSuU"[harf];
            e.Handled = e.KeyChar == ' ';
        }

        /// <summary>
        /// Keeps the barcode-login field at "_" plus the trimmed user name on every change,
        /// including changes made in code.
        /// </summary>
        private void KullaniciAditextBox3_TextChanged(object sender, EventArgs e)
        {
            // Barkodlu giriş: button2_Click'in Barkod alanına kaydettiği değer.
            BarkodtextBox1.Text = "_" + KullaniciAditextBox3.Text.Trim();
        }

        /// <summary>
        /// Bağlanılan siteye gider.
        /// </summary>
        private async Task SiteyiAc()
        {
            // With no domain the method returns without preparing or navigating the web view.
            string url = textBoxDomain.Text.Trim();
            if (string.IsNullOrWhiteSpace(url))
                return;

            // Eğer http veya https yoksa ekle
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = "https://" + url;
            }
            // A malformed address throws here; Form1_Load catches it and shows the message.
            Uri siteAdresi = new Uri(url);
            url = siteAdresi.GetLeftPart(UriPartial.Authority) + "/index2.php";

            // WebView2 başlat
            await webViewSite.EnsureCoreWebView2Async();
            // Eski JS mesaj bağlantısını temizle
            webViewSite.CoreWebView2.WebMessageReceived -= webViewSite_WebMessageReceived;
            // Buton ve resim tıklamalarını yakala
            webViewSite.CoreWebView2.WebMessageReceived += webViewSite_WebMessageReceived;

            // Runs in every new document. It reloads each image under /uploads/urunresimleri/ once
            // by adding a _wv page-load stamp, watching for added images and src changes; the
            // WeakMap stores the address without _wv, so its own change does not trigger it again.
            // On right-click of a .card or .new-product-card with a product code it shows a menu
            // that posts RESIMDEGISTIR, ENCOKEKLE, PASIFYAP or AKTIFYAP plus "|barcode". Image
            // clicks post RESIM|src and #productBarkod clicks post BARKOD|code, the prefixes
            // webViewSite_WebMessageReceived expects.
            await webViewSite.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(@"
(function () {

    // Her resim adresini yalnızca bir kez yenile.
    const yenilenenResimler = new WeakMap();
    const sayfaSurumu = Date.now().toString();

    function resmiYenile(img) {
        try {
            const kaynak = img.getAttribute('src');

            if (!kaynak)
                return;

            const adres = new URL(kaynak, document.baseURI);

            if (!adres.pathname.includes('/uploads/urunresimleri/'))
                return;

            // Karşılaştırmada bizim eklediğimiz parametreyi dikkate alma.
            adres.searchParams.delete('_wv');

            const asilAdres = adres.toString();

            if (yenilenenResimler.get(img) === asilAdres)
                return;

            yenilenenResimler.set(img, asilAdres);

            adres.searchParams.set('_wv', sayfaSurumu);
            img.src = adres.toString();

        } catch (e) {
            console.error('Resim yenileme hatası:', e);
        }
    }

    function eklenenResimleriKontrolEt(node) {
        if (node.nodeType !== 1)
            return;

        if (node.matches('img'))
            resmiYenile(node);

        node.querySelectorAll('img').forEach(resmiYenile);
    }

    function resimTakibiniBaslat() {
        document.querySelectorAll('img').forEach(resmiYenile);

        const observer = new MutationObserver(function(kayitlar) {
            kayitlar.forEach(function(kayit) {
                if (kayit.type === 'childList') {
                    kayit.addedNodes.forEach(
                        eklenenResimleriKontrolEt
                    );
                } else if (kayit.type === 'attributes') {
                    resmiYenile(kayit.target);
                }
            });
        });

        observer.observe(document.body, {
            childList: true,
            subtree: true,
            attributes: true,
            attributeFilter: ['src']
        });
    }

    if (document.readyState === 'loading') {
        document.addEventListener(
            'DOMContentLoaded',
            resimTakibiniBaslat,
            { once: true }
        );
    } else {
        resimTakibiniBaslat();
    }

    // Resme veya ürün detayındaki barkoda tıklanınca C# tarafına gönder
// =============================================
// ÜRÜN KARTI SAĞ TIK MENÜSÜ
// =============================================

document.addEventListener('contextmenu', function(e) {

    // Normal ürün kartı veya kayan ürün kartı
    let card = e.target.closest('.card, .new-product-card');

    if (!card)
        return;

    let barkod = '';

    if (card.classList.contains('new-product-card')) {

        // Yeni gelen / en çok satan ürünler
        barkod = card.getAttribute('data-product-code');

    } else {

        // Normal ürün kartları
        let button = card.querySelector('.add-to-cart');

        if (button)
            barkod = button.getAttribute('data-product-code');
    }

    if (!barkod)
        return;

    e.preventDefault();
    e.stopPropagation();

    let eskiMenu = document.getElementById('renrelixSagTikMenu');

    if (eskiMenu)
        eskiMenu.remove();

    let menu = document.createElement('div');

    menu.id = 'renrelixSagTikMenu';
    menu.style.position = 'fixed';
    menu.style.left = e.clientX + 'px';
    menu.style.top = e.clientY + 'px';
    menu.style.background = '#ffffff';
    menu.style.border = '1px solid #999';
    menu.style.borderRadius = '5px';
    menu.style.padding = '5px 0';
    menu.style.zIndex = '2147483647';
    menu.style.boxShadow = '0 3px 10px rgba(0,0,0,0.30)';
    menu.style.minWidth = '160px';
    menu.style.fontFamily = 'Arial';
    menu.style.fontSize = '14px';

    let item = document.createElement('div');

    item.innerText = 'Resmi Değiştir';
    item.style.padding = '8px 15px';
    item.style.cursor = 'pointer';
    item.style.color = '#000';
    item.style.background = '#fff';

    item.addEventListener('mouseenter', function() {
        item.style.background = '#eeeeee';
    });

    item.addEventListener('mouseleave', function() {
        item.style.background = '#ffffff';
    });

    item.addEventListener('click', function(ev) {

        ev.preventDefault();
        ev.stopPropagation();

        chrome.webview.postMessage(
            'RESIMDEGISTIR|' + barkod
        );

        menu.remove();
    });

    menu.appendChild(item);

let enCokItem = document.createElement('div');

enCokItem.innerText = 'Ençok Satılanlara Ekle';
enCokItem.style.padding = '8px 15px';
enCokItem.style.cursor = 'pointer';
enCokItem.style.color = '#000';
enCokItem.style.background = '#fff';

enCokItem.addEventListener('mouseenter', function() {
    enCokItem.style.background = '#eeeeee';
});

enCokItem.addEventListener('mouseleave', function() {
    enCokItem.style.background = '#ffffff';
});

enCokItem.addEventListener('click', function(ev) {
    ev.preventDefault();
    ev.stopPropagation();

    chrome.webview.postMessage('ENCOKEKLE|' + barkod);

    menu.remove();
});

menu.appendChild(enCokItem);

// ÜRÜNÜ PASİF YAP / AKTİF YAP MENÜLERİ
function durumMenuEkle(yazi, komut) {

    let secenek = document.createElement('div');

    secenek.innerText = yazi;
    secenek.style.padding = '8px 15px';
    secenek.style.cursor = 'pointer';
    secenek.style.color = '#000';
    secenek.style.background = '#fff';

    secenek.addEventListener('mouseenter', function() {
        secenek.style.background = '#eeeeee';
    });

    secenek.addEventListener('mouseleave', function() {
        secenek.style.background = '#ffffff';
    });

    secenek.addEventListener('click', function(ev) {

        ev.preventDefault();
        ev.stopPropagation();

        chrome.webview.postMessage(komut + '|' + barkod);

        menu.remove();
    });

    menu.appendChild(secenek);
}

durumMenuEkle('Ürünü Pasif Yap', 'PASIFYAP');
durumMenuEkle('Ürünü Aktif Yap', 'AKTIFYAP');

document.body.appendChild(menu);
});


// Başka yere tıklayınca menüyü kapat
document.addEventListener('click', function(e) {

    let menu = document.getElementById('renrelixSagTikMenu');

    if (menu && !menu.contains(e.target))
        menu.remove();

});

document.addEventListener('click', function(e) {

    // RESİM TIKLAMA
    let img = e.target.closest('img');

    if (img &&
        img.src &&
        img.src.includes('/uploads/urunresimleri/')) {

        chrome.webview.postMessage('RESIM|' + img.src);
        return;
    }


    // BARKOD TIKLAMA
    let barkodElement = e.target.closest('#productBarkod');

    if (barkodElement) {

        let text = barkodElement.innerText || '';

        // ""Barkod: 8691234567890"" -> ""8691234567890""
        let barkod = text.replace('Barkod:', '').trim();

        if (barkod) {
            chrome.webview.postMessage('BARKOD|' + barkod);
        }

        return;
    }

});

})();
");






            // Navigation starts only after the document script is registered, so it already
            // applies to this first page.
            webViewSite.CoreWebView2.Navigate(url);
        }

        /// <summary>
        /// Handles the plain-string messages from the page script. Prefixes are tested in a fixed
        /// order and each branch returns, so one message triggers at most one action; empty
        /// messages and unknown prefixes are ignored.
        /// </summary>
        private async void webViewSite_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            string mesaj = e.TryGetWebMessageAsString();
            if (string.IsNullOrWhiteSpace(mesaj))
                return;
            if (mesaj.StartsWith("PASIFYAP|") ||mesaj.StartsWith("AKTIFYAP|"))
            {
                bool aktifYap = mesaj.StartsWith("AKTIFYAP|");
                // The barcode is everything after the prefix, trimmed; both prefixes are nine
                // characters long.
                string barkod = mesaj.Substring(aktifYap ? "AKTIFYAP|".Length: "PASIFYAP|".Length).Trim();

                if (string.IsNullOrWhiteSpace(barkod))
                    return;

                string islem = aktifYap ? "Aktif" : "Pasif";

                // Nothing is written unless the user answers Yes.
                var onay = MessageBox.Show(barkod + " barkodlu ürün " + islem + " yapılsın mı?", "Ürün Durumu", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (onay != DialogResult.Yes)
                    return;

                try
                {
                    using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                    {
                        // The WHERE clause skips rows already holding the target value, compared
                        // trimmed, case- and accent-insensitive. A repeated request therefore
                        // updates 0 rows and gets the "not found or already" message. SELECT
                        // @@ROWCOUNT returns the number of updated rows as the single scalar.
                        string sql = @"
SET NOCOUNT ON;

UPDATE dbo.Urunler
SET Grup3 = @YeniGrup3
WHERE UrunBarkod = @Barkod
  AND (
      Grup3 IS NULL
      OR LTRIM(RTRIM(Grup3)) COLLATE Turkish_CI_AI
         <> @YeniGrup3
  );

SELECT @@ROWCOUNT;";

                        using (SqlCommand cmd = new SqlCommand(sql, con))
                        {
                            cmd.Parameters.Add("@Barkod",System.Data.SqlDbType.NVarChar,100).Value = barkod;

                            cmd.Parameters.Add("@YeniGrup3",System.Data.SqlDbType.NVarChar,50).Value =aktifYap ? "Aktif" : "Pasif";

                            await con.OpenAsync();

                            // Number of rows changed; with duplicate barcodes it can be more than
                            // 1.
                            int sonuc =Convert.ToInt32(await cmd.ExecuteScalarAsync());

                            if (sonuc > 0)
                            {
                                // JavaScript değişkenleri için güvenli metinler
                                string guvenliBarkod =JsonConvert.SerializeObject(barkod);
                                string yeniDurum =aktifYap ? "AKTİF": "PASİF";
                                string guvenliDurum =JsonConvert.SerializeObject(yeniDurum);
                                // Updates the open page without a reload. Each card whose own or
                                // button data-product-code equals the barcode gets an .urun-durum
                                // label, created after .card-title or at the end when missing,
                                // showing the status in green or red. data-grup3 is set to the new
                                // Grup3 value, and the number of cards changed is returned.
                                string script =@"
(function() {

    const barkod = " + guvenliBarkod + @";
    const durum = " + guvenliDurum + @";
    const renk = durum === 'AKTİF' ? '#16803c' : '#c62828';

    let degisenKartSayisi = 0;

    // Sayfada görünen ürün kartlarını bul
    document.querySelectorAll('.card, .new-product-card')
        .forEach(function(card) {

            const button = card.querySelector(
                '.add-to-cart[data-product-code]'
            );

            const kartBarkodu =
                card.getAttribute('data-product-code') ||
                (button ? button.getAttribute('data-product-code') : '');

            if (kartBarkodu !== barkod)
                return;

            // Mevcut AKTİF / PASİF alanını bul
            let durumAlani = card.querySelector('.urun-durum');

            // Alan yoksa oluştur
            if (!durumAlani) {
                durumAlani = document.createElement('div');
                durumAlani.className = 'urun-durum';

                const baslik = card.querySelector('.card-title');

                if (baslik)
                    baslik.insertAdjacentElement('afterend', durumAlani);
                else
                    card.appendChild(durumAlani);
            }

            // Durum yazısını güncelle
            durumAlani.textContent = durum;
            durumAlani.style.color = renk;
            durumAlani.style.fontWeight = 'bold';

            // Kartın güncel Grup3 değerini sakla
            card.dataset.grup3 =
                durum === 'AKTİF' ? 'Aktif' : 'Pasif';

            degisenKartSayisi++;
        });

    return degisenKartSayisi;

})();";

                                // ExecuteScriptAsync returns the script result as JSON, so a count
                                // of zero comes back as the text "0".
                                string sonucJs =await webViewSite.CoreWebView2.ExecuteScriptAsync(script);

                                // The database change has already been made; only the page view
                                // could not be updated.
                                if (sonucJs == "0")
                                {
                                    MessageBox.Show("Ürün SQL'de güncellendi ancak açık sayfada ürün kartı bulunamadı.");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Ürün bulunamadı veya zaten " + islem + " durumda.");}
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ürün durumu değiştirme hatası:\n" + ex.Message);
                }

                return;}
            if (mesaj.StartsWith("ENCOKEKLE|"))
            {
                // Sets Aciklama to "EnCok" on every row with this barcode, replacing any text it
                // held, without asking first. The open page is not changed, so the message tells
                // the user to reload.
                string barkod = mesaj.Substring("ENCOKEKLE|".Length).Trim();

                if (string.IsNullOrWhiteSpace(barkod))
                    return;

                try
                {
                    using (SqlConnection conn = new SqlConnection(BuildSqlConnectionString()))
                    {
                        await conn.OpenAsync();

                        string sql = @"
SET NOCOUNT ON;

UPDATE dbo.Urunler
SET Aciklama = @Aciklama
WHERE UrunBarkod = @UrunBarkod;

SELECT @@ROWCOUNT;";

                        using (SqlCommand cmd = new SqlCommand(sql, conn))
                        {
                            cmd.Parameters.AddWithValue("@Aciklama", "EnCok");
                            cmd.Parameters.AddWithValue("@UrunBarkod", barkod);

                            int sonuc = Convert.ToInt32(await cmd.ExecuteScalarAsync());

                            if (sonuc > 0)
                            {
                                MessageBox.Show("Ürün en çok satılanlara eklendi.\nSayfayı yenileyince listede görünecektir.");
                            }
                            else
                            {
                                MessageBox.Show(
                                    "Ürün bulunamadı.\nBarkod: " + barkod);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("En çok satılanlara eklenirken hata oluştu:\n" + ex.Message);
                }

                return;
            }
            if (mesaj.StartsWith("RESIMDEGISTIR|"))
            {
                // Opens the image dialog for this barcode. The database name is captured before
                // BeginInvoke, and BeginInvoke queues the work on the UI message loop so this
                // handler returns before the modal dialog opens.
                string barkod = mesaj.Substring("RESIMDEGISTIR|".Length).Trim();

                if (string.IsNullOrWhiteSpace(barkod))
                    return;

                // WebView event'i içinde UI açıyoruz.
                // Bunu Invoke ile ana UI thread'e devrediyoruz.
                string secilenDb = dbAdi;

                this.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        using (ServerResimAraBOT resimTaraBOT = new ServerResimAraBOT(barkod, secilenDb))
                        {
                            DialogResult result = resimTaraBOT.ShowDialog(this);

                            if (result == DialogResult.OK)
                            {
                                // The web view is checked again because the dialog stays open for
                                // an unknown time.
                                if (webViewSite != null && webViewSite.CoreWebView2 != null)
                                {
                                    string guvenliBarkod =
                                        JsonConvert.SerializeObject(barkod);

                                    // Only when the dialog returns OK, the first image of the
                                    // .card holding the add-to-cart button for this barcode is
                                    // pointed at "<barcode>.jpg" with a t=timestamp so the browser
                                    // cache is bypassed. The document script's observer then adds
                                    // its _wv stamp once. Its status return value is not read.
                                    string script = @"
(function() {

    let barkod = " + guvenliBarkod + @";

    let button = document.querySelector(
        '.add-to-cart[data-product-code=""' + barkod + '""]'
    );

    if (!button)
        return 'BUTON_YOK';

    let card = button.closest('.card');

    if (!card)
        return 'KART_YOK';

    let img = card.querySelector('img');

    if (!img)
        return 'IMG_YOK';

    // noimage.jpg olsa da mevcut resim olsa da
    // yeni barkod.jpg resmini göster
    img.src =
        'https://renrelix.com/uploads/urunresimleri/' +
        encodeURIComponent(barkod) +
        '.jpg?t=' +
        Date.now();

    return 'OK';

})();";

                                    await webViewSite.CoreWebView2.ExecuteScriptAsync(script);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show( "Resim robotu açılırken hata oluştu:\n\n" + ex.ToString());
                    }
                }));

                return;
            }
            if (mesaj.StartsWith("BARKOD|"))
            {
                string barkod = mesaj.Substring("BARKOD|".Length).Trim();

                if (string.IsNullOrWhiteSpace(barkod))
                    return;

                // Opens a non-modal product card; the database name comes from textBoxDB, not from
                // dbAdi.
                ServerUrunKarti kart = new ServerUrunKarti(barkod, textBoxDB.Text.Trim());
                kart.Show();
                return;
            }
            // Acts as a double click across two messages: click A then B only remembers B, and a
            // second click on B opens B's card and clears the memory.
            if (mesaj.StartsWith("RESIM|"))
            {
                string imgUrl = mesaj.Substring("RESIM|".Length).Trim();

                string barkod = BarkodAlResimUrl(imgUrl);

                if (string.IsNullOrWhiteSpace(barkod))
                    return;

                // 2. tıklama kontrolü
                if (SonBarkod == barkod)
                {
                    ServerUrunKarti kart = new ServerUrunKarti(barkod, textBoxDB.Text.Trim());
                    kart.Show();

                    SonBarkod = "";
                    return;
                }

                SonBarkod = barkod;
                return;
            }
        }

        /// <summary>
        /// Takes the file name without extension as the barcode. LocalPath excludes the query, so a
        /// src ending in "8690305202328.jpg?_wv=123" still gives "8690305202328". Empty or
        /// unparsable addresses give "".
        /// </summary>
        private string BarkodAlResimUrl(string imgUrl)
        {
            if (string.IsNullOrWhiteSpace(imgUrl))
                return "";

            try
            {
                Uri uri = new Uri(imgUrl);

                // /uploads/urunresimleri/8690305202328.jpg
                string dosyaAdi =System.IO.Path.GetFileName(uri.LocalPath);

                // 8690305202328.jpg -> 8690305202328
                string barkod =System.IO.Path.GetFileNameWithoutExtension(dosyaAdi);

                return barkod;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// TrySetResult does not throw when the task is already complete, so later navigations on
        /// the same source are harmless.
        /// </summary>
        private void WebViewResimRobot_NavigationCompleted(
     object sender,
     CoreWebView2NavigationCompletedEventArgs e)
        {
            _tcsNav?.TrySetResult(true);
        }
        /// <summary>
        /// A null argument falls back to dbAdi, but an explicit empty or blank name does not and
        /// throws like an empty dbAdi. The exception is caught and shown by each calling method.
        /// </summary>
        private string BuildSqlConnectionString(string veritabani = null)
        {
            string db = veritabani ?? dbAdi;

            if (string.IsNullOrWhiteSpace(db))
                throw new Exception("DB adı boş.");
            return BaglantiCumlesi(db);
        }

        // Bağlantı cümlesinin tek yeri: sunucu adresi B2BPanel.exe.config (appSettings "SqlServer").
        internal static string BaglantiCumlesi(string db)
        {
            // The server comes from the "SqlServer" appSettings entry on every call; MARS is
            // enabled and opening a connection gives up after 10 seconds.
            return $@"
Data Source={ConfigurationManager.AppSettings["SqlServer"]};
Initial Catalog={db};
Integrated Security=False;
User ID=DB_USER_PLACEHOLDER;
Password=DB_PASSWORD_PLACEHOLDER;
MultipleActiveResultSets=True;
Connect Timeout=10;
Application Name=B2BPanel;
";
        }

        /// <summary>
        /// Starts the daily product check. It needs a database name, rolls the saved position over
        /// to today when the date has changed, and persists that reset at once. It then starts
        /// resimRobotTimer and runs a first check immediately.
        /// </summary>
        private void BugunTakibiBaslat()
        {
            if (string.IsNullOrWhiteSpace(dbAdi))
            {
                Log("DB adı boş. Bugün takip başlatılmadı.");
                return;
            }

            // Yeni gün başladıysa eski ID/tarih değerlerini sıfırla.
            if (sonBugunIslenenTarih.Date != DateTime.Today)
            {
                sonBugunIslenenTarih = DateTime.Today;
                sonBugunIslenenId = 0;
                AyarlariKaydet(false, false);
            }

            bugunTakipAktif = true;

            Log("Bugünkü ürün takibi otomatik başladı.");
            // After a rollover the stored value is today at midnight, so the logged time reads
            // 00:00:00.
            Log("Başlangıç: " + sonBugunIslenenTarih.ToString("yyyy-MM-dd HH:mm:ss"));

            try
            {
                // Timer errors are swallowed so the first check below still runs.
                resimRobotTimer.Interval = 300000; // 5 dakika
                resimRobotTimer.Start();
            }
            catch { }

            // İlk kontrol hemen yapılsın.
            BugunkuYeniUrunleriKontrolEtAsync();
        }
    }
}

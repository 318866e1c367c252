/*
 * Finds product rows that have no stored image and fills them in. For each product it first checks
 * whether the public server already has an image for the barcode; if not, it searches one of three
 * web image engines in an embedded WebView2, uploads the image it finds over FTP and writes the
 * file name back to the row. Two scan loops hand products to UrunuResimKontrolEtAsync: one pages
 * through the whole table by UrunId, and the timer-driven one pages by entry date and id. The
 * shared robotCalisiyor flag is checked before either scan starts, and both loops save their
 * cursor after every product through AyarlariKaydet. Settings, including both cursors, live in a
 * JSON file read by AyarlariOku; AyarlariKaydet can also upsert connection settings into a
 * dbo.Bilgisayar row inside a serializable transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ImageMagick;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing.Common;
using ZXing.QrCode;
using ZXing;

namespace B2BPanel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Processes products in batches of up to 200, ordered by entry date and then id, starting
        /// just after the saved cursor pair. The cursor advances and is saved after each product.
        /// The loop ends on an empty batch, on a batch shorter than 200, or when bugunTakipAktif is
        /// turned off.
        /// </summary>
        private async Task BugunkuYeniUrunleriKontrolEtAsync()
        {
            // A timer tick can arrive while an earlier run is still awaiting. Returning here keeps
            // a second loop from working from the same cursor at the same time.
            if (robotCalisiyor)
                return;

            if (!bugunTakipAktif)
                return;

            // The flag is set before the try block, so the finally block always clears it,
            // including after an exception.
            robotCalisiyor = true;

            try
            {
                // bugunTakipAktif is checked again before each batch and before each product, so
                // turning it off stops the run after the product currently in progress.
                while (bugunTakipAktif)
                {
                    Log("Bugünkü yeni ürün kontrolü başladı.");
                    Log("Son tarih: " + sonBugunIslenenTarih.ToString("yyyy-MM-dd HH:mm:ss"));
                    Log("Son ID: " + sonBugunIslenenId.ToString());

                    // Returns only rows that come strictly after the pair (sonBugunIslenenTarih,
                    // sonBugunIslenenId).
                    var urunler = await BugunkuUrunBatchGetirAsync();

                    if (urunler.Count == 0)
                    {
                        Log("Yeni ürün yok. Timer bekleniyor.");
                        break;
                    }

                    Log("Yeni ürün bulundu. Adet: " + urunler.Count.ToString());

                    foreach (var urun in urunler)
                    {
                        if (!bugunTakipAktif)
                            break;

                        Log("--------------------------------");
                        Log("Ürün ID: " + urun.UrunId.ToString());
                        Log("Barkod: " + urun.UrunBarkod);
                        Log("Ürün Adı: " + urun.UrunAdi);
                        Log("İşlem Tarih: " + urun.IslemTarih.ToString("yyyy-MM-dd HH:mm:ss"));
                        // A row with an empty barcode is not checked for an image, but it still
                        // moves the cursor below, so it is not fetched again.
                        if (!string.IsNullOrWhiteSpace(urun.UrunBarkod))
                        {
                            await UrunuResimKontrolEtAsync(urun);
                        }
                        else
                        {
                            Log("Barkod boş, resim kontrolü atlandı.");
                        }
                        // Example: if the last product had date 10:00:00 and id 57, the next query
                        // starts after (10:00:00, 57), and a row at 10:00:00 with id 58 is still
                        // picked up.
                        sonBugunIslenenTarih = urun.IslemTarih;
                        sonBugunIslenenId = urun.UrunId;

                        // Writes the settings file with no message box and no server save. It also
                        // reads the domain and DB name from the text boxes, so any unsaved edits
                        // in those boxes are written too.
                        AyarlariKaydet(false, false);

                        // Waits one second between products.
                        await Task.Delay(1000);
                    }

                    // A full batch of 200 means more rows may remain, so another batch is fetched.
                    // Example: 450 new rows arrive as batches of 200, 200 and 50, and the loop
                    // stops after the third.
                    if (urunler.Count < 200)
                        break;
                }

                Log("Resim arama tamamlandı. Son ID: " + sonBugunIslenenId.ToString());
            }
            catch (Exception ex)
            {
                // An exception ends the whole run. The cursor keeps the last saved product, so the
                // next timer tick resumes from there.
                Log("Bugünkü takip hata: " + ex.Message);
            }
            finally
            {
                robotCalisiyor = false;
            }
        }
        /// <summary>
        /// The running check sits here because TumDbTaraAsync sets robotCalisiyor without checking
        /// it first.
        /// </summary>
        private async void buttonTumDbTara_Click(object sender, EventArgs e)
        {
            if (robotCalisiyor)
            {
                MessageBox.Show("Robot zaten çalışıyor.");
                return;
            }

            await TumDbTaraAsync();
        }
        /// <summary>
        /// Walks the entire table in ascending UrunId order from sonTumDbId. Unlike the date scan,
        /// a short batch does not stop it; it stops only when a query returns no rows.
        /// </summary>
        private async Task TumDbTaraAsync()
        {
            robotCalisiyor = true;

            try
            {
                Log("Tüm DB tarama başladı.");
                Log("Devam edilecek son ID: " + sonTumDbId.ToString());

                while (true)
                {
                    var urunler = await TumDbBatchGetirAsync();

                    if (urunler.Count == 0)
                    {
                        Log("Tüm DB tarama bitti.");
                        break;
                    }

                    Log("Batch geldi. Adet: " + urunler.Count.ToString());

                    foreach (var urun in urunler)
                    {
                        Log("--------------------------------");
                        Log("Ürün ID: " + urun.UrunId.ToString());
                        Log("Barkod: " + urun.UrunBarkod);
                        Log("Ürün Adı: " + urun.UrunAdi);

                        // Only rows with a barcode, a name and an empty ResimUrl are sent to the
                        // image step. The else branch logs the same message for every other row,
                        // including rows with no barcode or no name.
                        if (
                            !string.IsNullOrWhiteSpace(urun.UrunBarkod) &&
                            !string.IsNullOrWhiteSpace(urun.UrunAdi) &&
                            string.IsNullOrWhiteSpace(urun.ResimUrl)
                        )
                        {
                            await UrunuResimKontrolEtAsync(urun);
                        }
                        else
                        {
                            Log(" Ürün Resmi var DB de var . Kontrol geçildi !");
                        }

                        // The cursor advances for skipped rows too, so a resumed scan never
                        // re-reads them.
                        sonTumDbId = urun.UrunId;

                        AyarlariKaydet(false, false);

                        await Task.Delay(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Tüm DB tarama hata: " + ex.Message);
            }
            finally
            {
                robotCalisiyor = false;
            }
        }
        /// <summary>
        /// Uses keyset paging on UrunId. With sonTumDbId at 0, the first batch holds the 200
        /// smallest ids above zero.
        /// </summary>
        private async Task<List<UrunRobotModel>> TumDbBatchGetirAsync()
        {
            var liste = new List<UrunRobotModel>();

            using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
            using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 200
    UrunId,
    UrunBarkod,
    UrunAdi,
    ResimUrl,
    islemTarih
FROM dbo.Urunler
WHERE UrunId > @sonId
ORDER BY UrunId ASC;
", con))
            {
                cmd.Parameters.Add("@sonId", SqlDbType.Int).Value = sonTumDbId;

                await con.OpenAsync();

                using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                {
                    while (await r.ReadAsync())
                    {
                        // NULL columns become 0, an empty string or DateTime.MinValue, so callers
                        // never see DBNull.
                        liste.Add(new UrunRobotModel
                        {
                            UrunId = r["UrunId"] == DBNull.Value ? 0 : Convert.ToInt32(r["UrunId"]),
                            UrunBarkod = r["UrunBarkod"] == DBNull.Value ? "" : r["UrunBarkod"].ToString(),
                            UrunAdi = r["UrunAdi"] == DBNull.Value ? "" : r["UrunAdi"].ToString(),
                            ResimUrl = r["ResimUrl"] == DBNull.Value ? "" : r["ResimUrl"].ToString(),
                            IslemTarih = r["islemTarih"] == DBNull.Value
                                ? DateTime.MinValue
                                : Convert.ToDateTime(r["islemTarih"])
                        });
                    }
                }
            }

            return liste;
        }
        /// <summary>
        /// Uses keyset paging on the pair (GirisTarihi, UrunId). The OR clause handles ties: if the
        /// last processed row was (T, 40), then (T, 41) and (T+1s, 5) are both returned, while (T,
        /// 39) is not.
        /// </summary>
        private async Task<List<UrunRobotModel>> BugunkuUrunBatchGetirAsync()
        {
            var liste = new List<UrunRobotModel>();

            using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
            using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 200
    UrunId,
    UrunBarkod,
    UrunAdi,
    ResimUrl,
    GirisTarihi AS islemTarih
FROM dbo.Urunler
WHERE GirisTarihi IS NOT NULL
  AND (
        GirisTarihi > @sonTarih
        OR (GirisTarihi = @sonTarih AND UrunId > @sonId)
      )
ORDER BY GirisTarihi ASC, UrunId ASC;
", con))
            {
                // DateTime2 carries the full tick precision of the .NET value into the equality
                // test of the tie clause.
                cmd.Parameters.Add("@sonTarih", SqlDbType.DateTime2).Value =
                    sonBugunIslenenTarih;

                cmd.Parameters.Add("@sonId", SqlDbType.Int).Value =
                    sonBugunIslenenId;

                await con.OpenAsync();

                using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                {
                    while (await r.ReadAsync())
                    {
                        // UrunId and the date are read without a DBNull check; the WHERE clause
                        // already excludes rows whose GirisTarihi is NULL.
                        liste.Add(new UrunRobotModel
                        {
                            UrunId = Convert.ToInt32(r["UrunId"]),
                            UrunBarkod = r["UrunBarkod"] == DBNull.Value ? "" : r["UrunBarkod"].ToString(),
                            UrunAdi = r["UrunAdi"] == DBNull.Value ? "" : r["UrunAdi"].ToString(),
                            ResimUrl = r["ResimUrl"] == DBNull.Value ? "" : r["ResimUrl"].ToString(),
                            IslemTarih = Convert.ToDateTime(r["islemTarih"])
                        });
                    }
                }
            }

            return liste;
        }
        /// <summary>
        /// For one product, checks for a server image, fills the Grup2 category if it is empty,
        /// then either records the existing image or makes up to five search-and-upload attempts.
        /// It ends with a randomized pause unless the image already existed or the name was empty.
        /// </summary>
        private async Task UrunuResimKontrolEtAsync(UrunRobotModel urun)
        {
            // The existence check runs before the category step, and its result is used after that
            // step.
            bool existsOnServer = await ImageExistsOnServerAsync(urun.UrunBarkod);

            // ✅ 1) Kategori zaten dolu mu kontrol et, doluysa ezme
            try
            {
                // A category is assigned only when Grup2 is empty, so any existing value is left
                // untouched.
                string mevcutGrup2 = await GetUrunGrup2Async(urun.UrunId);

                if (string.IsNullOrWhiteSpace(mevcutGrup2))
                {
                    var kategoriler = await UrunKategorileriGetirAsync();
                    // Matches the product name against the category list loaded from the database.
                    string bulunanKategori = KategoriyeAyir(urun.UrunAdi, kategoriler);

                    if (!string.IsNullOrWhiteSpace(bulunanKategori))
                    {
                        await UpdateUrunKategoriAsync(urun.UrunId, bulunanKategori);
                        Log("Kategori atandı ✅ => " + bulunanKategori);
                    }
                    else
                    {
                        // If no category matches, the row gets the fixed value "Genel".
                        await UpdateUrunKategoriAsync(urun.UrunId, "Genel");
                    }
                }
                else
                {
                    Log("Grup2 dolu, kategori işlemi atlandı => " + mevcutGrup2);
                }
            }
            catch (Exception ex)
            {
                // Category errors are logged and swallowed, so the image step still runs.
                Log("Kategori ayırma hata: " + ex.Message);
            }

            // ------------------------------------------------------------
            // 2️⃣ RESİM KONTROLÜ
            // ------------------------------------------------------------

            // ✅ BARKOD İLE SUNUCUDA VAR MI KONTROL ET
            if (existsOnServer)
            {
                Log("Sunucuda var ✅ => " + urun.UrunBarkod + ".jpg");

                // The column receives only the file name (barcode plus .jpg), not a full URL.
                await UpdateUrunResimUrlAsync(
                    urun.UrunId,
                    urun.UrunBarkod + ".jpg"
                );

                await RandomDelayAsync(250, 600);
                return;
            }

            // The name is the search query. The full-table scan has already filtered out empty
            // names, but the date scan only checks the barcode.
            if (string.IsNullOrWhiteSpace(urun.UrunAdi))
            {
                Log("Sunucuda resim yok, ürün adı boş olduğu için arama yapılamadı.");
                return;
            }

            Log("Sunucuda yok ❌ -> Arama başlıyor...");

            // ------------------------------------------------------------
            // 3️⃣ RESİM BULMA + FTP + DB GÜNCELLEME
            // ------------------------------------------------------------

            bool yuklendi = false;

            // Each attempt may use a different engine, because the engine picker avoids the one
            // tried last.
            for (int deneme = 1; deneme <= 5; deneme++)
            {
                Log($"Resim denemesi {deneme}/5 başlıyor...");

                // The result is kept in the lastFoundImageUrl field. A null result here also
                // covers navigation timeouts and script errors.
                lastFoundImageUrl = await SearchAndExtractWeightedAsync(urun.UrunAdi);

                if (string.IsNullOrWhiteSpace(lastFoundImageUrl))
                {
                    Log($"Deneme {deneme}: Resim bulunamadı.");
                    await RandomDelayAsync(1200, 2500);
                    continue;
                }

                Log($"Deneme {deneme}: Bulunan resim URL => {lastFoundImageUrl}");

                Log("FTP upload başlıyor...");
                // A false result sends the loop to the next attempt after a longer random wait.
                bool ok = await UploadFoundImageToFtpAsync(
                    urun.UrunBarkod,
                    lastFoundImageUrl
                );

                if (ok)
                {
                    yuklendi = true;

                    Log("FTP OK ✅ Public => " + lastUploadedPublicUrl);
                    Log("DB ResimUrl güncelle...");

                    // As in the existing-image branch, only the barcode-based file name is stored;
                    // lastUploadedPublicUrl is only logged.
                    await UpdateUrunResimUrlAsync(
                        urun.UrunId,
                        urun.UrunBarkod + ".jpg"
                    );

                    Log("DB güncellendi ✅");
                    break;
                }
                else
                {
                    Log($"Deneme {deneme}: FTP/dönüştürme başarısız. Sonraki resim denenecek.");
                    await RandomDelayAsync(1800, 3600);
                }
            }

            if (!yuklendi)
            {
                Log("5 deneme sonunda uygun resim bulunamadı/yüklenemedi. Ürün geçiliyor.");
            }

            // ürün geçiş bekleme
            await RandomDelayAsync(2700, 5400);
        }
        /// <summary>
        /// Random.Next excludes its upper bound, so maxMs + 1 makes maxMs reachable. The minimum is
        /// raised to 2 ms and the upper bound is kept above it. Example: (250, 600) becomes
        /// Next(250, 601), which gives 250 to 600 ms; (1, 1) becomes Next(2, 3), which gives
        /// exactly 2 ms.
        /// </summary>
        private Task RandomDelayAsync(int minMs, int maxMs)
        {
            int min = Math.Max(2, minMs);
            int max = Math.Max(min + 1, (maxMs + 1));
            return Task.Delay(rnd.Next(min, max));
        }
        /// <summary>
        /// Sends a HEAD request to PUBLIC_BASE_URL plus the escaped barcode plus .jpg. A 200
        /// response with an image/ content type means true, and any other status means false. A 200
        /// response without an image type, or any exception, falls back to a GET request.
        /// </summary>
        private async Task<bool> ImageExistsOnServerAsync(string barcode)
        {
            if (string.IsNullOrWhiteSpace(barcode)) return false;

            // Escaping keeps a barcode containing spaces or slashes as a single path segment.
            string url = PUBLIC_BASE_URL + Uri.EscapeDataString(barcode) + ".jpg";

            try
            {
                using (var req = new HttpRequestMessage(HttpMethod.Head, url))
                using (var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        string ct = resp.Content?.Headers?.ContentType?.MediaType;
                        if (!string.IsNullOrWhiteSpace(ct) &&
                            ct.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                            return true;

                        // The content type may be missing on a HEAD response, so a GET request
                        // confirms it.
                        return await ImageExistsOnServerByGetAsync(url);
                    }
                    return false;
                }
            }
            catch
            {
                return await ImageExistsOnServerByGetAsync(url);
            }
        }
        private async Task<bool> ImageExistsOnServerByGetAsync(string url)
        {
            try
            {
                // ResponseHeadersRead returns once the headers arrive, and the response is
                // disposed without its body being read.
                using (var resp = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (resp.StatusCode != HttpStatusCode.OK) return false;

                    string ct = resp.Content?.Headers?.ContentType?.MediaType;
                    if (string.IsNullOrWhiteSpace(ct)) return false;

                    return ct.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Picks google, yandex or bing with weights 30/30/40 and avoids repeating
        /// _lastEngineTried. If google was the last success, it chooses only between yandex and
        /// bing, 50/50, and swaps the pick if it equals the last one tried. Example: a draw of 45
        /// gives yandex; if yandex was tried last, it draws again.
        /// </summary>
        private string PickEngineWeightedNoRepeat()
        {
            // ağırlıklar: %30 google %30 yandex %40 bing
            if (_lastEngineSuccess == "google")
            {
                // son başarı google ise yandex/bing arasında %50 - %50
                string eng = (rnd.Next(0, 100) < 50) ? "yandex" : "bing";
                if (eng == _lastEngineTried)
                    eng = (eng == "yandex") ? "bing" : "yandex";
                return eng;
            }

            // genel ağırlık
            for (int attempts = 0; attempts < 5; attempts++)
            {
                int r = rnd.Next(0, 100);
                string candidate =
                    (r < 30) ? "google" :
                    (r < 60) ? "yandex" :
                               "bing";

                // Up to five draws are made. Even when the excluded engine is bing at 40%, all
                // five draws land on it with a probability of only 0.4^5, about 1%.
                if (candidate != _lastEngineTried)
                    return candidate;
            }

            // fallback
            if (_lastEngineTried == "google") return "bing";
            // The fallback rotates from google to bing, from bing to yandex, and from anything
            // else to google.
            if (_lastEngineTried == "bing") return "yandex";
            return "google";
        }
        /// <summary>
        /// Returns the first image URL extracted from the chosen engine's results, or null. Any
        /// exception, including a navigation timeout, is logged and turned into null.
        /// </summary>
        private async Task<string> SearchAndExtractWeightedAsync(string query)
        {
            string engine = PickEngineWeightedNoRepeat();
            // Recorded before navigating, so a failed attempt also counts as the last engine
            // tried.
            _lastEngineTried = engine;

            string q = Uri.EscapeDataString(query);

            try
            {
                Log($"Motor seçildi => {engine}");

                string found = null;
                if (engine == "google")
                {
                    string url = "https://www.google.com/search?tbm=isch&q=" + q;
                    await NavigateAsync(url, "Google", 30000);

                    // Google normal aramaya düşürüyor olabilir -> zorla images
                    await EnsureGoogleImagesModeAsync();

                    found = await TryExtractFromGoogleAsync();
                }
                else if (engine == "yandex")
                {
                    string url = "https://yandex.com/images/search?text=" + q;
                    await NavigateAsync(url, "Yandex", 30000);
                    found = await TryExtractFromYandexAsync();
                }
                else
                {
                    string url = "https://www.bing.com/images/search?q=" + q;
                    await NavigateAsync(url, "Bing", 30000);
                    found = await TryExtractFromBingAsync();
                }

                // başarı varsa bu motoru "lastSuccess" yap
                if (!string.IsNullOrWhiteSpace(found))
                    _lastEngineSuccess = engine;

                return found;
            }
            catch (Exception ex)
            {
                Log("Arama/Extract hata: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Loads a page in the robot WebView and waits for completion of _tcsNav, up to timeoutMs;
        /// a timeout throws. After loading it waits a further 1.2 to 2.2 seconds, then checks for a
        /// consent or captcha page. Those checks only log a warning and never stop the search.
        /// </summary>
        private async Task NavigateAsync(string url, string engineName = "Arama Motoru", int timeoutMs = 30000)
        {
            // A new task is created before Navigate is called, so it is already in place when this
            // navigation finishes.
            _tcsNav = new TaskCompletionSource<bool>();
            Log("NAV => " + url);

            webViewResimRobot.CoreWebView2.Navigate(url);

            // NavigationCompleted tamamlanana ya da timeout dolana kadar bekle
            var done = await Task.WhenAny(_tcsNav.Task, Task.Delay(timeoutMs));

            // The losing Task.Delay is not cancelled; it finishes later, unused.
            if (done != _tcsNav.Task)
                throw new TimeoutException("Sayfa yükleme zaman aşımı: " + url);

            // 🔴 EK BEKLEME (KRİTİK)
            await RandomDelayAsync(1200, 2200);

            // The captcha check runs only when no consent page is detected.
            if (await IsGoogleConsentPageAsync())
            {
                Log("Google consent/çerez sayfası görünüyor ⚠️");
            }
            else
            {
                // Bazı sayfalarda captcha vs olur, basit kontrol:
                if (await IsBotOrCaptchaPageAsync())
                    Log("Robot/Captcha tespit edildi ⚠️");
            }
        }
        /// <summary>
        /// Reads location.href in the page and, if tbm=isch is missing, navigates again with it
        /// appended. That second navigation waits on a new _tcsNav, with the same 30 s timeout and
        /// a 2 to 3.5 s settle.
        /// </summary>
        private async Task EnsureGoogleImagesModeAsync()
        {
            if (webViewResimRobot?.CoreWebView2 == null) return;

            // url yine normal arama ise images'a zorla
            string check = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(@"
(function(){
  try{
    return location.href.includes('tbm=isch') ? 'YES' : 'NO';
  }catch(e){ return 'ERR'; }
})();");

            string s;
            // ExecuteScriptAsync returns a JSON-encoded value such as "YES" in quotes, so it is
            // deserialized first. If that fails, the raw text is used, and the Contains test works
            // in either form.
            try { s = JsonConvert.DeserializeObject<string>(check); } catch { s = check ?? ""; }

            if (s != null && s.Contains("YES")) return;

            Log("Google normal aramada kalmış -> Images'a geçiş deneniyor...");
            // mevcut url'ye tbm=isch ekle
            _tcsNav = new TaskCompletionSource<bool>();
            // Any existing &tbm=isch is stripped before one is appended, so the URL never carries
            // it twice.
            webViewResimRobot.CoreWebView2.Navigate(
                webViewResimRobot.CoreWebView2.Source.Replace("&tbm=isch", "") + "&tbm=isch");

            var done = await Task.WhenAny(_tcsNav.Task, Task.Delay(30000));
            if (done != _tcsNav.Task) throw new TimeoutException("Images mode navigation timeout");

            await RandomDelayAsync(2000, 3500);
        }
        /// <summary>
        /// Runs a page script that returns true when the body or title contains any of several
        /// consent or privacy phrases. The script catches its own errors and returns false. A
        /// result that is not valid JSON also yields false.
        /// </summary>
        private async Task<bool> IsGoogleConsentPageAsync()
        {
            if (webViewResimRobot?.CoreWebView2 == null) return false;

            string script = @"
(function(){
  try{
    const t = (document.title||'').toLowerCase();
    const b = (document.body && document.body.innerText ? document.body.innerText : '').toLowerCase();

    if(b.includes('before you continue')) return true;
    if(b.includes('i agree') || b.includes('agree')) return true;
    if(b.includes('kabul') && b.includes('çerez')) return true;
    if(b.includes('gizlilik') && b.includes('çerez')) return true;
    if(t.includes('privacy') || t.includes('gizlilik')) return true;

    return false;
  }catch(e){ return false; }
})();";

            string res = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(script);

            try
            {
                return JsonConvert.DeserializeObject<bool>(res);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// An empty value is ignored. An id that matches no row updates nothing and raises no
        /// error. The -1 size maps to nvarchar(max).
        /// </summary>
        private async Task UpdateUrunResimUrlAsync(int urunId, string resimUrl)
        {
            if (string.IsNullOrWhiteSpace(resimUrl))
                return;

            using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
            using (SqlCommand cmd = new SqlCommand(@"
UPDATE dbo.Urunler
SET ResimUrl = @url
WHERE UrunId = @id;", con))
            {
                cmd.Parameters.Add("@url", SqlDbType.NVarChar, -1).Value = resimUrl;
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = urunId;

                await con.OpenAsync();
                await cmd.ExecuteNonQueryAsync();
            }
        }
        /// <summary>
        /// Overlapping ticks are harmless because BugunkuYeniUrunleriKontrolEtAsync returns at once
        /// while a run is active.
        /// </summary>
        private async void resimRobotTimer_Tick(object sender, EventArgs e)
        {
            Log("otomatik sorgu çalıştı - " + DateTime.Now.ToString("HH:mm:ss"));
            await BugunkuYeniUrunleriKontrolEtAsync();
        }
        /// <summary>
        /// Normalizes firmaDomain, stores the result back in the field, and opens that domain's
        /// order list page over https. An empty domain does nothing, and errors appear in a message
        /// box.
        /// </summary>
        private async Task SiparisSayfasiniAc()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(firmaDomain))
                {
                    firmaDomain = DomainTemizle(firmaDomain);

                    string url = "https://" + firmaDomain + "/siparis_grup_liste.php";

                    // The WebView2 core must be initialized before Source is set.
                    await webViewSiparis.EnsureCoreWebView2Async();
                    webViewSiparis.Source = new Uri(url);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Sipariş sayfası açılırken hata: " + ex.Message);
            }
        }
        /// <summary>
        /// Creates the robot WebView's core only once, using a fixed profile folder under
        /// LocalApplicationData so that cookies and site data persist between runs. Passing null as
        /// the browser folder uses the installed WebView2 runtime. Errors are only logged.
        /// </summary>
        private async Task EnsureResimRobotWebViewReadyAsync()
        {
            try
            {
                if (webViewResimRobot.CoreWebView2 == null)
                {
                    string userDataFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "B2BPanel_ResimRobot_Profile"
                    );

                    var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
                    await webViewResimRobot.EnsureCoreWebView2Async(env);

                    Log("Resim robotu WebView hazır.");
                }
            }
            catch (Exception ex)
            {
                Log("Resim robotu WebView hazırlık hatası: " + ex.Message);
            }
        }
        /// <summary>
        /// On first run, creates the settings folder and writes a file from the current fields and
        /// text boxes. It then reads the file back into the fields and boxes. A null
        /// deserialization result leaves everything unchanged; any other error shows a message box.
        /// </summary>
        void AyarlariOku()
        {
            try
            {
                if (!Directory.Exists(ayarKlasoru))
                    Directory.CreateDirectory(ayarKlasoru);

                if (!File.Exists(ayarDosyasi))
                {
                    var bosAyar = new ProgramAyar
                    {
                        FirmaDomain = firmaDomain,
                        Domain2 = textBoxDomain2.Text.Trim(),
                        DbAdi = dbAdi,
                        SonTumDbId = sonTumDbId,
                        SonBugunIslenenTarih = sonBugunIslenenTarih,
                        SonBugunIslenenId = sonBugunIslenenId,
                        FTPKullanici = textBoxFTPkullanici.Text.Trim(),
                        FTPSifre = textBoxFTPsifre.Text.Trim(),
                        ServerIp = textBoxSERVERip.Text.Trim()
                    };

                    string bosJson = JsonConvert.SerializeObject(bosAyar, Formatting.Indented);
                    File.WriteAllText(ayarDosyasi, bosJson, Encoding.UTF8);
                }

                string json = File.ReadAllText(ayarDosyasi, Encoding.UTF8);
                var ayar = JsonConvert.DeserializeObject<ProgramAyar>(json);

                if (ayar == null)
                    return;

                firmaDomain = DomainTemizle(ayar.FirmaDomain);
                dbAdi = ayar.DbAdi?.Trim() ?? "";

                sonTumDbId = ayar.SonTumDbId;
                // A stored DateTime.MinValue, which is what an unset date serializes as, becomes
                // today at 00:00. The date scan then starts with products entered today instead of
                // with every dated row.
                sonBugunIslenenTarih =
                    ayar.SonBugunIslenenTarih == DateTime.MinValue
                    ? DateTime.Today
                    : ayar.SonBugunIslenenTarih;
                sonBugunIslenenId = ayar.SonBugunIslenenId;

                textBoxDomain.Text = firmaDomain;
                textBoxDomain2.Text = ayar.Domain2 ?? "";
                textBoxDB.Text = dbAdi;
                textBoxFTPkullanici.Text = ayar.FTPKullanici ?? "";
                textBoxFTPsifre.Text = ayar.FTPSifre ?? "";
                textBoxSERVERip.Text = ayar.ServerIp ?? "";

                uygulamaRengi = ayar.UygulamaRengi ?? "";
                // The color is stored as an HTML color string, and an invalid value ends up in the
                // catch block below.
                if (!string.IsNullOrWhiteSpace(uygulamaRengi))
                    UygulamaRenginiUygula(System.Drawing.ColorTranslator.FromHtml(uygulamaRengi));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ayar okuma hatası: " + ex.Message);
            }
        }
        /// <summary>
        /// Saves locally and to the server with a confirmation message, then opens the order page.
        /// The page opens even if the server save failed, because AyarlariKaydet reports that
        /// failure and returns rather than throwing.
        /// </summary>
        private async void buttonKaydet_Click(
            object sender,
            EventArgs e
        )
        {
            AyarlariKaydet(
                true,
                true
            );

            await SiparisSayfasiniAc();

            Log("Ayar kaydedildi.");
            Log(
                "Domain: " +
                firmaDomain
            );
            Log(
                "DB: " +
                dbAdi
            );
        }
        /// <summary>
        /// The text boxes supply the domain, DB name, FTP and server values; the fields supply the
        /// scan cursors and the color. The local file is written before any server save, so a
        /// server failure still leaves the local settings saved, and the early return then skips
        /// the success message.
        /// </summary>
        private void AyarlariKaydet(
            bool mesajGoster = true,
            bool servereKaydet = false
        )
        {
            try
            {
                if (!Directory.Exists(ayarKlasoru))
                    Directory.CreateDirectory(ayarKlasoru);

                // DomainTemizle is applied here and written back to textBoxDomain below, so the
                // box shows the normalized domain.
                firmaDomain = DomainTemizle(textBoxDomain.Text);
                dbAdi = textBoxDB.Text.Trim();

                var ayar = new ProgramAyar
                {
                    FirmaDomain = firmaDomain,
                    Domain2 = textBoxDomain2.Text.Trim(),
                    DbAdi = dbAdi,
                    SonTumDbId = sonTumDbId,
                    SonBugunIslenenTarih = sonBugunIslenenTarih,
                    SonBugunIslenenId = sonBugunIslenenId,
                    FTPKullanici = textBoxFTPkullanici.Text.Trim(),
                    FTPSifre = textBoxFTPsifre.Text.Trim(),
                    ServerIp = textBoxSERVERip.Text.Trim(),
                    UygulamaRengi = uygulamaRengi
                };

                var json = JsonConvert.SerializeObject(
                    ayar,
                    Formatting.Indented
                );

                File.WriteAllText(
                    ayarDosyasi,
                    json,
                    Encoding.UTF8
                );

                textBoxDomain.Text = firmaDomain;
                textBoxDomain2.Text = ayar.Domain2;
                textBoxDB.Text = dbAdi;
                textBoxFTPkullanici.Text = ayar.FTPKullanici;
                textBoxFTPsifre.Text = ayar.FTPSifre;
                textBoxSERVERip.Text = ayar.ServerIp;

                if (servereKaydet)
                {
                    try
                    {
                        WebAyarlariniServereKaydet(ayar);
                    }
                    catch (Exception serverEx)
                    {
                        MessageBox.Show(
                            "Ayarlar bilgisayara kaydedildi ancak sunucuya kaydedilemedi:\n\n"
                            + serverEx.Message
                        );

                        return;
                    }
                }

                if (mesajGoster)
                {
                    MessageBox.Show(
                        servereKaydet
                        ? "Ayarlar bilgisayara ve sunucuya kaydedildi."
                        : "Ayarlar bilgisayara kaydedildi."
                    );
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Ayar kaydetme hatası: " + ex.Message
                );
            }
        }
        private void WebAyarlariniServereKaydet(
            ProgramAyar ayar
        )
        {
            // The server copy holds only the connection fields, without the scan cursors or the
            // color, as indented JSON stored in ServerBaglanti.
            string serverBaglanti = JsonConvert.SerializeObject(
                new
                {
                    FirmaDomain = ayar.FirmaDomain,
                    Domain2 = ayar.Domain2,
                    DbAdi = ayar.DbAdi,
                    FTPKullanici = ayar.FTPKullanici,
                    FTPSifre = ayar.FTPSifre,
                    ServerIp = ayar.ServerIp
                },
                Formatting.Indented
            );

            using (SqlConnection con = new SqlConnection(
                BuildSqlConnectionString()
            ))
            {
                con.Open();

                // Serializable isolation plus UPDLOCK and HOLDLOCK on the lookup keeps two
                // concurrent saves from both missing the row and both inserting one.
                using (SqlTransaction transaction =
                    con.BeginTransaction(IsolationLevel.Serializable))
                {
                    try
                    {
                        // Looks for the row with this BilgisayarAdi whose trimmed, lowercased
                        // YerelBaglanti equals the domain. Failing that, it accepts a row with an
                        // empty YerelBaglanti whose ServerBaglanti JSON holds that FirmaDomain;
                        // the ISJSON guard keeps JSON_VALUE from raising on non-JSON text. Direct
                        // matches are preferred, then the lowest Id. Example: a JSON match at Id 3
                        // and a direct match at Id 7 picks 7. An update also writes YerelBaglanti,
                        // so later saves match directly.
                        const string upsertSql = @"
DECLARE @KayitId int;

SELECT TOP (1)
    @KayitId = Id
FROM dbo.Bilgisayar WITH (UPDLOCK, HOLDLOCK)
WHERE BilgisayarAdi = @BilgisayarAdi
  AND (
      LOWER(LTRIM(RTRIM(YerelBaglanti))) = @Domain
      OR (
          NULLIF(LTRIM(RTRIM(YerelBaglanti)), N'') IS NULL
          AND LOWER(JSON_VALUE(
              CASE WHEN ISJSON(ServerBaglanti) = 1
                   THEN ServerBaglanti ELSE N'{}' END,
              '$.FirmaDomain'
          )) = @Domain
      )
  )
ORDER BY
    CASE WHEN LOWER(LTRIM(RTRIM(YerelBaglanti))) = @Domain
         THEN 0 ELSE 1 END,
    Id;

IF @KayitId IS NULL
BEGIN
    INSERT INTO dbo.Bilgisayar
    (
        BilgisayarAdi,
        BilgisayarGorev,
        Aciklama,
        YerelBaglanti,
        ServerBaglanti
    )
    VALUES
    (
        @BilgisayarAdi,
        @BilgisayarGorev,
        @Aciklama,
        @Domain,
        @ServerBaglanti
    );
END
ELSE
BEGIN
    UPDATE dbo.Bilgisayar
    SET
        BilgisayarGorev = @BilgisayarGorev,
        Aciklama = @Aciklama,
        YerelBaglanti = @Domain,
        ServerBaglanti = @ServerBaglanti
    WHERE Id = @KayitId;
END;";

                        using (SqlCommand cmd = new SqlCommand(
                            upsertSql,
                            con,
                            transaction
                        ))
                        {
                            cmd.Parameters.Add(
                                "@BilgisayarAdi",
                                SqlDbType.NVarChar,
                                50
                            ).Value = WebAyarKayitAdi;

                            cmd.Parameters.Add(
                                "@BilgisayarGorev",
                                SqlDbType.NVarChar,
                                50
                            ).Value = "Web Ayarları";

                            cmd.Parameters.Add(
                                "@Aciklama",
                                SqlDbType.NVarChar,
                                50
                            ).Value = "B2B web bağlantı ayarları";

                            cmd.Parameters.Add(
                                "@ServerBaglanti",
                                SqlDbType.NVarChar,
                                -1
                            ).Value = serverBaglanti;

                            // Trimmed and lowercased to match the LOWER(LTRIM(RTRIM())) applied to
                            // the column, and stored in YerelBaglanti in this same form.
                            cmd.Parameters.Add(
                                "@Domain",
                                SqlDbType.NVarChar,
                                -1
                            ).Value = DomainTemizle(
                                ayar.FirmaDomain ?? ""
                            ).Trim().ToLowerInvariant();

                            cmd.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        // The rollback has its own try block so that a failed rollback does not
                        // replace the original exception. That exception is rethrown and reaches
                        // AyarlariKaydet's message box.
                        try
                        {
                            transaction.Rollback();
                        }
                        catch
                        {
                        }

                        throw;
                    }
                }
            }
        }
    }
}

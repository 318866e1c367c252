/*
 * Handles the server-side settings lookup, periodic polling for orders and customers, logging, and
 * a pipeline that finds a product image online and puts it on FTP. buttonAyarla_Click cleans the
 * typed domain, and WebAyarlariniServerdenOkuAsync scans every accessible online user database for
 * exactly one matching dbo.Bilgisayar row, deserializes its JSON into ProgramAyar, and fills the
 * text boxes. siparisTimer_Tick reloads the order web view and then runs the order check and the
 * pending-customer check in turn. Each check keeps a field (sonSiparisId, sonGosterilenOnaySayisi)
 * so that a message appears only when something changes. The TryExtractFrom* methods inject
 * scripts into webViewResimRobot that click a search result and read back a large image URL.
 * UploadFoundImageToFtpAsync downloads that URL, checks it, converts it to JPEG and tries each FTP
 * directory in turn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZXing;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace B2BPanel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns the one ProgramAyar whose row matches domain across all reachable databases,
        /// with DbAdi set to the database it came from. It throws InvalidOperationException when no
        /// row matches, when more than one row matches, or when the stored value is empty or
        /// deserializes to null. domain is compared exactly against the lowercased, trimmed
        /// YerelBaglanti, so the caller must pass it already trimmed and lowercase, as
        /// buttonAyarla_Click does.
        /// </summary>
        private async Task<ProgramAyar> WebAyarlariniServerdenOkuAsync(string domain)
        {
            // SQL Server instance'ında erişilebilen tüm kullanıcı veritabanlarını dolaş; her
            // birinde Web bağlantı Bilgileri kaydını ara.
            var veritabanlari = new List<string>();

            // master is used only to list databases. database_id > 4 skips SQL Server's four
            // system databases, and HAS_DBACCESS keeps only those the current login can open.
            using (var con = new SqlConnection(BuildSqlConnectionString("master")))
            using (var cmd = new SqlCommand(@"
        SELECT name
        FROM sys.databases
        WHERE database_id > 4
          AND state_desc = 'ONLINE'
          AND HAS_DBACCESS(name) = 1
        ORDER BY name;", con))
            {
                await con.OpenAsync();
                // The whole list is read and the master connection is closed before the loop opens
                // one connection per database.
                using (var reader = await cmd.ExecuteReaderAsync())
                    while (await reader.ReadAsync())
                        veritabanlari.Add(reader.GetString(0));
            }

            // bulunanAyar and bulunanDb carry a hit across databases. A non-null bulunanDb means a
            // match has already been seen, and that is what the duplicate check tests.
            ProgramAyar bulunanAyar = null;
            string bulunanDb = null;

            foreach (string veritabani in veritabanlari)
            {
                // Only InitialCatalog changes, so every database is opened with the same server
                // and credentials as master.
                var baglanti = new SqlConnectionStringBuilder(BuildSqlConnectionString("master"))
                {
                    InitialCatalog = veritabani
                };

                using (var con = new SqlConnection(baglanti.ConnectionString))
                {
                    await con.OpenAsync();

                    // COL_LENGTH yields NULL when the table or a column is missing. Databases
                    // without dbo.Bilgisayar or any of the three columns therefore give 0 and are
                    // skipped, instead of making the lookup query fail.
                    using (var kontrol = new SqlCommand(@"
                SELECT CASE WHEN
                    COL_LENGTH(N'dbo.Bilgisayar', N'YerelBaglanti') IS NOT NULL
                    AND COL_LENGTH(N'dbo.Bilgisayar', N'ServerBaglanti') IS NOT NULL
                    AND COL_LENGTH(N'dbo.Bilgisayar', N'BilgisayarAdi') IS NOT NULL
                THEN 1 ELSE 0 END;", con))
                    {
                        if (Convert.ToInt32(await kontrol.ExecuteScalarAsync()) != 1)
                            continue;
                    }

                    // TOP (2) is enough to detect a duplicate inside one database, because a
                    // second row hits the bulunanDb check on the next loop pass. Across databases,
                    // a match in A followed by one in B throws with both names.
                    using (var cmd = new SqlCommand(@"
                SELECT TOP (2) ServerBaglanti
                FROM dbo.Bilgisayar
                WHERE BilgisayarAdi = @kayitAdi
                  AND LOWER(LTRIM(RTRIM(YerelBaglanti))) = @domain;", con))
                    {
                        // WebAyarKayitAdi selects which BilgisayarAdi row holds the web settings.
                        cmd.Parameters.Add("@kayitAdi", SqlDbType.NVarChar, 50).Value = WebAyarKayitAdi;
                        // A size of -1 maps the parameter to nvarchar(max).
                        cmd.Parameters.Add("@domain", SqlDbType.NVarChar, -1).Value = domain;

                        using (var reader = await cmd.ExecuteReaderAsync())
                        {
                            while (await reader.ReadAsync())
                            {
                                if (bulunanDb != null)
                                    throw new InvalidOperationException("'" + domain + "' için birden fazla ayar kaydı var (" + bulunanDb + ", " + veritabani + ").");

                                // A null or blank ServerBaglanti in a matching row aborts the
                                // whole lookup rather than being skipped.
                                if (reader.IsDBNull(0) || string.IsNullOrWhiteSpace(reader.GetString(0)))
                                    throw new InvalidOperationException("'" + veritabani + "' veritabanındaki ayar kaydı boş.");

                                // ServerBaglanti holds ProgramAyar as JSON. The JSON literal null
                                // gives null and throws on the next line, while malformed JSON
                                // throws from Json.NET and propagates to the caller.
                                bulunanAyar = JsonConvert.DeserializeObject<ProgramAyar>(reader.GetString(0));
                                if (bulunanAyar == null) throw new InvalidOperationException("Ayar kaydı okunamadı.");
                                bulunanDb = veritabani;
                            }
                        }
                    }
                }
            }

            if (bulunanAyar == null)
                throw new InvalidOperationException("'" + domain + "' için erişilebilen veritabanlarında ayar kaydı bulunamadı.");

            // DbAdi is overwritten with the database where the row was found, whatever the JSON
            // contained.
            bulunanAyar.DbAdi = bulunanDb;
            return bulunanAyar;
        }

        /// <summary>
        /// This is an async void handler, so every failure is caught and shown here rather than
        /// escaping to the UI message loop.
        /// </summary>
        private async void buttonAyarla_Click(object sender, EventArgs e)
        {
            // Disabling the button stops a second lookup from starting during the awaits. The
            // finally block re-enables it on every path, including the early return.
            buttonAyarla.Enabled = false;
            try
            {
                string arananDomain = DomainTemizle(textBoxDomain.Text).Trim().ToLowerInvariant();
                if (string.IsNullOrWhiteSpace(arananDomain))
                {
                    MessageBox.Show("Önce firma domainini yazın.");
                    return;
                }

                ProgramAyar ayar = await WebAyarlariniServerdenOkuAsync(arananDomain);
                // The box is overwritten with the domain stored in the settings, not the one the
                // user typed.
                textBoxDomain.Text = DomainTemizle(ayar.FirmaDomain ?? "");
                textBoxDomain2.Text = ayar.Domain2 ?? "";
                textBoxDB.Text = ayar.DbAdi ?? "";
                textBoxFTPkullanici.Text = ayar.FTPKullanici ?? "";
                textBoxFTPsifre.Text = ayar.FTPSifre ?? "";
                textBoxSERVERip.Text = ayar.ServerIp ?? "";

                // Sunucudan alınan değerleri yerel ayarlara da kaydet.
                AyarlariKaydet(true, false);
            }
            catch (Exception ex)
            {
                // Lookup failures, including duplicate or missing records, are shown with their
                // message text.
                MessageBox.Show("Sunucudan ayar okuma hatası:\n\n" + ex.Message);
            }
            finally
            {
                buttonAyarla.Enabled = true;
            }
        }

        /// <summary>
        /// Each tick reloads webViewSiparis only once its CoreWebView2 exists, then awaits the
        /// order check before the customer check. Both checks catch their own errors, so the empty
        /// catch here keeps any remaining exception, such as one from Reload, from escaping the
        /// async void handler.
        /// </summary>
        private async void siparisTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (webViewSiparis.CoreWebView2 != null)
                    webViewSiparis.Reload();

                await SiparisKontrolEtAsync();

                // Sipariş kontrolünden sonra onay bekleyen müşterileri kontrol et.
                await OnayBekleyenMusteriKontrolEtAsync();
            }
            catch
            {
                // Ana timer hiçbir zaman patlamamalı.
            }
        }

        /// <summary>
        /// Counts SIPARIS rows in dbo.IslemOzetMusHareket with an Id above sonSiparisId. A negative
        /// sonSiparisId marks the first run: it only records the current maximum Id, so orders that
        /// already exist at startup are never announced.
        /// </summary>
        private async Task SiparisKontrolEtAsync()
        {
            try
            {
                // Without a selected database there is nothing to query.
                if (string.IsNullOrWhiteSpace(dbAdi))
                    return;

                int yeniSiparis;
                int enBuyukId;

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT COUNT(*), ISNULL(MAX(Id), 0)
FROM dbo.IslemOzetMusHareket
WHERE islemTuru = 'SIPARIS'
  AND Id > @sonId", con))
                {
                    // On the first run sonSiparisId is negative, so Math.Max sends 0. The query
                    // then covers all orders and returns the overall maximum Id.
                    cmd.Parameters.Add("@sonId", SqlDbType.Int).Value = Math.Max(sonSiparisId, 0);

                    await con.OpenAsync();

                    using (SqlDataReader r = await cmd.ExecuteReaderAsync())
                    {
                        // COUNT without GROUP BY always returns exactly one row, so one ReadAsync
                        // is enough. ISNULL gives 0 for the maximum when nothing matches.
                        await r.ReadAsync();
                        yeniSiparis = Convert.ToInt32(r[0]);
                        enBuyukId = Convert.ToInt32(r[1]);
                    }
                }

                // İlk kontrol yalnızca son sipariş Id'sini hatırlar.
                if (sonSiparisId < 0)
                {
                    // Baseline only, with no message.
                    sonSiparisId = enBuyukId;
                    return;
                }

                // Example: sonSiparisId is 120 and rows 121, 122 and 125 exist, so the count is 3
                // and the maximum is 125. The log and the box show "3 yeni sipariş var.", and the
                // next query starts after 125. The modal box holds up the tick, so the customer
                // check runs only after it is closed.
                if (yeniSiparis > 0)
                {
                    sonSiparisId = enBuyukId;
                    Log(yeniSiparis + " yeni sipariş var.");
                    MessageBox.Show(yeniSiparis + " yeni sipariş var.");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so the next tick simply tries again.
                Log("Sipariş kontrol hatası: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts customers whose sifre lacks the "_ONAY" marker, excluding the two named
        /// MusteriAdi values. In LIKE, [_] matches a literal underscore, because a bare _ would
        /// match any character. ISNULL makes a NULL password count as pending.
        /// </summary>
        private async Task OnayBekleyenMusteriKontrolEtAsync()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(dbAdi))
                    return;

                int bekleyen;

                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString()))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT COUNT(*)
FROM dbo.Musteriler
WHERE MusteriAdi <> 'Fatura-'
  AND MusteriAdi <> 'iptalMusteri'
  AND ISNULL(sifre, '') NOT LIKE '%[_]ONAY%'", con))
                {
                    await con.OpenAsync();
                    bekleyen = Convert.ToInt32(await cmd.ExecuteScalarAsync());
                }

                // A message appears only for a positive count that differs from the last one
                // shown. Example: after 3 is shown, another 3 stays silent and 4 is shown. The
                // field is not reset on 0, so a sequence of 3, 0, 3 shows nothing the second time.
                if (bekleyen > 0 && bekleyen != sonGosterilenOnaySayisi)
                {
                    sonGosterilenOnaySayisi = bekleyen;
                    Log(bekleyen + " müşteri onay bekliyor.");
                    MessageBox.Show(bekleyen + " müşteri onay bekliyor.");
                }
            }
            catch (Exception ex)
            {
                Log("Onay bekleyen müşteri kontrol hatası: " + ex.Message);
            }
        }

        private void InitLogUI()
        {
            try
            {
                // Styles richTextBoxLOG as a console-like, read-only, non-wrapping box. It does
                // nothing if the control is absent, and errors are swallowed.
                if (richTextBoxLOG == null) return;
                richTextBoxLOG.BackColor = Color.Black;
                richTextBoxLOG.ForeColor = Color.Lime;
                richTextBoxLOG.Font = new Font("Consolas", 10, FontStyle.Regular);
                richTextBoxLOG.ReadOnly = true;
                richTextBoxLOG.WordWrap = false;
            }
            catch { }
        }

        private void Log(string msg)
        {
            try
            {
                // Log may be called from any thread. Off the UI thread it re-posts itself with the
                // non-blocking BeginInvoke, and the append happens on the UI thread.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(() => Log(msg)));
                    return;
                }

                if (richTextBoxLOG == null) return;
                // Each line is prefixed with the local time as HH:mm:ss.
                string line = $"[{DateTime.Now:HH:mm:ss}] {msg}{Environment.NewLine}";
                richTextBoxLOG.AppendText(line);
                // Moving the caret to the end before ScrollToCaret keeps the newest line in view.
                richTextBoxLOG.SelectionStart = richTextBoxLOG.TextLength;
                richTextBoxLOG.ScrollToCaret();
            }
            catch
            {
                // kesinlikle patlamasın
            }
        }

        /// <summary>
        /// Works on a Google Images results page already loaded in webViewResimRobot, after a
        /// 2-second wait for it to render. It makes up to 8 attempts, and attempt i clicks the i-th
        /// filtered thumbnail, clamped to the last one. It then waits 4.5 to 7.5 seconds and polls
        /// the preview up to 12 times for a full-size URL. It returns the first URL found, or null.
        /// </summary>
        private async Task<string> TryExtractFromGoogleAsync()
        {
            if (webViewResimRobot?.CoreWebView2 == null) return null;

            await Task.Delay(2000);

            for (int i = 0; i < 8; i++)
            {
                Log($"Google deneme #{i + 1}");

                // This is an interpolated verbatim string: {{ and }} become literal braces and {i}
                // inserts the attempt index. The script drops elements whose text across five
                // ancestor levels, or whose link target, looks like an ad or shopping result. It
                // keeps tiles whose image is not a data: URL and is at least 90x90, falls back to
                // all page images, and returns true after clicking.
                string clickScript = $@"
(function(){{
  try {{
    function isBadElement(el){{
      if(!el) return true;

      let text = '';
      let p = el;
      for(let k=0; k<5 && p; k++, p=p.parentElement){{
        text += ' ' + (p.innerText || '') + ' ' + (p.getAttribute('aria-label') || '') + ' ' + (p.getAttribute('data-text-ad') || '');
      }}

      text = text.toLowerCase();

      if(text.includes('reklam')) return true;
      if(text.includes('sponsor')) return true;
      if(text.includes('sponsored')) return true;
      if(text.includes('ad ')) return true;
      if(text.includes('ads')) return true;

      let href = '';
      let a = el.closest('a');
      if(a) href = (a.href || '').toLowerCase();

      if(href.includes('/aclk')) return true;
      if(href.includes('googleadservices')) return true;
      if(href.includes('doubleclick')) return true;
      if(href.includes('/shopping/')) return true;

      return false;
    }}

    let items = Array.from(document.querySelectorAll(
      'a[jsname], div[data-ri], div.isv-r, div[data-ved]'
    ));

    items = items.filter(el => {{
      if(isBadElement(el)) return false;

      let img = el.querySelector('img');
      if(!img) return false;

      let src = img.currentSrc || img.src || '';
      let w = img.naturalWidth || img.width || 0;
      let h = img.naturalHeight || img.height || 0;

      if(!src) return false;
      if(src.startsWith('data:')) return false;
      if(src.includes('googleads')) return false;
      if(src.includes('doubleclick')) return false;

      return w >= 90 && h >= 90;
    }});

    if(items.length === 0) {{
      items = Array.from(document.images)
        .filter(img => {{
          if(isBadElement(img)) return false;

          let src = img.currentSrc || img.src || '';
          let w = img.naturalWidth || img.width || 0;
          let h = img.naturalHeight || img.height || 0;

          if(!src) return false;
          if(src.startsWith('data:')) return false;
          if(src.includes('googleads')) return false;
          if(src.includes('doubleclick')) return false;

          return w >= 90 && h >= 90;
        }});
    }}

    if(items.length === 0) return false;

    let idx = Math.min({i}, items.length - 1);
    let el = items[idx];

    el.scrollIntoView({{behavior:'instant', block:'center'}});

    let clickable = el.closest('a') || el;
    clickable.click();

    return true;
  }} catch(e) {{
    return false;
  }}
}})();";

                // ExecuteScriptAsync returns the script result as JSON, so a failed click reads as
                // "false". That attempt is skipped and the next index is tried without waiting.
                string clickResult = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(clickScript);
                if (clickResult == null || clickResult.ToLower().Contains("false"))
                {
                    continue;
                }

                // rnd.Next excludes its upper bound, so the wait is 4500 to 7499 ms.
                await Task.Delay(rnd.Next(4500, 7500));

                // Inside the verbatim string, "" produces one quote character in the JavaScript.
                // The script searches the dialog if one exists, otherwise the whole page. It
                // returns the largest http image of at least 300x300 that is not from the listed
                // thumbnail or ad hosts, or null.
                string getImageScript = @"
(function() {
  try {
    function isValid(src){
      if(!src) return false;
      src = String(src);

      if(!src.startsWith('http')) return false;
      if(src.startsWith('data:')) return false;
      if(src.startsWith('blob:')) return false;

      if(src.includes('gstatic.com')) return false;
      if(src.includes('encrypted-tbn')) return false;
      if(src.includes('googleads')) return false;
      if(src.includes('doubleclick')) return false;
      if(src.includes('googleadservices')) return false;
      if(src.includes('/aclk')) return false;

      return true;
    }

    let area = document.querySelector('[role=""dialog""]') || document;

    let imgs = Array.from(area.querySelectorAll(
      'img.n3VNCb, img.sFlh5c, img.YQ4gaf, img.iPVvYb, img'
    ));

    let best = null;
    let bestArea = 0;

    for(let img of imgs){
      let src = img.currentSrc || img.src || '';
      let w = img.naturalWidth || img.width || 0;
      let h = img.naturalHeight || img.height || 0;

      if(!isValid(src)) continue;
      if(w < 300 || h < 300) continue;

      let a = w * h;

      if(a > bestArea){
        bestArea = a;
        best = src;
      }
    }

    return best;
  } catch(e){
    return null;
  }
})();";

                string imageUrl = null;

                // Twelve reads 500 ms apart give the full image about 6 seconds to load on each
                // attempt.
                for (int t = 0; t < 12; t++)
                {
                    await Task.Delay(500);

                    string result = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(getImageScript);
                    try
                    {
                        // A JSON string comes back quoted and a missing result comes back as
                        // "null", so deserializing to string unquotes it or yields null.
                        // Unparsable output is treated as null.
                        imageUrl = JsonConvert.DeserializeObject<string>(result);
                    }
                    catch
                    {
                        imageUrl = null;
                    }

                    if (!string.IsNullOrWhiteSpace(imageUrl))
                        return imageUrl;
                }
            }

            return null;
        }

        /// <summary>
        /// Yandex variant with up to 10 attempts. Each attempt clicks the i-th result link, or the
        /// i-th image of at least 90 pixels when there are none, then waits 2.2 to 5.2 seconds. It
        /// reads the viewer once per attempt, unlike the Google loop's repeated polling.
        /// </summary>
        private async Task<string> TryExtractFromYandexAsync()
        {
            if (webViewResimRobot?.CoreWebView2 == null) return null;

            string imageUrl = null;
            int maxTry = 10;

            for (int i = 0; i < maxTry; i++)
            {
                Log($"Yandex deneme #{i + 1}");

                string clickScript = $@"
(function(){{
  try {{
    let items = Array.from(document.querySelectorAll('.serp-item, .serp-item__link, a.serp-item__link'));
    if(items.length === 0) {{
      let imgs = Array.from(document.images).filter(x => x.width>=90 && x.height>=90);
      if(imgs.length===0) return false;
      let idx = Math.min({i}, imgs.length-1);
      imgs[idx].scrollIntoView({{behavior:'instant', block:'center'}});
      imgs[idx].click();
      return true;
    }}

    let idx = Math.min({i}, items.length-1);
    let el = items[idx];

    let a = el.closest('a.serp-item__link') || el.querySelector('a.serp-item__link') || el;
    a.scrollIntoView({{behavior:'instant', block:'center'}});
    a.click();
    return true;
  }} catch(e) {{
    return false;
  }}
}})();";

                string clickResult = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(clickScript);
                // Unlike the Google loop, a null script result is not treated as a failed click.
                if (clickResult != null && clickResult.Contains("false")) continue;

                await RandomDelayAsync(2200, 5200);

                // A detected captcha only adds a log line and a longer wait, and the attempt still
                // goes on to read the viewer.
                if (await IsBotOrCaptchaPageAsync())
                {
                    Log("Yandex captcha/robot çıktı ⚠️");
                    await RandomDelayAsync(2200, 4000);
                }

                // The script first takes the first http image of at least 250x250 from the known
                // viewer selectors. Otherwise it takes the largest such image in the dialog, the
                // modal or the page, skipping URLs that mention favicon, sprite or logo.
                string getViewerScript = @"
(function(){
  try{
    const candidates = [
      'img.MMImage-Origin',
      '.MMImage-Origin img',
      'img.ImageViewer-Image',
      '.ImageViewer img',
      '.Modal img.Image',
      '[role=""dialog""] img',
      '.MediaViewer img'
    ];

    for(const sel of candidates){
      const el = document.querySelector(sel);
      if(!el) continue;

      const src = el.currentSrc || el.src || '';
      const w = el.naturalWidth || el.width || 0;
      const h = el.naturalHeight || el.height || 0;

      if(src && src.startsWith('http') && w >= 250 && h >= 250){
        return src;
      }
    }

    let dialog = document.querySelector('[role=""dialog""]') 
              || document.querySelector('.Modal') 
              || document;

    let imgs = Array.from(dialog.querySelectorAll('img'));
    let best=null, bestArea=0;

    for(let img of imgs){
      let src = img.currentSrc || img.src || '';
      if(!src || !src.startsWith('http')) continue;
      if(src.startsWith('data:')) continue;
      if(/favicon|sprite|logo/i.test(src)) continue;

      let w = img.naturalWidth || img.width || 0;
      let h = img.naturalHeight || img.height || 0;

      if(w < 250 || h < 250) continue;

      let area = w*h;
      if(area > bestArea){
        bestArea = area;
        best = src;
      }
    }

    return best ? best : null;
  }catch(e){
    return null;
  }
})();";

                string res = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(getViewerScript);
                try
                {
                    imageUrl = JsonConvert.DeserializeObject<string>(res);
                }
                catch
                {
                    imageUrl = null;
                }

                // After the loop, imageUrl holds whatever the last read produced, which can be
                // null.
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    break;
                }

                // This wait happens only between attempts that found nothing.
                await RandomDelayAsync(2900, 4800);
            }

            return imageUrl;
        }

        /// <summary>
        /// Bing variant with the same structure and 10 attempts, but shorter waits. When no large
        /// image is visible, the reader falls back to the link data on the result tile.
        /// </summary>
        private async Task<string> TryExtractFromBingAsync()
        {
            if (webViewResimRobot?.CoreWebView2 == null) return null;

            string imageUrl = null;
            int maxTry = 10;

            for (int i = 0; i < maxTry; i++)
            {
                Log($"Bing deneme #{i + 1}");

                string clickScript = $@"
(function(){{
  try{{
    let items = Array.from(document.querySelectorAll('a.iusc, .iusc'));
    if(items.length === 0) {{
      let imgs = Array.from(document.images).filter(x => x.width>=90 && x.height>=90);
      if(imgs.length===0) return false;
      let idx = Math.min({i}, imgs.length-1);
      imgs[idx].scrollIntoView({{behavior:'instant', block:'center'}});
      imgs[idx].click();
      return true;
    }}

    let idx = Math.min({i}, items.length-1);
    let el = items[idx];
    el.scrollIntoView({{behavior:'instant', block:'center'}});

    if(el.click) el.click();
    return true;
  }}catch(e){{ return false; }}
}})();";

                string clickResult = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(clickScript);
                if (clickResult != null && clickResult.Contains("false")) continue;

                await RandomDelayAsync(1800, 3600);

                if (await IsBotOrCaptchaPageAsync())
                {
                    Log("Bing captcha/robot çıktı ⚠️");
                    await RandomDelayAsync(1000, 1800);
                }

                // The script skips th.bing.com thumbnails and data: URLs and needs at least
                // 350x350. As a fallback it parses the JSON in the m attribute of the selected, or
                // else the first, a.iusc and returns its http murl, which needs no loaded image.
                string getScript = @"
(function(){
  try{
    const candidates = [
      'img.nofocus',
      'img.mimg',
      '.imgContainer img',
      '[role=""dialog""] img',
      '.b_overlay img',
      '.b_modal img'
    ];

    for(const sel of candidates){
      const els = Array.from(document.querySelectorAll(sel));
      for(const el of els){
        const src = el.currentSrc || el.src || '';
        const w = el.naturalWidth || el.width || 0;
        const h = el.naturalHeight || el.height || 0;
        if(!src || !src.startsWith('http')) continue;
        if(src.includes('th.bing.com')) continue;
        if(src.startsWith('data:')) continue;
        if(w >= 350 && h >= 350) return src;
      }
    }

    let chosen = document.querySelector('a.iusc[aria-selected=""true""]') 
              || document.querySelector('a.iusc') 
              || document.querySelector('.iusc');

    if(chosen){
      let m = chosen.getAttribute('m');
      if(m){
        try{
          let obj = JSON.parse(m);
          if(obj && obj.murl && typeof obj.murl === 'string' && obj.murl.startsWith('http')){
            return obj.murl;
          }
        }catch(e){}
      }
    }

    return null;
  }catch(e){
    return null;
  }
})();";

                string res = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(getScript);
                try
                {
                    imageUrl = JsonConvert.DeserializeObject<string>(res);
                }
                catch
                {
                    imageUrl = null;
                }

                if (!string.IsNullOrWhiteSpace(imageUrl))
                {
                    break;
                }

                await RandomDelayAsync(600, 1200);
            }

            return imageUrl;
        }

        /// <summary>
        /// Returns true when the page title or body text contains any of the listed phrases, or
        /// when a captcha iframe or element is present. Broad words like "sorry" or "robot" can
        /// match ordinary pages, so true only means the page looks like a check. A missing web view
        /// or a script failure returns false.
        /// </summary>
        private async Task<bool> IsBotOrCaptchaPageAsync()
        {
            if (webViewResimRobot?.CoreWebView2 == null) return false;

            string script = @"
(function(){
  try{
    const t = (document.title || '').toLowerCase();
    const b = (document.body && document.body.innerText ? document.body.innerText : '').toLowerCase();

    const hit =
      t.includes('captcha') || t.includes('robot') || t.includes('unusual traffic') ||
      b.includes('captcha') || b.includes('robot') || b.includes('unusual traffic') ||
      b.includes('to continue') || b.includes('sorry') ||
      b.includes('ben robot değilim') || b.includes('doğrulama') || b.includes('güvenlik kontrolü');

    const hasRecaptcha =
      document.querySelector('iframe[src*=""recaptcha""]') ||
      document.querySelector('[id*=""captcha""], [class*=""captcha""], [name*=""captcha""]');

    return !!(hit || hasRecaptcha);
  }catch(e){
    return false;
  }
})();";

            string res = await webViewResimRobot.CoreWebView2.ExecuteScriptAsync(script);
            try
            {
                // The script yields "true" or "false". Any output that does not parse as a bool
                // returns false.
                return JsonConvert.DeserializeObject<bool>(res);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads, checks, converts and uploads the image found for barcode. It returns true
        /// only after an FTP upload succeeds, which also sets lastUploadedPublicUrl to
        /// PUBLIC_BASE_URL plus "&lt;barcode&gt;.jpg". Every failing stage logs and returns false
        /// without throwing.
        /// </summary>
        private async Task<bool> UploadFoundImageToFtpAsync(string barcode, string imageUrl)
        {
            if (string.IsNullOrWhiteSpace(barcode) || string.IsNullOrWhiteSpace(imageUrl))
                return false;

            // 1) URL HTTP ile indir
            Log("İndiriliyor HTTP...");
            byte[] downloaded;
            string contentType;

            try
            {
                var result = await DownloadImageBytesSafeAsync(imageUrl);
                downloaded = result.bytes;
                contentType = result.contentType;

                // Anything under 500 bytes is treated as no usable image.
                if (downloaded == null || downloaded.Length < 500)
                {
                    Log("HTTP: İndirilen veri boş/çok küçük.");
                    return false;
                }

                // The Content-Type must start with image/, ignoring case. A missing header is
                // rejected.
                if (string.IsNullOrWhiteSpace(contentType) ||
                    !contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                {
                    Log("HTTP: Bu bir resim değil. Content-Type = " + (contentType ?? "null"));
                    return false;
                }

                // The bytes are sniffed because the header and the content can disagree. WebP,
                // AVIF, unknown data and data too short to classify are all rejected before
                // conversion.
                string fmt = DetectImageFormat(downloaded);
                Log("FORMAT => " + (fmt ?? "null"));

                if (fmt == null || fmt == "webp" || fmt == "avif" || fmt == "unknown")
                {
                    Log("Bu format System.Drawing ile çevrilemez. SKIP ❌");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log("HTTP indirme hata: " + ex.Message);
                return false;
            }
            // 2) JPG'e çevir
            Log("JPG'e dönüştürülüyor...");
            byte[] jpgBytes;

            try
            {
                // Quality 72, with the longer side capped at 1200 pixels.
                jpgBytes = ConvertToJpeg_SystemDrawing(downloaded, 72, 1200);

                if (jpgBytes == null || jpgBytes.Length < 500)
                {
                    Log("JPG üretilemedi.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log("JPG dönüşüm hata: " + ex.Message);
                return false;
            }

            // The barcode is used unchanged as the file name.
            string fileNameFinal = barcode + ".jpg";

            // 3) FTP'ye jpg yükle (tüm dizinleri dene)
            foreach (var dir in FTP_DIR_CANDIDATES)
            {
                // Directories are tried in FTP_DIR_CANDIDATES order, and the first accepted upload
                // ends the loop. Each failure is logged by TryFtpUploadAsync before the next
                // directory is tried.
                string ftpUrlFinal = $"ftp://{FTP_HOST}:{FTP_PORT}/{dir}/{fileNameFinal}";
                Log("FTP dene => " + ftpUrlFinal);

                bool okFinal = await TryFtpUploadAsync(ftpUrlFinal, FTP_USER, FTP_PASS, jpgBytes);
                if (okFinal)
                {
                    lastUploadedPublicUrl = PUBLIC_BASE_URL + fileNameFinal;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends a GET that asks for images and carries a Google referrer. ResponseHeadersRead lets
        /// the status be checked before the body is read fully into memory. A non-success status
        /// throws with its code and reason. The returned media type has no parameters and may be
        /// null.
        /// </summary>
        private async Task<(byte[] bytes, string contentType)> DownloadImageBytesSafeAsync(string url)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Get, url))
            {
                req.Headers.TryAddWithoutValidation("Accept",
                    "image/jpeg,image/png,image/gif,image/*;q=0.8,*/*;q=0.5");

                // A failure while setting Referrer does not stop the request.
                try { req.Headers.Referrer = new Uri("https://www.google.com/"); } catch { }

                using (var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!resp.IsSuccessStatusCode)
                        throw new Exception($"HTTP {(int)resp.StatusCode} {resp.ReasonPhrase}");

                    string ct = resp.Content?.Headers?.ContentType?.MediaType;
                    byte[] data = await resp.Content.ReadAsByteArrayAsync();
                    return (data, ct);
                }
            }
        }

        private async Task<bool> TryFtpUploadAsync(string ftpUrl, string user, string pass, byte[] data)
        {
            try
            {
                // Uploads to the full ftpUrl in binary, passive mode with 30-second timeouts. Any
                // exception is logged and becomes false, so the caller can move on to the next
                // directory.
                var req = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(ftpUrl);
                req.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
                req.Credentials = new System.Net.NetworkCredential(user, pass);
                req.UseBinary = true;
                req.UsePassive = true;
                req.KeepAlive = false;
                req.Timeout = 30000;
                req.ReadWriteTimeout = 30000;

                using (var reqStream = await req.GetRequestStreamAsync())
                {
                    await reqStream.WriteAsync(data, 0, data.Length);
                }

                // Getting the response completes the transfer, and reaching this point without an
                // exception counts as success.
                using (var resp = await req.GetResponseAsync())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log("FTP hata: " + ex.Message);
                return false;
            }
        }

        private string DetectImageFormat(byte[] bytes)
        {
            // Fewer than 12 bytes returns null, which the caller rejects.
            if (bytes == null || bytes.Length < 12) return null;

            // Each check compares the leading bytes with a format's known signature. The first
            // match wins, in the order written.
            if (bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF) return "jpeg";
            if (bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47) return "png";
            if (bytes[0] == 0x47 && bytes[1] == 0x49 && bytes[2] == 0x46) return "gif";
            if (bytes[0] == 0x42 && bytes[1] == 0x4D) return "bmp";

            if (bytes[0] == 0x52 && bytes[1] == 0x49 && bytes[2] == 0x46 && bytes[3] == 0x46 &&
                bytes[8] == 0x57 && bytes[9] == 0x45 && bytes[10] == 0x42 && bytes[11] == 0x50)
                return "webp";

            if (bytes.Length >= 12 &&
                bytes[4] == 0x66 && bytes[5] == 0x74 && bytes[6] == 0x79 && bytes[7] == 0x70)
            {
                // The four bytes at offset 8 are read as ASCII, and "avif" or "avis" both count as
                // AVIF. Any other data falls through to "unknown".
                string brand = System.Text.Encoding.ASCII.GetString(bytes, 8, 4);
                if (brand == "avif" || brand == "avis") return "avif";
            }

            return "unknown";
        }

        internal static byte[] ConvertToJpeg_SystemDrawing(byte[] input, long quality, int maxDim)
        {
            // The two flags of Image.FromStream turn on embedded color management and turn off
            // image data validation.
            using (var inputStream = new MemoryStream(input))
            using (var source = Image.FromStream(inputStream, true, false))
            {
                Image toSave = source;
                Bitmap resized = null;
                try
                {
                    int width = source.Width;
                    int height = source.Height;

                    // The image is scaled down, keeping its aspect ratio, when either side exceeds
                    // maxDim, and a maxDim of 0 or less disables this. Example: 3000x2000 with
                    // 1200 gives a scale of min(0.4, 0.6) = 0.4, so 1200x800. Math.Max keeps a
                    // very thin image from getting a zero side: 5000x2 becomes 1200x1.
                    if (maxDim > 0 && (width > maxDim || height > maxDim))
                    {
                        double scale = Math.Min((double)maxDim / width, (double)maxDim / height);
                        int newWidth = Math.Max(1, (int)(width * scale));
                        int newHeight = Math.Max(1, (int)(height * scale));

                        // A 24-bit RGB bitmap has no alpha channel, which JPEG cannot store
                        // anyway.
                        resized = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        using (var g = Graphics.FromImage(resized))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                            g.DrawImage(source, 0, 0, newWidth, newHeight);
                        }
                        toSave = resized;
                    }

                    // Without a matching codec the image is saved with the default JPEG settings,
                    // so quality applies only when a codec is found.
                    var jpegCodec = GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);
                    using (var outputStream = new MemoryStream())
                    {
                        if (jpegCodec == null)
                        {
                            toSave.Save(outputStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            return outputStream.ToArray();
                        }

                        var encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                        encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                        toSave.Save(outputStream, jpegCodec, encoderParams);
                        return outputStream.ToArray();
                    }
                }
                finally
                {
                    // Only the resized copy is disposed here. toSave may point to source, which
                    // the using block disposes.
                    resized?.Dispose();
                }
            }
        }

        private static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            // Returns the first entry from ImageCodecInfo.GetImageDecoders whose FormatID equals
            // the format's Guid, or null.
            var codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
            foreach (var c in codecs)
                if (c.FormatID == format.Guid) return c;
            return null;
        }

        /// <summary>
        /// Reads Bitis from the dbo.Sabit row with Id 1 and shows it as dd.MM.yyyy in LisansLabel.
        /// A missing row or a NULL value clears the label, and errors are shown in a message box.
        /// </summary>
        private async Task LisansBilgisiGetirAsync()
        {
            try
            {
                using (SqlConnection con = new SqlConnection(BuildSqlConnectionString(null)))
                using (SqlCommand cmd = new SqlCommand(@"
SELECT TOP 1 Bitis
FROM dbo.Sabit
WHERE Id = 1", con))
                {
                    await con.OpenAsync();

                    object sonuc = await cmd.ExecuteScalarAsync();

                    if (sonuc != null && sonuc != DBNull.Value)
                    {
                        DateTime bitisTarihi = Convert.ToDateTime(sonuc);

                        LisansLabel.Text = bitisTarihi.ToString("dd.MM.yyyy");
                       
                    }
                    else
                    {
                        LisansLabel.Text = "";
                       
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Lisans bilgisi alınamadı: " + ex.Message);
            }
        }

        private string DomainTemizle(string domain)
        {
            if (string.IsNullOrWhiteSpace(domain))
                return "";

            domain = domain.Trim();
            domain = domain.Replace("https://", "");
            domain = domain.Replace("http://", "");
            domain = domain.Trim('/');

            return domain;
        }

        private void buttonBannerDegis_Click(object sender, EventArgs e)
        {
            // Passes the current, trimmed text-box values straight to BannerDegisForm and shows it
            // modally.
            BannerDegisForm form = new BannerDegisForm(
                textBoxSERVERip.Text.Trim(),
                textBoxFTPkullanici.Text.Trim(),
                textBoxFTPsifre.Text.Trim(),
                textBoxDomain.Text.Trim()
            );

            form.ShowDialog();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            using (ColorDialog renkSecici = new ColorDialog())
            {
                // Cancelling leaves the color and the settings unchanged.
                if (renkSecici.ShowDialog() != DialogResult.OK)
                    return;

                // ColorTranslator.ToHtml stores a known color by name, such as "Red", and any
                // other color as "#RRGGBB".
                uygulamaRengi = ColorTranslator.ToHtml(renkSecici.Color);
                UygulamaRenginiUygula(renkSecici.Color);
                AyarlariKaydet(false, false);
            }
        }

        private void UygulamaRenginiUygula(Color renk)
        {
            foreach (TabPage sayfa in tabControl1.TabPages)
            {
                // With UseVisualStyleBackColor left true, the visual style would paint over
                // BackColor.
                sayfa.UseVisualStyleBackColor = false;
                sayfa.BackColor = renk;
            }
        }

        /// <summary>
        /// Uploads the chosen file, read fully into memory, to httpdocs/uploads/markaresimleri/
        /// under its original file name. Any failure, including a read or FTP error, is shown in a
        /// message box.
        /// </summary>
        private async void button6_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dosyaSecici = new OpenFileDialog())
            {
                dosyaSecici.Filter = "Resim Dosyaları|*.jpg;*.jpeg;*.png;*.gif;*.bmp";

                if (dosyaSecici.ShowDialog() != DialogResult.OK)
                    return;

                try
                {
                    string dosyaAdi = Path.GetFileName(dosyaSecici.FileName);

                    await FtpYukleAsync(textBoxSERVERip.Text, textBoxFTPkullanici.Text.Trim(), textBoxFTPsifre.Text.Trim(),
                        "httpdocs/uploads/markaresimleri/" + dosyaAdi, File.ReadAllBytes(dosyaSecici.FileName));

                    MessageBox.Show("Marka resmi yüklendi: " + dosyaAdi);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Marka resmi FTP yükleme hatası: " + ex.Message);
                }
            }
        }

        // UploadKullaniciBarkodToFtp gibi: sunucu ftp:// ile, pasif ve ikili kipte yükler.
        internal static async Task FtpYukleAsync(string sunucu, string kullanici, string sifre, string uzakYol, byte[] veri)
        {
            string host = (sunucu ?? "").Trim();

            if (!host.StartsWith("ftp://"))
                host = "ftp://" + host;

            host = host.TrimEnd('/');

            var request = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(host + "/" + uzakYol);
            request.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new System.Net.NetworkCredential(kullanici, sifre);
            request.UseBinary = true;
            request.UsePassive = true;
            request.KeepAlive = false;
            // Unlike TryFtpUploadAsync, this method sets no timeouts and lets every exception
            // reach the caller.
            request.ContentLength = veri.Length;

            using (Stream stream = await request.GetRequestStreamAsync())
            {
                await stream.WriteAsync(veri, 0, veri.Length);
            }

            // Awaiting the response completes the upload, and server errors surface here as
            // exceptions. The response itself is only disposed.
            using (var response = await request.GetResponseAsync())
            {
            }
        }
    }
}

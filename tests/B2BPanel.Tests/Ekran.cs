// Form1'i programın açtığı gibi açar, kontrollerini adıyla bulur, olaylarını kontrolün kendi
// On… yöntemiyle tetikler. Mono'da MessageBox ve ortak diyaloglar birer Form'dur: açık formlara
// bakan bir zamanlayıcı metinlerini okur ve onları kapatır (sorulana Cevap verilir). Diyalog ve
// pencere işleyicileri zamanlayıcının dışında çalışır: Mono, Tick sürerken zamanlayıcıyı yeniden tetiklemez.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace B2BPanel.Tests
{
    internal sealed class Ekran : IDisposable
    {
        private const BindingFlags Gizli = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Every 30 ms Kapat looks for newly opened message boxes and dialogs.
        /// </summary>
        private readonly System.Windows.Forms.Timer zamanlayici = new System.Windows.Forms.Timer { Interval = 30 };
        public readonly List<string> Mesajlar = new List<string>();
        /// <summary>
        /// Kapat clicks the button whose text equals this value's name, or the first button if none
        /// matches.
        /// </summary>
        public DialogResult Cevap = DialogResult.Yes;
        /// <summary>Açılan bir dosya/renk diyaloğunu (CommonDialog) işler.</summary>
        public Action<CommonDialog, Form> Diyalog;
        /// <summary>Açılan başka bir pencereyi (ör. ShowDialog ile açılan) işler.</summary>
        public Action<Form> Pencere;
        public Form1 Form;
        /// <summary>
        /// Index of the next message Mesaj returns. Each message is returned once, in order.
        /// </summary>
        private int okunan;

        // Ortam, Form1'in ayar klasörünü okumasından önce kurulur: testler kullanıcının ayar dosyasına dokunmaz.
        static Ekran() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Ortam).TypeHandle);

        public Ekran()
        {
            zamanlayici.Tick += (s, e) => Kapat();
            zamanlayici.Start();
        }

        /// <summary>Ayar dosyasını yazar (db null ise siler), Form1'i açar ve Form1_Load bitene kadar bekler.</summary>
        public Form1 Ac(string db, Action<ProgramAyar> ayarla = null)
        {
            var ayar = new ProgramAyar
            {
                FirmaDomain = "magaza.test",
                Domain2 = "magaza.test",
                DbAdi = db,
                SonBugunIslenenTarih = DateTime.Today,
                FTPKullanici = Ortam.FtpKullanici,
                FTPSifre = Ortam.FtpSifre,
                ServerIp = "127.0.0.1"
            };
            // Runs before the file is written, so a test can change any setting first.
            ayarla?.Invoke(ayar);
            // File.Delete throws when the folder is missing, so the folder is needed for deleting
            // as well as writing.
            Directory.CreateDirectory(Form1.ayarKlasoru);
            if (db == null)
                File.Delete(Form1.ayarDosyasi); // ilk kurulum: ayar dosyası yok
            else
                File.WriteAllText(Form1.ayarDosyasi, JsonConvert.SerializeObject(ayar));
            return Baslat();
        }

        /// <summary>Form1'i ayar dosyasına dokunmadan açar (programın yeniden başlaması).</summary>
        public Form1 Baslat()
        {
            Form = new Form1();
            Form.Show();
            try
            {
                // Load has ended once it logs either the started or the skipped tracking line.
                Bekle(() => Log.Contains("ürün takibi otomatik başladı") || Log.Contains("Bugün takip başlatılmadı"));
            }
            catch (TimeoutException)
            {
                // Adds the log and messages to the error to show where Load stopped.
                throw new TimeoutException("Form1 yüklenmedi. Log: " + Log + " Mesajlar: " + string.Join(" | ", Mesajlar));
            }
            return Form;
        }

        public string Log => Al<RichTextBox>("richTextBoxLOG").Text;

        public T Al<T>(string ad) => Al<T>(Form, ad);

        public static T Al<T>(object nesne, string ad)
        {
            // Walks base types because GetField does not return private fields declared in a base
            // class.
            for (Type t = nesne.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(ad, Gizli);
                if (f != null) return (T)f.GetValue(nesne);
            }
            throw new MissingFieldException(nesne.GetType().Name, ad);
        }

        /// <summary>Kontrolün korumalı On… yöntemini çağırır: olay, programın bağladığı işleyiciye gider.</summary>
        public static void Tetikle(object kontrol, string yontem, EventArgs e)
        {
            for (Type t = kontrol.GetType(); t != null; t = t.BaseType)
            {
                // Matches on the exact runtime type of e, so a KeyEventArgs finds
                // OnKeyDown(KeyEventArgs).
                MethodInfo m = t.GetMethod(yontem, Gizli, null, new[] { e.GetType() }, null);
                if (m != null) { m.Invoke(kontrol, new object[] { e }); return; }
            }
            throw new MissingMethodException(kontrol.GetType().Name, yontem);
        }

        /// <summary>Düğmenin Click olayını tetikler (sekmesi seçili olmasa da, gizli olsa da).</summary>
        public void Tikla(string buton) => Tetikle(Al<Button>(buton), "OnClick", EventArgs.Empty);

        /// <summary>Okunmamış ilk mesaj kutusunun metni; yoksa çıkana kadar bekler.</summary>
        public string Mesaj(int ms = 30000)
        {
            Bekle(() => Mesajlar.Count > okunan, ms);
            return Mesajlar[okunan++];
        }

        public static void Bekle(Func<bool> kosul, int ms = 30000)
        {
            var zaman = Stopwatch.StartNew();
            // DoEvents lets timer ticks, queued handlers and WebView events run while waiting.
            // Sleep avoids spinning.
            while (!kosul())
            {
                if (zaman.ElapsedMilliseconds > ms)
                    throw new TimeoutException("Beklenen durum oluşmadı.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Bir süre mesaj döngüsünü çalıştırır (beklenmeyen bir şey olmadığını görmek için).</summary>
        public static void Dondur(int ms)
        {
            var zaman = Stopwatch.StartNew();
            // The timeout is longer than ms, so Bekle ends by the condition and not by throwing.
            Bekle(() => zaman.ElapsedMilliseconds >= ms, ms + 1000);
        }

        private void Kapat()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                // The Tag mark stops a form that is still open on the next tick from being handled
                // twice.
                if (!f.Visible || f is Form1 || Equals(f.Tag, "okundu"))
                    continue;
                string tur = f.GetType().Name;
                if (tur == "MessageBoxForm")
                {
                    f.Tag = "okundu";
                    Mesajlar.Add(Al<string>(f, "msgbox_text"));
                    Button[] butonlar = Al<Button[]>(f, "buttons");
                    (butonlar.FirstOrDefault(x => x?.Text == Cevap.ToString()) ?? butonlar[0]).PerformClick();
                }
                else if (tur == "DialogForm" && Diyalog != null)
                {
                    f.Tag = "okundu";
                    // The mark is set before queueing, so ticks that run before the handler skip
                    // this form.
                    f.BeginInvoke(new Action(() => Diyalog(Al<CommonDialog>(f, "owner"), f)));
                }
                else if (tur != "DialogForm" && Pencere != null)
                {
                    f.Tag = "okundu";
                    f.BeginInvoke(new Action(() => Pencere(f)));
                }
            }
        }

        public void Dispose()
        {
            zamanlayici.Stop();
            // Closes leftover forms so the next test starts with none open.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Dispose();
        }
    }
}

// Test ortamı: SQL Server stand-in'i (stubs/SqlServer), gerçek bir FTP sunucusu (Debian'ın
// python3-pyftpdlib paketi, 127.0.0.1:21) ve 127.0.0.1'den resim veren küçük bir HTTP sunucusu.
// Program ayar dosyasını ve B2BPanel'in SqlServer ayarını bu makineye yönlendirir.
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace B2BPanel.Tests
{
    /// <summary>
    /// Shared test environment kept in static state. The static constructor runs once per test
    /// process, on first use of any member, and leaves a SQL server, an FTP server and an HTTP
    /// image server running on loopback. Every test shares these servers, the FTP folder and the
    /// settings file, and the assembly attribute above makes tests run one at a time.
    /// </summary>
    internal static class Ortam
    {
        /// <summary>
        /// The process id in the folder name keeps two test runs on one machine from sharing
        /// databases, FTP files or the settings folder.
        /// </summary>
        public static readonly string Kok = Path.Combine(Path.GetTempPath(), "b2bpanel-test-" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// Root folder the FTP server serves. Files the program uploads land on disk under it, so
        /// tests read them back with FtpDosyasi instead of over FTP.
        /// </summary>
        public static readonly string FtpKok = Path.Combine(Kok, "ftp");
        public const string FtpKullanici = "b2b";
        public const string FtpSifre = "ftpsifre";
        /// <summary>
        /// Assigned in the static constructor once the HTTP listener has a port. The server answers
        /// every path with Png, so the file name in the address only has to look like an image.
        /// </summary>
        public static readonly string ResimAdresi;
        /// <summary>
        /// Static field initializers run before the static constructor body, so Png already exists
        /// when the HTTP thread starts serving it.
        /// </summary>
        public static readonly byte[] Png = OrnekPng();
        private static readonly int sqlPort;
        /// <summary>
        /// Only changed through Interlocked.Increment in YeniVeritabani.
        /// </summary>
        private static int dbSayac;

        static Ortam()
        {
            // Ayar dosyası (LocalApplicationData/B2BPanel) ve robotun HTTP trafiği bu makinede kalsın.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Kok, "veri"));
            // Proxy-aware HTTP clients send outside requests to a local port, while no_proxy keeps
            // loopback direct so ResimAdresi still loads.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");

            string depo = DepoKoku();
            // Baslat returns only after the server prints its ready line, so the setting written
            // below points at a server that is already accepting connections.
            sqlPort = BosPort();
            Baslat($"dotnet \"{Path.Combine(depo, "stubs/SqlServer/bin/Release/net10.0/SqlServer.dll")}\" --port {sqlPort} --data \"{Path.Combine(Kok, "sql")}\"", "Listening on");

            // Creates the four upload folders under httpdocs/uploads before the server starts
            // serving FtpKok.
            foreach (string klasor in new[] { "kullaniciqr", "urunresimleri", "markaresimleri", "banner" })
                Directory.CreateDirectory(Path.Combine(FtpKok, "httpdocs/uploads", klasor));
            // No ready line is read for this server and its output is discarded, so PortuBekle
            // polls port 21 instead; -w grants write access so the program can upload.
            Baslat($"/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -d \"{FtpKok}\" -u {FtpKullanici} -P {FtpSifre}", null);
            PortuBekle(21);

            // Test sunucusu yapılandırmayı çoktan okumuştur ve Mono'da RefreshSection önbelleği yenilemez:
            // programın okuduğu appSettings bölümündeki "SqlServer" yerinde değişir.
            _ = ConfigurationManager.AppSettings["SqlServer"];
            // configSystem and cfg are non-public runtime fields. If either is absent, GetField
            // returns null, the type initializer fails and with it every test that touches Ortam.
            object sistem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var yapilandirma = (Configuration)sistem.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sistem);
            var bolum = (AppSettingsSection)yapilandirma.GetSection("appSettings");
            bolum.Settings.Remove("SqlServer");
            bolum.Settings.Add("SqlServer", "127.0.0.1," + sqlPort);

            var dinleyici = new HttpListener();
            int httpPort = BosPort();
            dinleyici.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
            dinleyici.Start();
            ResimAdresi = $"http://127.0.0.1:{httpPort}/resim.png";
            // GetContext blocks until a request arrives, and the loop answers every request,
            // whatever its path, with the same PNG. IsBackground keeps this thread from holding
            // the process open after the tests finish.
            new Thread(() =>
            {
                while (dinleyici.IsListening)
                {
                    var ctx = dinleyici.GetContext();
                    ctx.Response.ContentType = "image/png";
                    ctx.Response.OutputStream.Write(Png, 0, Png.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>src/B2BPanel.sql ile yeni bir veritabanı açar.</summary>
        public static string YeniVeritabani()
        {
            // Names come from an atomic counter: the first call gives test001 and the twelfth
            // gives test012. D3 pads to three digits, and larger numbers simply get longer.
            string ad = "test" + Interlocked.Increment(ref dbSayac).ToString("D3");
            // The database is created from master because it does not exist yet; the schema script
            // then runs as one command inside it.
            Calistir("master", "CREATE DATABASE " + ad);
            Calistir(ad, File.ReadAllText(Path.Combine(DepoKoku(), "src/B2BPanel.sql")));
            return ad;
        }

        /// <summary>
        /// Each helper opens its own connection through Form1.BaglantiCumlesi and disposes it on
        /// return. This one returns the affected row count.
        /// </summary>
        public static int Calistir(string db, string sql, params object[] degerler)
        {
            using (var con = new SqlConnection(Form1.BaglantiCumlesi(db)))
            using (var cmd = Komut(con, sql, degerler))
            {
                con.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row. A SQL NULL comes back as DBNull.Value, which
        /// the tests compare against, and a query with no rows gives null.
        /// </summary>
        public static object Deger(string db, string sql, params object[] degerler)
        {
            using (var con = new SqlConnection(Form1.BaglantiCumlesi(db)))
            using (var cmd = Komut(con, sql, degerler))
            {
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The reader is loaded fully into the table before the connection is disposed, so the
        /// returned rows stay usable.
        /// </summary>
        public static DataTable Tablo(string db, string sql, params object[] degerler)
        {
            using (var con = new SqlConnection(Form1.BaglantiCumlesi(db)))
            using (var cmd = Komut(con, sql, degerler))
            {
                var dt = new DataTable();
                con.Open();
                using (var r = cmd.ExecuteReader())
                    dt.Load(r);
                return dt;
            }
        }

        // Değerler sırayla @p0, @p1 … olur.
        private static SqlCommand Komut(SqlConnection con, string sql, object[] degerler)
        {
            // A null argument becomes DBNull.Value so it is sent as SQL NULL; e.g. UrunEkle with
            // kritik null stores KritikSeviye as NULL.
            var cmd = new SqlCommand(sql, con);
            for (int i = 0; i < degerler.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, degerler[i] ?? DBNull.Value);
            return cmd;
        }

        public static string FtpDosyasi(string yol) => Path.Combine(FtpKok, yol);

        /// <summary>
        /// Builds a 400x300 PNG once. It is both what the HTTP server returns and the file the
        /// image dialog test loads from disk.
        /// </summary>
        private static byte[] OrnekPng()
        {
            using (var bmp = new Bitmap(400, 300))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.SteelBlue);
                g.FillEllipse(Brushes.Orange, 50, 50, 200, 150);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the first folder holding src/B2BPanel.sql.
        /// TrimEnd drops a trailing slash, because GetDirectoryName of a path ending in '/' returns
        /// the same folder and the loop would not climb.
        /// </summary>
        private static string DepoKoku()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "src/B2BPanel.sql")))
                d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }

        /// <summary>
        /// Port 0 makes the OS pick a free loopback port. The listener is stopped right away and
        /// only the number is kept, for the server started afterwards.
        /// </summary>
        private static int BosPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Süreç, test süreci bitince (bash bekçisi) durdurulur.
        private static void Baslat(string komut, string hazirSatiri)
        {
            // The command runs in the background under bash. The bash loop checks every half
            // second, with kill -0, that both this test process and the child are alive; once
            // either is gone the loop ends and the child is killed, so servers do not outlive the
            // test run. Output goes to /dev/null only when no ready line is awaited.
            string betik = $"{komut} {(hazirSatiri == null ? ">/dev/null 2>&1" : "")} & c=$!; while kill -0 {Process.GetCurrentProcess().Id} 2>/dev/null && kill -0 $c 2>/dev/null; do sleep 0.5; done; kill $c 2>/dev/null";
            // Double quotes in the script are escaped because the whole script is passed inside
            // one double-quoted bash -c argument.
            var p = Process.Start(new ProcessStartInfo("bash", "-c \"" + betik.Replace("\"", "\\\"") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = hazirSatiri != null,
            });
            if (hazirSatiri == null)
                return;
            string satir;
            // Reads stdout until a line contains hazirSatiri. A null line means the stream ended,
            // i.e. the server exited before it became ready.
            while ((satir = p.StandardOutput.ReadLine()) != null && !satir.Contains(hazirSatiri))
            {
            }
            if (satir == null)
                throw new Exception(komut + " başlamadı.");
            // Keeps draining stdout after the ready line so the server never blocks on a full
            // pipe.
            new Thread(() => p.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        private static void PortuBekle(int port)
        {
            // Up to 200 connection attempts 50 ms apart, about ten seconds, before giving up.
            for (int i = 0; i < 200; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            throw new Exception("FTP sunucusu başlamadı.");
        }

    }
}

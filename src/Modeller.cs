/*
 * Plain data classes with no behaviour. ProgramAyar holds saved program settings, which
 * ServerResimAraBOT reads from JSON to get the FTP server address, user and password.
 * UrunRobotModel and UrunKategori only carry product and category values.
 */
using System;

namespace B2BPanel
{
    public class ProgramAyar
    {
        public string FirmaDomain { get; set; }
        public string Domain2 { get; set; }
        public string DbAdi { get; set; }
        public int SonTumDbId { get; set; }
        public DateTime SonBugunIslenenTarih { get; set; }
        public int SonBugunIslenenId { get; set; }
        /// <summary>
        /// Before FTP use, these are read with null replaced by an empty string and then trimmed,
        /// so a value missing from the JSON is tolerated.
        /// </summary>
        public string FTPKullanici { get; set; }
        public string FTPSifre { get; set; }
        public string ServerIp { get; set; }
        public string UygulamaRengi { get; set; }
    }

    public class UrunRobotModel
    {
        public int UrunId { get; set; }
        public string UrunBarkod { get; set; }
        public string UrunAdi { get; set; }
        public string ResimUrl { get; set; }
        public DateTime IslemTarih { get; set; }
    }

    public class UrunKategori
    {
        public string Kategori { get; set; }
        public string Alt1 { get; set; }
        public string Alt2 { get; set; }
        public string Alt3 { get; set; }
        public string Alt5 { get; set; }
        public string Alt6 { get; set; }
        public string Alt7 { get; set; }
        public string Alt8 { get; set; }
        public string Alt9 { get; set; }
    }
}

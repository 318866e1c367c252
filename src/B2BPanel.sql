-- B2BPanel: the tables and columns that the program reads and writes (SQL Server).
CREATE TABLE dbo.Kullanici (
    Id int IDENTITY(1,1) PRIMARY KEY,
    AdSoyad nvarchar(100) NULL,
    Telefon nvarchar(30) NULL,
    Eposta nvarchar(100) NULL,
    KullaniciAdi nvarchar(50) NOT NULL,
    Sifre nvarchar(50) NULL,
    Barkod nvarchar(60) NULL,
    Aciklama nvarchar(100) NULL,
    Satis bit NULL,
    Rapor bit NULL,
    Stok bit NULL,
    Odeme bit NULL,
    B2B bit NULL,
    FiyatGuncelle bit NULL,
    UrunGiris bit NULL,
    Ayarlar bit NULL,
    Yedekleme bit NULL,
    SparisOnay bit NULL,
    Gorev1 nvarchar(50) NULL,
    Gorev2 nvarchar(50) NULL,
    Gorev3 nvarchar(50) NULL,
    Gorev4 nvarchar(50) NULL,
    Gorev5 nvarchar(50) NULL,
    Gorev6 nvarchar(50) NULL,
    Sube nvarchar(20) NULL,
    LisansTarihi datetime NULL
);

CREATE TABLE dbo.Urunler (
    UrunId int IDENTITY(1,1) PRIMARY KEY,
    UrunBarkod nvarchar(100) NULL,
    UrunAdi nvarchar(250) NULL,
    ResimUrl nvarchar(max) NULL,
    Grup2 nvarchar(100) NULL,
    Grup3 nvarchar(50) NULL,
    Aciklama nvarchar(max) NULL,
    StokMiktari decimal(18,2) NULL,
    KritikSeviye decimal(18,2) NULL,
    GirisTarihi datetime NULL,
    islemTarih datetime NULL
);

CREATE TABLE dbo.UrunKategori (
    Kategori nvarchar(100) NOT NULL,
    Alt1 nvarchar(100) NULL,
    Alt2 nvarchar(100) NULL,
    Alt3 nvarchar(100) NULL,
    Alt5 nvarchar(max) NULL,
    Alt6 nvarchar(max) NULL,
    Alt7 nvarchar(max) NULL,
    Alt8 nvarchar(max) NULL,
    Alt9 nvarchar(max) NULL
);

CREATE TABLE dbo.Musteriler (
    Id int IDENTITY(1,1) PRIMARY KEY,
    musteriNo nvarchar(50) NULL,
    MusteriAdi nvarchar(150) NULL,
    FirmaAdi nvarchar(150) NULL,
    CepTelefon nvarchar(30) NULL,
    email nvarchar(100) NULL,
    Adres nvarchar(500) NULL,
    sifre nvarchar(100) NULL,
    VergiDairesi nvarchar(100) NULL,
    VergiNumarasi nvarchar(50) NULL,
    FaturaAdres nvarchar(500) NULL,
    Risklimit decimal(18,2) NULL,
    Grup1 nvarchar(100) NULL
);

CREATE TABLE dbo.YardimciBarkod (
    Id int IDENTITY(1,1) PRIMARY KEY,
    KontakBarkod nvarchar(100) NOT NULL,
    YBarkod nvarchar(100) NOT NULL
);

CREATE TABLE dbo.IslemOzetMusHareket (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Tarih datetime NULL,
    Musid nvarchar(50) NULL,
    islemTuru nvarchar(50) NULL,
    Tutar decimal(18,2) NULL,
    Tahsilat decimal(18,2) NULL,
    Kart bit NULL,
    islemNo nvarchar(100) NULL
);

CREATE TABLE dbo.Bilgisayar (
    Id int IDENTITY(1,1) PRIMARY KEY,
    BilgisayarAdi nvarchar(50) NULL,
    BilgisayarGorev nvarchar(50) NULL,
    Aciklama nvarchar(50) NULL,
    YerelBaglanti nvarchar(max) NULL,
    ServerBaglanti nvarchar(max) NULL
);

CREATE TABLE dbo.Sabit (
    Id int NOT NULL PRIMARY KEY,
    Bitis datetime NULL
);

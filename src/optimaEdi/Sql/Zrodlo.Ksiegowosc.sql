-- Source of the accounting import (dsKsiegowosc): elements of the VAT records (their headers are the
-- source database's CDN.VatNag), journal entries DekNag with their elements DekElem.
-- DeN_OObId: the ERP's accounting period; DeN_Dziennik: the source journal symbol (dbo.MapDziennik);
-- DeE_Rozrachunki: id of the ERP settlement that gives the currency when the element names none.
CREATE TABLE CDN.VatElem (
    VaT_VaTID INT IDENTITY(1,1) PRIMARY KEY,
    VaT_VaNID INT NOT NULL,
    VaT_Stawka FLOAT DEFAULT 0,
    VaT_Flaga INT DEFAULT 2,
    VaT_Netto DECIMAL(15,2) DEFAULT 0,
    VaT_VAT DECIMAL(15,2) DEFAULT 0,
    VaT_Kategoria NVARCHAR(50) DEFAULT '',
    VaT_KatOpis NVARCHAR(100) DEFAULT '',
    VaT_RodzajZakupu INT DEFAULT 0,
    VaT_Odliczenia INT DEFAULT 1,
    VaT_WartoscZak DECIMAL(15,2) DEFAULT 0
);
GO
CREATE TABLE CDN.DekNag (
    DeN_DeNId INT IDENTITY(1,1) PRIMARY KEY,
    DeN_OObId INT NOT NULL,
    DeN_Dziennik NVARCHAR(30) NOT NULL,
    DeN_Dokument NVARCHAR(50) DEFAULT '',
    DeN_IdentKsieg NVARCHAR(50) DEFAULT '',
    DeN_DataDok DATETIME,
    DeN_DataOpe DATETIME,
    DeN_DataWys DATETIME,
    DeN_Kategoria NVARCHAR(100) DEFAULT '',
    DeN_Storno INT DEFAULT 0
);
GO
CREATE TABLE CDN.DekElem (
    DeE_DeEId INT IDENTITY(1,1) PRIMARY KEY,
    DeE_DeNId INT NOT NULL,
    DeE_Dokument NVARCHAR(50) DEFAULT '',
    DeE_KontoWn NVARCHAR(50) DEFAULT '',
    DeE_KontoMa NVARCHAR(50) DEFAULT '',
    DeE_Kwota DECIMAL(15,2) DEFAULT 0,
    DeE_Kategoria NVARCHAR(100) DEFAULT '',
    DeE_Waluta NVARCHAR(3) DEFAULT '',
    DeE_KwotaWal DECIMAL(15,2) DEFAULT 0,
    DeE_KursWal DECIMAL(15,4) DEFAULT 0,
    DeE_Rozrachunki INT DEFAULT 0
);
GO

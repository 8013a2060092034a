-- Source of the VAT register import (dsKsi): record headers, their rate lines and payments.
CREATE TABLE dbo.ImpNaglowki (
    VaN_VaNID INT IDENTITY(1,1) PRIMARY KEY,
    VaN_Dokument NVARCHAR(50) DEFAULT '',
    VaN_Typ INT DEFAULT 1,
    VaN_Rejestr NVARCHAR(20) DEFAULT '',
    VaN_DeklRokMies INT DEFAULT 0,
    VaN_DataWys DATETIME,
    VaN_DataZap DATETIME,
    VaN_DataOpe DATETIME,
    VaN_RozliczacVat7 INT DEFAULT 1,
    VaN_RozliczacVatUE INT DEFAULT 0,
    VaN_Finalny INT DEFAULT 0,
    VaN_Export INT DEFAULT 0,
    VaN_Detal INT DEFAULT 0,
    VaN_Kategoria NVARCHAR(50) DEFAULT '',
    VaN_Korekta INT DEFAULT 0,
    VaN_KorektaDo NVARCHAR(50) DEFAULT '',
    VaN_KorektaVAT INT DEFAULT 0,
    VaN_Waluta NVARCHAR(3) DEFAULT '',
    VaN_PodID INT DEFAULT 0,
    VaN_KntNipE NVARCHAR(20) DEFAULT '',
    VaN_KntNipKraj NVARCHAR(2) DEFAULT '',
    VaN_KntNazwa1 NVARCHAR(100) DEFAULT '',
    VaN_KntNazwa2 NVARCHAR(100) DEFAULT '',
    VaN_KntUlica NVARCHAR(100) DEFAULT '',
    VaN_KntNrDomu NVARCHAR(10) DEFAULT '',
    VaN_KntNrLokalu NVARCHAR(10) DEFAULT '',
    VaN_KntKodPocztowy NVARCHAR(10) DEFAULT '',
    VaN_KntMiasto NVARCHAR(50) DEFAULT ''
);
GO
CREATE TABLE dbo.ImpElementy (
    VaT_VaTID INT IDENTITY(1,1) PRIMARY KEY,
    VaT_VaNID INT NOT NULL,
    VaT_Stawka DECIMAL(5,2) DEFAULT 0,
    VaT_Flaga INT DEFAULT 2,
    VaT_Netto DECIMAL(15,2) DEFAULT 0,
    VaT_VAT DECIMAL(15,2) DEFAULT 0,
    VaT_RodzajZakupu INT DEFAULT 0,
    VaT_Odliczenia INT DEFAULT 0,
    VaT_KatOpis NVARCHAR(50) DEFAULT '',
    VaT_Kat2Opis NVARCHAR(50) DEFAULT ''
);
GO
CREATE TABLE dbo.ImpPlatnosci (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    VaNID INT NOT NULL,
    Sposob NVARCHAR(50) DEFAULT '',
    Termin DATETIME
);
GO
-- Source of the cash and bank import (dsKsi.CashOperations); Direction -1 is a payout.
CREATE TABLE dbo.ImpCashOperations (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    CashRegistryCode NVARCHAR(20) DEFAULT '',
    Date DATETIME,
    Direction INT DEFAULT 1,
    Value DECIMAL(15,2) DEFAULT 0,
    Description NVARCHAR(200) DEFAULT '',
    ForSettelment INT DEFAULT 0,
    AccountSymbol NVARCHAR(30) DEFAULT '',
    DocumentNumber NVARCHAR(50) DEFAULT '',
    CustCode NVARCHAR(50) DEFAULT ''
);

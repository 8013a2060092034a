-- Stand-in for the ERP's database: the tables (schema CDN) that the program's SQL and filters name and
-- that the ERP stand-in (stubs/erp/*.cs) keeps its objects in, with the base data a company database has.
-- Laid into the ERP database and into the source database (another database of the same ERP).
CREATE TABLE CDN.Operatorzy (Ope_OpeId INT IDENTITY(1,1) PRIMARY KEY, Ope_Kod NVARCHAR(20), Ope_Nazwa NVARCHAR(50))
GO
CREATE TABLE CDN.Kontrahenci (Knt_KntId INT IDENTITY(1,1) PRIMARY KEY, Knt_Kod NVARCHAR(50) UNIQUE, Knt_Nazwa1 NVARCHAR(100),
    Knt_Nazwa2 NVARCHAR(100), Knt_Nazwa3 NVARCHAR(100), Knt_GLN NVARCHAR(20), Knt_NipKraj NVARCHAR(3), Knt_NIP NVARCHAR(20),
    Knt_NipE NVARCHAR(20), Knt_Nieaktywny INT DEFAULT 0, Knt_RachunekNr NVARCHAR(50), Knt_Telefon1 NVARCHAR(30),
    Knt_Telefon2 NVARCHAR(30), Knt_Email NVARCHAR(100), Knt_Export INT DEFAULT 0, Knt_Finalny INT DEFAULT 0, Knt_Termin INT,
    Knt_Grupa NVARCHAR(50), Knt_FPlId INT, Knt_Ulica NVARCHAR(100), Knt_NrDomu NVARCHAR(20), Knt_NrLokalu NVARCHAR(20),
    Knt_KodPocztowy NVARCHAR(10), Knt_Kraj NVARCHAR(50), Knt_Miasto NVARCHAR(50))
GO
CREATE TABLE CDN.Towary (Twr_TwrId INT IDENTITY(1,1) PRIMARY KEY, Twr_Typ INT DEFAULT 1, Twr_Produkt INT DEFAULT 0,
    Twr_Kod NVARCHAR(50), Twr_Nazwa NVARCHAR(255), Twr_SWW NVARCHAR(20), Twr_EAN NVARCHAR(20), Twr_Stawka DECIMAL(5,2),
    Twr_StawkaZak DECIMAL(5,2), Twr_StawkaVat NVARCHAR(10), Twr_StawkaVatZak NVARCHAR(10), Twr_NumerCeny INT, Twr_JM NVARCHAR(20),
    Twr_KntId INT, Twr_KodDostawcy NVARCHAR(50), Twr_IloscMin DECIMAL(15,4), Twr_IloscMax DECIMAL(15,4),
    Twr_IloscZam DECIMAL(15,4), Twr_TwGGIDNumer INT, Twr_Drobnica INT DEFAULT 0)
GO
CREATE TABLE CDN.TwrEan (TwE_TwEId INT IDENTITY(1,1) PRIMARY KEY, TwE_TwrId INT, TwE_EAN NVARCHAR(20))
GO
CREATE TABLE CDN.DefCeny (DfC_DfCId INT IDENTITY(1,1) PRIMARY KEY, DfC_Nazwa NVARCHAR(30))
GO
CREATE TABLE CDN.TwrCeny (TwC_TwCId INT IDENTITY(1,1) PRIMARY KEY, TwC_TwrId INT, TwC_Typ INT, TwC_Nazwa NVARCHAR(30),
    TwC_WartoscNetto DECIMAL(15,2), TwC_WartoscBrutto DECIMAL(15,2))
GO
CREATE TABLE CDN.TwrGrupy (TwG_GIDNumer INT IDENTITY(1,1) PRIMARY KEY, TwG_Kod NVARCHAR(50), TwG_Nazwa NVARCHAR(100))
GO
-- The groups of each item (ITowar.Grupy).
CREATE TABLE CDN.TwrGrupyTwr (TwG_TwrId INT, TwG_GIDNumer INT, TwG_Kod NVARCHAR(50), TwG_Nazwa NVARCHAR(100))
GO
CREATE TABLE CDN.Magazyny (Mag_MagId INT IDENTITY(1,1) PRIMARY KEY, Mag_Symbol NVARCHAR(20), Mag_Nazwa NVARCHAR(50))
GO
CREATE TABLE CDN.DefDokumentow (DDf_DDfID INT IDENTITY(1,1) PRIMARY KEY, DDf_Symbol NVARCHAR(10), DDf_Klasa INT,
    DDf_Nazwa NVARCHAR(50))
GO
CREATE TABLE CDN.FormyPlatnosci (FPl_FPlId INT IDENTITY(1,1) PRIMARY KEY, FPl_Nazwa NVARCHAR(30), FPl_Typ INT, FPl_Termin INT)
GO
CREATE TABLE CDN.Waluty (WNa_WNaId INT IDENTITY(1,1) PRIMARY KEY, WNa_Symbol NVARCHAR(3), WNa_Nazwa NVARCHAR(30))
GO
CREATE TABLE CDN.Grupy (Gru_GruId INT IDENTITY(1,1) PRIMARY KEY, Gru_Typ INT, Gru_Nazwa NVARCHAR(50), Gru_Opis NVARCHAR(100))
GO
CREATE TABLE CDN.TraNag (TrN_TrNId INT IDENTITY(1,1) PRIMARY KEY, TrN_Rodzaj INT, TrN_TypDokumentu INT, TrN_Korekta INT DEFAULT 0,
    TrN_ZwrId INT, TrN_Anulowany INT DEFAULT 0, TrN_Bufor INT DEFAULT 0, TrN_DDfId INT, TrN_NumerPelny NVARCHAR(50),
    TrN_NumerObcy NVARCHAR(50), TrN_Kategoria NVARCHAR(100), TrN_Opis NVARCHAR(1000), TrN_PodId INT, TrN_PodmiotTyp INT,
    TrN_OdbId INT, TrN_TypNB INT, TrN_Waluta NVARCHAR(3), TrN_KursL DECIMAL(15,4), TrN_KursM INT, TrN_FPlId INT,
    TrN_DataDok DATETIME, TrN_DataSprz DATETIME, TrN_Termin DATETIME, TrN_MagZrdId INT, TrN_MagDocId INT)
GO
CREATE TABLE CDN.TraElem (TrE_TrEId INT IDENTITY(1,1) PRIMARY KEY, TrE_TrNId INT, TrE_Lp INT, TrE_TwrId INT,
    TrE_TwrKod NVARCHAR(50), TrE_TwrOpis NVARCHAR(255), TrE_Ilosc DECIMAL(15,4), TrE_IloscJM DECIMAL(15,4),
    TrE_Stawka DECIMAL(5,2), TrE_Cena DECIMAL(15,2), TrE_WartoscNetto DECIMAL(15,2), TrE_WartoscBrutto DECIMAL(15,2),
    TrE_WartoscNettoWal DECIMAL(15,2), TrE_WartoscBruttoWal DECIMAL(15,2))
GO
CREATE TABLE CDN.PodArkuszInwenNag (PIN_PINId INT IDENTITY(1,1) PRIMARY KEY, PIN_TrNId INT, PIN_Opis NVARCHAR(255))
GO
CREATE TABLE CDN.Kategorie (Kat_KatID INT IDENTITY(1,1) PRIMARY KEY, Kat_KodSzczegol NVARCHAR(50) UNIQUE, Kat_KodOgolny NVARCHAR(50),
    Kat_Opis NVARCHAR(255), Kat_KontoSegmentWN NVARCHAR(50), Kat_KontoSegmentMA NVARCHAR(50), Kat_Typ INT, Kat_Poziom INT,
    Kat_RodzajZakupu INT, Kat_Flaga INT, Kat_Stawka DECIMAL(5,2), Kat_Odliczenia INT)
GO
-- VaN_KntNip, VaN_KntKod, VaN_FPNazwa: the contractor and payment form of a record as a source database gives them.
CREATE TABLE CDN.VatNag (VaN_VaNID INT IDENTITY(1,1) PRIMARY KEY, VaN_Typ INT, VaN_PodID INT, VaN_KntNip NVARCHAR(20),
    VaN_KntKod NVARCHAR(50), VaN_Rejestr NVARCHAR(20), VaN_Dokument NVARCHAR(50), VaN_IdentKsieg NVARCHAR(50),
    VaN_NumerPelny NVARCHAR(50), VaN_DataWys DATETIME, VaN_DataZap DATETIME, VaN_DataOpe DATETIME, VaN_DataPrawaOdl DATETIME,
    VaN_DataObowiazku DATETIME, VaN_DeklRokMies INT DEFAULT 0, VaN_RozliczacVat7 INT DEFAULT 0, VaN_RozliczacVatUE INT DEFAULT 0,
    VaN_Rolnik INT DEFAULT 0, VaN_Finalny INT DEFAULT 0, VaN_Fiskalna INT DEFAULT 0, VaN_Export INT DEFAULT 0,
    VaN_Detal INT DEFAULT 0, VaN_Kategoria NVARCHAR(100), VaN_Korekta INT DEFAULT 0, VaN_KorektaDo NVARCHAR(50),
    VaN_KorektaVAT INT DEFAULT 0, VaN_Waluta NVARCHAR(3), VaN_FPlId INT, VaN_FPNazwa NVARCHAR(30), VaN_TerminPlatn DATETIME,
    VaN_TS_Zmiany DATETIME)
GO
CREATE TABLE CDN.VatTab (VaT_VaTID INT IDENTITY(1,1) PRIMARY KEY, VaT_VaNID INT, VaT_RodzajZakupu INT, VaT_KatID INT,
    VaT_Kat2ID INT, VaT_Flaga INT, VaT_Stawka DECIMAL(5,2), VaT_Netto DECIMAL(15,2), VaT_VAT DECIMAL(15,2), VaT_Odliczenia INT,
    VaT_KatOpis NVARCHAR(100))
GO
CREATE TABLE CDN.VatKwotyDod (VaK_VaKID INT IDENTITY(1,1) PRIMARY KEY, VaK_VaNID INT, VaK_KatID INT, VaK_Kwota DECIMAL(15,2))
GO
CREATE TABLE CDN.DekretyNag (DeN_DeNId INT IDENTITY(1,1) PRIMARY KEY, DeN_DziId INT, DeN_DataDok DATETIME, DeN_DataOpe DATETIME,
    DeN_DataWys DATETIME, DeN_Dokument NVARCHAR(50), DeN_IdentKsieg NVARCHAR(50), DeN_Kategoria NVARCHAR(100), DeN_Storno INT,
    DeN_Bufor INT DEFAULT 0, DeN_TS_Zmiany DATETIME)
GO
CREATE TABLE CDN.DekretyElem (DeE_DeEId INT IDENTITY(1,1) PRIMARY KEY, DeE_DeNId INT, DeE_AccWnId INT, DeE_AccMaId INT,
    DeE_KontoWn NVARCHAR(50), DeE_KontoMa NVARCHAR(50), DeE_Dokument NVARCHAR(50), DeE_Kategoria NVARCHAR(100),
    DeE_Kwota DECIMAL(15,2), DeE_Waluta NVARCHAR(3), DeE_KursWal DECIMAL(15,4), DeE_KursM INT, DeE_KwotaWal DECIMAL(15,2))
GO
CREATE TABLE CDN.Konta (Acc_AccId INT IDENTITY(1,1) PRIMARY KEY, Acc_OObID INT, Acc_Numer NVARCHAR(50), Acc_Nazwa NVARCHAR(100),
    Acc_ParId INT DEFAULT 0)
GO
CREATE TABLE CDN.Dzienniki (Dzi_DziID INT IDENTITY(1,1) PRIMARY KEY, Dzi_OObID INT, Dzi_Symbol NVARCHAR(20), Dzi_Nazwa NVARCHAR(50))
GO
CREATE TABLE CDN.KsiRozrachunki (KRo_KRoId INT IDENTITY(1,1) PRIMARY KEY, KRo_Dokument NVARCHAR(50), KRo_Waluta NVARCHAR(3))
GO
CREATE TABLE CDN.BnkRachunki (BRa_BRaID INT IDENTITY(1,1) PRIMARY KEY, BRa_Symbol NVARCHAR(20), BrA_Akronim NVARCHAR(20),
    BRa_Nazwa NVARCHAR(50))
GO
CREATE TABLE CDN.BnkRaporty (BRp_BRpID INT IDENTITY(1,1) PRIMARY KEY, BRp_BRaID INT, BRp_DataDok DATETIME, BRp_DataZam DATETIME)
GO
CREATE TABLE CDN.BnkZapisy (BZp_BZpID INT IDENTITY(1,1) PRIMARY KEY, BZp_BRaID INT, BZp_BRpID INT, BZp_DDfId INT, BZp_PodId INT,
    BZp_NumerPelny NVARCHAR(50), BZp_NumerObcy NVARCHAR(50), BZp_DataDok DATETIME, BZp_Kwota DECIMAL(15,2),
    BZp_Opis NVARCHAR(255), BZp_Rozliczono INT DEFAULT 0, BZp_KontoPrzeciwstawne NVARCHAR(50))
GO
CREATE TABLE CDN.Pracownicy (PRA_PraId INT IDENTITY(1,1) PRIMARY KEY, Pra_Kod NVARCHAR(20), Pra_Nazwisko NVARCHAR(50),
    Pra_Imie NVARCHAR(50))
GO
CREATE TABLE CDN.PracUmowy (PUm_PUmId INT IDENTITY(1,1) PRIMARY KEY, PUm_PraId INT, PUm_NumerPelny NVARCHAR(50),
    PUm_DataOd DATETIME, PUm_DataDo DATETIME DEFAULT '2999-12-31', PUm_Brutto DECIMAL(15,2))
GO
CREATE TABLE CDN.ListyPlac (LPL_LplId INT IDENTITY(1,1) PRIMARY KEY, LPL_NumerPelny NVARCHAR(50), LPL_Miesiac INT, LPL_Rok INT)
GO
CREATE TABLE CDN.Wyplaty (WPL_WplId INT IDENTITY(1,1) PRIMARY KEY, WPL_PraId INT, WPL_LplId INT, WPL_Miesiac INT, WPL_Rok INT)
GO
-- WPE_TwpId: the component type.
CREATE TABLE CDN.WypElementy (WPE_WpeId INT IDENTITY(1,1) PRIMARY KEY, WPE_WplId INT, WPE_TwpId INT, WPE_Nazwa NVARCHAR(50),
    WPE_Wartosc DECIMAL(15,2))
GO
CREATE TABLE CDN.DelNag (DeL_DeLId INT IDENTITY(1,1) PRIMARY KEY, DeL_PodmiotId INT, DeL_PodmiotTyp INT, DeL_DataDok DATETIME,
    DeL_DataOd DATETIME, DeL_DataDo DATETIME, DeL_DataRozliczenia DATETIME, DeL_PWOpeId INT, DeL_PWData DATETIME,
    DeL_Status INT, DeL_WydOpeId INT, DeL_WydData DATETIME, DeL_Diety DECIMAL(15,2), DeL_Noclegi DECIMAL(15,2),
    DeL_Razem DECIMAL(15,2), DeL_Zaliczki DECIMAL(15,2), DeL_DoWyplaty DECIMAL(15,2))
GO
CREATE TABLE CDN.DelElem (DlE_DlEId INT IDENTITY(1,1) PRIMARY KEY, DlE_DeLId INT, DlE_DataOd DATETIME, DlE_DataDo DATETIME,
    DlE_Diety DECIMAL(15,2), DlE_Noclegi DECIMAL(15,2))
GO
CREATE TABLE CDN.DelZaliczki (DlZ_DlZId INT IDENTITY(1,1) PRIMARY KEY, DlZ_DlEId INT, DlZ_BZpId INT)
GO
CREATE TABLE CDN.Kontakty (Kon_KonId INT IDENTITY(1,1) PRIMARY KEY, Kon_PodId INT, Kon_NumerPelny NVARCHAR(50),
    Kon_Opis NVARCHAR(255), Kon_OpiekunId INT, Kon_Zadanie INT, Kon_Przypomnienie INT)
GO
CREATE TABLE CDN.KontaktyUcz (KoU_KoUId INT IDENTITY(1,1) PRIMARY KEY, KoU_KonId INT, KoU_PodmiotTyp INT, KoU_PodmiotId INT)
GO
-- Links of a document (DoR_DokumentId, DoR_DokumentTyp) to its parent (DoR_ParentId, of kind DoR_ParentTyp).
CREATE TABLE CDN.DokRelacje (DoR_DoRId INT IDENTITY(1,1) PRIMARY KEY, DoR_ParentId INT, DoR_ParentTyp INT, DoR_DokumentId INT,
    DoR_DokumentTyp INT)
GO
CREATE TABLE CDN.ProdReceptury (PdR_PdRId INT IDENTITY(1,1) PRIMARY KEY, PdR_TwrId INT, PdR_Nazwa NVARCHAR(100))
GO
CREATE TABLE CDN.ProdSkladniki (PdS_PdSId INT IDENTITY(1,1) PRIMARY KEY, PdS_PdRId INT, PdS_TwrId INT, PdS_Ilosc DECIMAL(15,4))
GO
INSERT INTO CDN.Operatorzy (Ope_Kod, Ope_Nazwa) VALUES ('ADMIN', 'Administrator')
GO
INSERT INTO CDN.Kontrahenci (Knt_Kod, Knt_Nazwa1) VALUES ('!NIEOKREŚLONY!', '!NIEOKREŚLONY!')
GO
-- FPl_Typ: 1 cash, 2 transfer.
INSERT INTO CDN.FormyPlatnosci (FPl_Nazwa, FPl_Typ, FPl_Termin) VALUES ('gotówka', 1, 0), ('przelew', 2, 14)
GO
INSERT INTO CDN.Waluty (WNa_Symbol, WNa_Nazwa) VALUES ('PLN', 'złoty polski'), ('EUR', 'euro')
GO
INSERT INTO CDN.Magazyny (Mag_Symbol, Mag_Nazwa) VALUES ('MAGAZYN', 'Magazyn główny'), ('MAG2', 'Magazyn drugi')
GO
INSERT INTO CDN.DefDokumentow (DDf_Symbol, DDf_Klasa, DDf_Nazwa) VALUES ('FZ', 301, 'Faktura zakupu'),
    ('FS', 302, 'Faktura sprzedaży'), ('PW', 303, 'Przyjęcie wewnętrzne'), ('RW', 304, 'Rozchód wewnętrzny'),
    ('WZ', 306, 'Wydanie zewnętrzne'), ('PZ', 307, 'Przyjęcie zewnętrzne'), ('ZS', 308, 'Zwrot sprzedaży'),
    ('WMS', 311, 'Dokument WMS'), ('RO', 320, 'Zamówienie odbiorcy'), ('KP', 603, 'Kasa przyjmie'), ('KW', 604, 'Kasa wypłaci')
GO
INSERT INTO CDN.BnkRachunki (BRa_Symbol, BrA_Akronim, BRa_Nazwa) VALUES ('KASA', 'KASA', 'Kasa')
GO
INSERT INTO CDN.DefCeny (DfC_Nazwa) VALUES ('ZAKUPU'), ('HURTOWA'), ('DETALICZNA')
GO
-- Gru_Typ 1: units of measure (DefinicjaCfgGrupyPodstawowe.pmCWiersz).
INSERT INTO CDN.Grupy (Gru_Typ, Gru_Nazwa, Gru_Opis) VALUES (1, 'szt.', 'sztuki')
GO

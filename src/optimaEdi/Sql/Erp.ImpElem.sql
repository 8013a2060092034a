-- Accounting import (dsKsiegowosc): the import log, the headers of the running import, the views of
-- those imported before, and the journal symbols mapped from the source database to the ERP.
-- ImE_Rodzaj/ImB_Rodzaj/MaD_Rodzaj: 0 journal entries, 1 VAT records; ImE_Stan: 0 imported, 1 skipped.
CREATE TABLE dbo.ImpElem (
    ImE_Id INT IDENTITY(1,1) PRIMARY KEY,
    ImE_ImpId INT NOT NULL,
    ImE_Rodzaj INT NOT NULL,
    ImE_DokId INT NOT NULL,
    ImE_OptimaId INT NOT NULL DEFAULT 0,
    ImE_Stan INT NOT NULL DEFAULT 0,
    ImE_TSImport DATETIME NOT NULL
);
GO
CREATE TABLE dbo.ImpBiezace (
    ImB_Id INT IDENTITY(1,1) PRIMARY KEY,
    ImB_Rodzaj INT NOT NULL,
    ImB_DokId INT NOT NULL,
    ImB_IdentKsieg NVARCHAR(100)
);
GO
CREATE TABLE dbo.MapDziennik (
    MaD_Id INT IDENTITY(1,1) PRIMARY KEY,
    MaD_Rodzaj INT NOT NULL DEFAULT 0,
    MaD_Zrodlo NVARCHAR(30) NOT NULL,
    MaD_Erp NVARCHAR(30) NOT NULL
);
GO
CREATE VIEW dbo.PowtorkaDekNagImpView AS
select ImB_IdentKsieg as IdentyfikatorKsiegowy, ImE_Id, ImE_TSImport, DeN_TS_Zmiany as ImE_TSOptima, ImB_DokId as NewDokId, ImE_OptimaId
from dbo.ImpBiezace join dbo.ImpElem on ImE_Rodzaj = ImB_Rodzaj and ImE_DokId = ImB_DokId and ImE_Stan = 0
left join CDN.DekretyNag on DeN_DeNId = ImE_OptimaId
where ImB_Rodzaj = 0 and not exists (select * from dbo.ImpElem p where p.ImE_Rodzaj = ImB_Rodzaj and p.ImE_DokId = ImB_DokId and p.ImE_Stan = 1)
GO
CREATE VIEW dbo.PowtorkaVatNagImpView AS
select ImB_IdentKsieg as IdentyfikatorKsiegowy, ImE_Id, ImE_TSImport, VaN_TS_Zmiany as ImE_TSOptima, ImB_DokId as NewDokId, ImE_OptimaId
from dbo.ImpBiezace join dbo.ImpElem on ImE_Rodzaj = ImB_Rodzaj and ImE_DokId = ImB_DokId and ImE_Stan = 0
left join CDN.VatNag on VaN_VaNID = ImE_OptimaId
where ImB_Rodzaj = 1 and not exists (select * from dbo.ImpElem p where p.ImE_Rodzaj = ImB_Rodzaj and p.ImE_DokId = ImB_DokId and p.ImE_Stan = 1)
GO

-- Import schemas: what each import reads from the source database and how it is saved in the ERP.
CREATE TABLE dbo.ImportSchematy (
    Isc_Id INT IDENTITY(1,1) PRIMARY KEY,
    Isc_Name NVARCHAR(100) NOT NULL,
    Isc_Rodzaj INT NOT NULL,
    Isc_Domyslny INT NOT NULL DEFAULT 0,
    Isc_ImpRodzaj INT NOT NULL DEFAULT 0,
    Isc_ImpTyp INT NOT NULL DEFAULT 0,
    Isc_ImpKnt INT NOT NULL DEFAULT 0,
    Isc_ImpMag NVARCHAR(20) NOT NULL DEFAULT '',
    Isc_ImpDDF INT NOT NULL DEFAULT 0,
    Isc_ImpDokCheckIn INT NOT NULL DEFAULT 0,
    Isc_ImpFpId INT NOT NULL DEFAULT 0,
    Isc_Parm1 NVARCHAR(100) NOT NULL DEFAULT '',
    Isc_Parm2 NVARCHAR(100) NOT NULL DEFAULT '',
    Isc_Parm3 NVARCHAR(100) NOT NULL DEFAULT '',
    Isc_Warunek NVARCHAR(1000) NOT NULL DEFAULT '',
    Isc_PreQuery NVARCHAR(4000) NOT NULL DEFAULT ''
);

-- Import log of the document import: which source document became which ERP document (0: not saved).
CREATE TABLE dbo.ImportDokumentow (
    Imd_Id INT IDENTITY(1,1) PRIMARY KEY,
    Imd_ZrodloId INT NOT NULL,
    Imd_TrNId INT NOT NULL,
    Imd_Numer NVARCHAR(50) NOT NULL DEFAULT '',
    Imd_Data DATETIME DEFAULT CURRENT_TIMESTAMP
);

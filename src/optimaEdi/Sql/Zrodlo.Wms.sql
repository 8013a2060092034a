-- Source of the WMS import (dsWmsDocuments): documents and their lines.
CREATE TABLE dbo.ImpWmsDocuments (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ErpId INT DEFAULT 0,
    NumberString NVARCHAR(50) DEFAULT '',
    RepositoryId INT DEFAULT 0
);
GO
CREATE TABLE dbo.ImpWmsLines (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DocumentId INT NOT NULL,
    ItemCode NVARCHAR(50) DEFAULT '',
    Quantity DECIMAL(15,4) DEFAULT 0
);

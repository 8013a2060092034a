-- Source of the contractor import (dsKontrahenci).
CREATE TABLE dbo.ImpKontrahenci (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    OptimaId INT DEFAULT 0,
    Kod NVARCHAR(50) DEFAULT '',
    NIP NVARCHAR(20) DEFAULT '',
    KrajISO NVARCHAR(2) DEFAULT '',
    Nazwa1 NVARCHAR(100) DEFAULT '',
    Nazwa2 NVARCHAR(100) DEFAULT '',
    Nazwa3 NVARCHAR(100) DEFAULT '',
    Ulica NVARCHAR(100) DEFAULT '',
    NrDomu NVARCHAR(10) DEFAULT '',
    NrLokalu NVARCHAR(10) DEFAULT '',
    KodPocztowy NVARCHAR(10) DEFAULT '',
    Miasto NVARCHAR(50) DEFAULT '',
    Telefon1 NVARCHAR(30) DEFAULT '',
    Telefon2 NVARCHAR(30) DEFAULT '',
    Email NVARCHAR(100) DEFAULT '',
    FormaPlatnosci NVARCHAR(50) DEFAULT '',
    TerminPlatnosci INT DEFAULT 0,
    Grupa NVARCHAR(50) DEFAULT ''
);

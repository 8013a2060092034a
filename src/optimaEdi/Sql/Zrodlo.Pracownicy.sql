-- Source of the contract and payslip imports (dsPracownicy): employee by code or id, the amount,
-- and for payslips the month, year and component type.
CREATE TABLE dbo.ImpPracownicy (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PracKod NVARCHAR(20) DEFAULT '',
    PracId INT DEFAULT 0,
    Kwota DECIMAL(15,2) DEFAULT 0,
    Miesiac INT DEFAULT 0,
    Rok INT DEFAULT 0,
    ElementId INT DEFAULT 0
);

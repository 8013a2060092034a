-- Source of the business trip import (dsDelegacje); Kierowca is the employee's code.
CREATE TABLE dbo.ImpDelegacje (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Kierowca NVARCHAR(20) DEFAULT '',
    Poczatek DATETIME,
    Koniec DATETIME,
    Zaliczki DECIMAL(15,2) DEFAULT 0,
    Diety DECIMAL(15,2) DEFAULT 0,
    Noclegi DECIMAL(15,2) DEFAULT 0
);

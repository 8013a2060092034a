-- Class-4 accounts (costs by kind) of the source database: their posting schemes, cost circles and cost
-- groups, added by the procedures below for one account or for every class-4 account.
CREATE TABLE CDN.Schematy4 (
    Sc4_Id INT IDENTITY(1,1) PRIMARY KEY,
    Sc4_Konto NVARCHAR(50) NOT NULL,
    Sc4_Nazwa NVARCHAR(100)
);
GO
CREATE TABLE CDN.KregiKosztow4 (
    Kr4_Id INT IDENTITY(1,1) PRIMARY KEY,
    Kr4_OObId INT NOT NULL,
    Kr4_Konto NVARCHAR(50) NOT NULL,
    Kr4_Nazwa NVARCHAR(100)
);
GO
CREATE TABLE CDN.GrupyKosztow4 (
    Gr4_Id INT IDENTITY(1,1) PRIMARY KEY,
    Gr4_OObId INT NOT NULL,
    Gr4_Konto NVARCHAR(50) NOT NULL,
    Gr4_Nazwa NVARCHAR(100)
);
GO
CREATE PROCEDURE CDN.SchematDekret4ka @konto NVARCHAR(50)
AS
BEGIN
    insert into CDN.Schematy4 (Sc4_Konto, Sc4_Nazwa)
    select Acc_Numer, max(Acc_Nazwa) from CDN.Konta
    where Acc_Numer = @konto and not exists (select * from CDN.Schematy4 where Sc4_Konto = Acc_Numer)
    group by Acc_Numer
END
GO
CREATE PROCEDURE CDN.SchematDekretCzworki
AS
BEGIN
    insert into CDN.Schematy4 (Sc4_Konto, Sc4_Nazwa)
    select Acc_Numer, max(Acc_Nazwa) from CDN.Konta
    where Acc_Numer like '4%' and not exists (select * from CDN.Schematy4 where Sc4_Konto = Acc_Numer)
    group by Acc_Numer
END
GO
CREATE PROCEDURE CDN.KragKosztow4ka @konto NVARCHAR(50), @OO INT
AS
BEGIN
    insert into CDN.KregiKosztow4 (Kr4_OObId, Kr4_Konto, Kr4_Nazwa)
    select Acc_OObId, Acc_Numer, Acc_Nazwa from CDN.Konta
    where Acc_OObId = @OO and Acc_Numer = @konto
    and not exists (select * from CDN.KregiKosztow4 where Kr4_OObId = Acc_OObId and Kr4_Konto = Acc_Numer)
END
GO
CREATE PROCEDURE CDN.KregiKosztowCzworki @OO INT
AS
BEGIN
    insert into CDN.KregiKosztow4 (Kr4_OObId, Kr4_Konto, Kr4_Nazwa)
    select Acc_OObId, Acc_Numer, Acc_Nazwa from CDN.Konta
    where Acc_OObId = @OO and Acc_Numer like '4%'
    and not exists (select * from CDN.KregiKosztow4 where Kr4_OObId = Acc_OObId and Kr4_Konto = Acc_Numer)
END
GO
CREATE PROCEDURE CDN.GrupaKosztów4ka @konto NVARCHAR(50), @OO INT
AS
BEGIN
    insert into CDN.GrupyKosztow4 (Gr4_OObId, Gr4_Konto, Gr4_Nazwa)
    select Acc_OObId, Acc_Numer, Acc_Nazwa from CDN.Konta
    where Acc_OObId = @OO and Acc_Numer = @konto
    and not exists (select * from CDN.GrupyKosztow4 where Gr4_OObId = Acc_OObId and Gr4_Konto = Acc_Numer)
END
GO
CREATE PROCEDURE CDN.GrupyKosztówCzworki @OO INT
AS
BEGIN
    insert into CDN.GrupyKosztow4 (Gr4_OObId, Gr4_Konto, Gr4_Nazwa)
    select Acc_OObId, Acc_Numer, Acc_Nazwa from CDN.Konta
    where Acc_OObId = @OO and Acc_Numer like '4%'
    and not exists (select * from CDN.GrupyKosztow4 where Gr4_OObId = Acc_OObId and Gr4_Konto = Acc_Numer)
END
GO

-- Links of order-correction lines to the lines of the sales-invoice corrections that settled them.
CREATE TABLE CDN.KorektyZamowien (
    Kzm_Id INT IDENTITY(1,1) PRIMARY KEY,
    Kzm_TrNId INT NOT NULL,
    Kzm_TrEId INT NOT NULL,
    Kzm_KorId INT NOT NULL,
    Kzm_KorEId INT,
    Kzm_Ilosc DECIMAL(15,4) NOT NULL
);

-- Lines of the source documents (TrN_TrNId: their header in Naglowek). An item is found by OptimaId
-- (ERP id, 0: none), EAN or Code (NULL when not given), else created; OrgLp is the line of the original a correction changes.
CREATE TABLE dbo.Elements (
    Ele_Id INT IDENTITY(1,1) PRIMARY KEY,
    TrN_TrNId INT NOT NULL,
    OrgLp INT NOT NULL DEFAULT 0,
    OptimaId INT NOT NULL DEFAULT 0,
    EAN NVARCHAR(20),
    Code NVARCHAR(50),
    Name NVARCHAR(200) NOT NULL DEFAULT '',
    UnitOfMeasure NVARCHAR(10) NOT NULL DEFAULT 'szt',
    Description NVARCHAR(500) NOT NULL DEFAULT '',
    InvoiceQuantity DECIMAL(15,4) NOT NULL DEFAULT 0,
    InvoiceUnitNetPrice DECIMAL(15,2) NOT NULL DEFAULT 0,
    InvoiceUnitPriceCurr DECIMAL(15,2) NOT NULL DEFAULT 0,
    NetAmount DECIMAL(15,2) NOT NULL DEFAULT 0,
    NetAmountCurr DECIMAL(15,2) NOT NULL DEFAULT 0,
    TaxRate DECIMAL(5,2) NOT NULL DEFAULT 0
);

-- Links a new document (@id of type @typ) to its parent document @parent (the parent's type as DoR_ParentTyp).
CREATE PROCEDURE dbo.optDodajRelacje @parent int, @id int, @typ int
AS
BEGIN
    INSERT INTO CDN.DokRelacje (DoR_ParentId, DoR_ParentTyp, DoR_DokumentId, DoR_DokumentTyp)
    VALUES (@parent, (select TrN_TypDokumentu from CDN.TraNag where TrN_TrNId = @parent), @id, @typ)
END

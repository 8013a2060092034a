/*
 * Saves one WMS document row into the ERP through a session and returns the new record's id and
 * number, or null when anything throws. A session is reused when both public fields are set
 * beforehand; otherwise a new one is created after logging in. When the schema's Isc_Parm1 is
 * "AI", only an inventory-sheet header is added. Any other value builds a document with one
 * element per WMS line, saving the session after every 50 elements and again at the end. The saved
 * objects' values are then copied into the result.
 */
using System;
using DokumentLibraryCore;
namespace optimaEdi
{
    public class dsWmsDocumentsOptima : dsWmsDocuments
    {
        /// <summary>
        /// Both fields must be set for saveToERP to reuse this session; if either is null, a fresh
        /// session is created for the call.
        /// </summary>
        public CDNBase.AdoSession SesjaObj = null;
        public CDNHlmn.IDokumentHaMag DokumentObj = null;
        public override dsSchematyImportu.ImportResoult saveToERP(dsWmsDocuments.WmsDocumentsRow row, dsSchematyImportu.ImportSchematRow schemat)
        {
                dsSchematyImportu.ImportResoult RetVal = null;
                Erp.ERP.LogIn();
                bool istniejacaSesja = SesjaObj != null && DokumentObj != null;
                base.getLinesFromDb(row.Id);
                RetVal = new DokumentLibraryCore.dsSchematyImportu.ImportResoult();

                //utworzenie sesji
                CDNBase.AdoSession Sesja = this.SesjaObj;
                // Without an injected session, a new one is created here, so each call gets its
                // own session.
                if (!istniejacaSesja)
                {
                    Program.ERP.LogIn();
                    Sesja = Program.ERP.Login.CreateSession();
                }

                try
                {
                    CDNHlmn.IDokumentHaMag dokument = this.DokumentObj;
                    CDNHlmn.IPodArkuszInwNag nag = null;


                    if (schemat.Isc_Parm1 == "AI")
                    {
                        CDNBase.IAdoCollection arkusze = (CDNBase.IAdoCollection)Sesja.CreateObject("CDN.PodArkuszInwenNag", null);
                        nag = (CDNHlmn.IPodArkuszInwNag)arkusze.AddNew(null);
                        nag.TrNId = row.ErpId;
                        nag.Opis = row.NumberString;
                    }
                    else
                    {
                        //generowanie dokumentu HaMag
                        CDNHlmn.DokumentyHaMag dokumenty = (CDNHlmn.DokumentyHaMag)Sesja.CreateObject("CDN.DokumentyHaMag", null);
                        dokument = (CDNHlmn.IDokumentHaMag)dokumenty.AddNew(null);
                        // Rodzaj is derived from the type code: 311 * 1000 gives 311000.
                        int DokTyp = 311;
                        int Rodzaj = DokTyp * 1000;

                        dokument.Rodzaj = Rodzaj;
                        dokument.TypDokumentu = DokTyp;
                        dokument.NumerObcy = row.NumberString;
                        dokument.Bufor = 0;
                        dokument.PodID = 1;
                        dokument.PodmiotTyp = 1;

                        CDNHlmn.Magazyny magazyny = (CDNHlmn.Magazyny)Sesja.CreateObject("CDN.Magazyny", null);
                        // The warehouse is picked with a filter string built from the row, e.g.
                        // RepositoryId 3 gives "Mag_MagId =3".
                        CDNHlmn.Magazyn magazyn = (CDNHlmn.Magazyn)magazyny["Mag_MagId =" + row.RepositoryId.ToString()];
                        dokument.MagazynZrodlowy = magazyn;

                        // nadawanie artykułów
                        getLinesFromDb(row.Id);
                        var elementy = dokument.Elementy;
                        // idx counts the elements added so far and drives the periodic save below.
                        int idx = 0;
                        foreach (dsWmsDocuments.WmsLinesRow rowLines in WmsLines)
                        {
                            CDNHlmn.IElementHaMag ePozycja = (CDNHlmn.IElementHaMag)elementy.AddNew(null);
                            Log.LogAdd("[" + idx.ToString() + "]Dodje pozycjw WMS " + rowLines.ItemCode + "-" + rowLines.Quantity.ToString());
                            ePozycja.TowarKod = rowLines.ItemCode;
                            // The same WMS quantity, cast to double, fills both Ilosc and IloscJM.
                            ePozycja.Ilosc = (double)rowLines.Quantity;
                            ePozycja.IloscJM = (double)rowLines.Quantity;
                            idx++;

                            // With 120 lines the session is saved after elements 50 and 100, and
                            // the final save below writes the remaining 20.
                            if ((idx % 50 == 0))
                            {
                                DokumentLibraryCore.Log.LogAdd("Zapisuje sesje ");
                                Sesja.Save();
                            }
                        }
                    }


                    // This single save covers both paths, so the ids read afterwards come from the
                    // stored objects.
                    Sesja.Save();

                    // On the "AI" path the result describes the inventory header just saved.
                    if (nag != null)
                    {
                        RetVal.Id = nag.ID;
                        RetVal.Numer = nag.Opis;
                    }
                    else
                    {
                        RetVal.Id = dokument.ID;
                        RetVal.Numer = dokument.NumerPelny;
                        // Type is filled only on the document path; the header path leaves it at
                        // its default.
                        RetVal.Type = dokument.TypDokumentu;
                    }

                }
                catch (Exception ex)
                {
                    //recreate session
                    Log.LogAdd("Błąd podczas tworzenia dokumentu. Tworzę nową sesje " + ex);
                    // The session is disposed whether it was created in this call or injected
                    // through SesjaObj.
                    Sesja.Dispose();
                    // On any failure the failed session is released, an injected one is replaced,
                    // and null tells the caller that nothing was saved.
                    if (istniejacaSesja) SesjaObj = Program.ERP.Login.CreateSession();
                    RetVal = null;

                }

                // Callers get a filled result on success and null after any exception.
                return RetVal;
           
        }
    }
}

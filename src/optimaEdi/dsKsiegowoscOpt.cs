/*
 * Writes this accounting dataset's VAT register headers and journal decrees into the ERP through
 * its COM session objects, adding each header's element rows, and records imported headers through
 * dodajImportDoLoga. saveVatToOptima and saveDekToOptima walk the header tables in packets and
 * hand each header they select to saveRejestrToOptima or saveOneDekToOptima. Those share the Sesja
 * field, whose pending changes are committed either per header or per packet. The field is created
 * lazily by several methods, replaced after a failed decree, and dropped at batch ends and after
 * deletions, while failed decree ids and the stop request travel between calls in static members
 * of dsKsiegowosc. Other methods build ERP categories from the account tree, run cost-structure
 * stored procedures, and remove already imported documents so that re-sent ones can be imported
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CDNBase;
using CDNHlmn;
using System.Data;
using System.Data.SqlClient;
using DokumentLibrary;
using DokumentLibraryCore;
using System.Windows.Forms;
using CDNHeal;
using CDNKONFIGLib;
using CDNKH;
using CDNRVAT;
using CDNDave;
using CDNWypb;



namespace optimaEdi
{
    public class dsKsiegowoscOpt : dsKsiegowosc
    {
        /// <summary>
        /// Shared ERP session that holds pending, unsaved changes until Save is called. Methods
        /// create it only when it is null and a login exists. It is set to null at the end of each
        /// VAT batch, after a failed category or deletion save, and after SprawdzZmienioneZapisy
        /// deletes anything, and saveOneDekToOptima replaces it after a failure.
        /// </summary>
        AdoSession Sesja;
        /// <summary>
        /// Saves all VatNag headers in batches. When porcja equals the header count, the whole set
        /// goes through one session with no logout; otherwise each batch logs out at its end and
        /// the next one logs in again. A failing batch is logged and the loop goes on with the next
        /// one, and nothing happens when VatNag is empty.
        /// </summary>
        public override void saveVatToOptima(int impSesja, int porcja = 0, bool SessionAfterEach = true, dsSchematyImportu.ImportSchematRow schemat = null)
        {

            if (VatNag.Count > 0)
            {
                
                
                    if (porcja == 0) porcja = VatNag.Count;

                    // The register comes from the schema's first parameter and goes into a static
                    // member, so it stays in effect for later calls until it is set again.
                    DokumentLibrary.dsKsiegowosc.DefaultRejestrVAT = schemat.Isc_Parm1; // ustalenie rejestru
                    // The records are processed in batches of porcja. For example, with 250
                    // headers and porcja 100, i runs 0, 1, 2 and covers indexes 0-99, 100-199 and
                    // 200-249. If porcja is 0, everything goes in one pass.
                    for (int i = 0; i * porcja < VatNag.Count; i++)
                    {

                        try
                        {
                            #region logowanie

                            // Only a real multi-batch run logs in again: the first batch uses the
                            // existing login, and every later batch needs a new one because the
                            // finally block below logged out.
                            if (porcja != VatNag.Count)
                            {
                                if (i > 0)
                                {
                                    DokumentLibraryCore.Log.LogAdd("Logowanie Optima");
                                    Program.ERP.LogIn();

                                }
                            }
                            // After a logout the field is null, so each batch opens its own
                            // session here; in a single pass, a session left from an earlier call
                            // is reused.
                            if (Sesja == null && Program.ERP.Login != null)
                            {
                                Sesja = Program.ERP.Login.CreateSession();
                                DokumentLibraryCore.Log.LogAdd("Otwieram nową sesje Optima");
                            }
                            #endregion logowanie
                            for (int m = i * porcja; (m < (i + 1) * porcja && m < VatNag.Count); m++)
                            {
                                
                                    // A row failure is caught and logged inside
                                    // saveRejestrToOptima, so one bad header does not end the
                                    // batch.
                                    saveRejestrToOptima(VatNag[m], Sesja, impSesja, SessionAfterEach);
                                
                            }
                            // With per-row saves off, this single Save commits the whole batch
                            // after every row has already written its import log entry; a failure
                            // here goes to the catch below.
                            if (!SessionAfterEach)
                            {
                                Sesja.Save();
                            }
                        }
                        catch (Exception exc)
                        {
                            DokumentLibraryCore.Log.LogAdd("wystąpił błąd" + exc);
                        }
                        finally
                        {
                            // Runs whether the batch succeeded or failed, so a multi-batch run
                            // ends each batch logged out with no session kept.
                            if (porcja != VatNag.Count)
                            {
                                Sesja = null;
                                DokumentLibraryCore.Log.LogAdd("Wylogowanie optima");
                                Program.ERP.LogOut();
                            }
                        }
                        // A full collection and finalizer wait after every batch lets objects the
                        // batch no longer references be finalized before the next batch starts.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }

            }
        }



        /// <summary>
        /// Builds categories for the accounts that share a parent with nrKonta in fiscal period
        /// OkresObrach and hands them to dodajKategorieLista; poziomnizej moves the starting point
        /// one level down.
        /// </summary>
        public void dodajKategorieWgNumeru(string nrKonta, int OkresObrach, int typ, bool poziomnizej)
        {
            // Prefix match on the account number, with single quotes doubled: for nrKonta 401, the
            // accounts 401, 401-1 and 4015 all match.
            string warunki = "Acc_OObId = " + OkresObrach.ToString() + "  and Acc_Numer LIKE '" + nrKonta.Replace("'", "''") + "%'";
            pobierzKonta(warunki);
            int Nadrzedne = 0;
            try
            {
                // If no account has exactly this number, indexing the empty result throws and the
                // catch ignores it. Nadrzedne then stays 0, so the listing starts from rows whose
                // parent is 0.
                KontaRow konto = (KontaRow)Konta.Select("Numer='" + nrKonta.Replace("'", "''") + "'")[0];
                Nadrzedne = konto.Nadrzedne;
            }
            catch
            {

            }
            dodajKategorieLista(typ, Nadrzedne, poziomnizej);
        }

        /// <summary>
        /// Runs the decree-schema procedure for one account, or the all-accounts variant without
        /// parameters when nrKonta is empty, on the remote connection. A failure is logged with the
        /// query text and is not rethrown.
        /// </summary>
        public void dodajSchematyDekretow4ki(string nrKonta, int OkresObrach)
        {
            string query = " exec [CDN].[SchematDekret4ka]  @konto;";
            if (nrKonta == "")
            {
                query = "exec [CDN].[SchematDekretCzworki] ";
            }
            SqlCommand polecenie = new SqlCommand(query, DokumentLibraryCore.Erp.remoteConn);
            // The parameter is added only when the chosen text names it, since the all-accounts
            // call takes none.
            if (query.Contains("@konto"))
            {
                SqlParameter konto = new SqlParameter("@konto", nrKonta);
                polecenie.Parameters.Add(konto);
            }
            try
            {
                polecenie.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                DokumentLibraryCore.Log.LogAdd("Błąd procedury " + query + ": " + ex.Message);
            }
        }
        public void dodajKregiKosztow4ki(string nrKonta, int OkresObrach)
        {
            string query = " exec [CDN].[KragKosztow4ka]  @konto, @OO;";
            if (nrKonta == "")
            {
                query = "exec [CDN].[KregiKosztowCzworki]   @OO  ";
            }
            SqlCommand polecenie = new SqlCommand(query, DokumentLibraryCore.Erp.remoteConn);
            SqlParameter okres = new SqlParameter("@OO", SqlDbType.Int);
            okres.Value = OkresObrach;
            polecenie.Parameters.Add(okres);
            if (query.Contains("@konto"))
            {
                SqlParameter konto = new SqlParameter("@konto", nrKonta);
                polecenie.Parameters.Add(konto);
            }

            try
            {
                polecenie.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                DokumentLibraryCore.Log.LogAdd("Błąd procedury " + query + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Identical in shape to dodajKregiKosztow4ki; only the two procedure names differ.
        /// </summary>
        public void dodajGrupyKosztow4ki(string nrKonta, int OkresObrach)
        {
            string query = " exec [CDN].[GrupaKosztów4ka] @konto, @OO;";
            if (nrKonta == "")
            {
                query = "exec [CDN].[GrupyKosztówCzworki]   @OO  ";
            }
            SqlCommand polecenie = new SqlCommand(query, DokumentLibraryCore.Erp.remoteConn);
            SqlParameter okres = new SqlParameter("@OO", SqlDbType.Int);
            okres.Value = OkresObrach;
            polecenie.Parameters.Add(okres);
            if (query.Contains("@konto"))
            {
                SqlParameter konto = new SqlParameter("@konto", nrKonta);
                polecenie.Parameters.Add(konto);
            }

            try
            {
                polecenie.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                DokumentLibraryCore.Log.LogAdd("Błąd procedury " + query + ": " + ex.Message);
            }
        }
        /// <summary>
        /// Walks the accounts whose Nadrzedne equals nadrzedna. Without poziomnizej, each one
        /// becomes a level-1 category (Kod and kodOgolny both set to its number), followed by one
        /// level-2 category per direct child under that general code: parent 401 with children
        /// 401-1 and 401-2 gives 401, then 401-1 and 401-2 under 401. With poziomnizej, 401 itself
        /// is not added, and 401-1 and 401-2 become the level-1 entries with their own children
        /// below them.
        /// </summary>
        public void dodajKategorieLista(int typ, int nadrzedna = 0, bool poziomnizej = false)
        {
            foreach (KontaRow konto in Konta.Select("Nadrzedne=" + nadrzedna.ToString()))
            {
                if (!poziomnizej)
                {
                    dodajKategorie(konto.Numer, konto.Numer, konto.Nazwa, konto.Numer, typ);
                    foreach (KontaRow kontoNizej in Konta.Select("Nadrzedne=" + konto.Id.ToString()))
                    {
                        dodajKategorie(konto.Numer, kontoNizej.Numer, kontoNizej.Nazwa, kontoNizej.Numer, typ);
                    }
                }
                else
                {
                    // The recursive call passes false, so the descent goes exactly one level
                    // deeper and no further.
                    dodajKategorieLista(typ, konto.Id, false);
                }
            }
        }


        /// <summary>
        /// Creates one category and saves it at once. Save errors are swallowed, so a duplicate or
        /// invalid code leaves no category; its session goes with it, so the next category is saved
        /// in a new one.
        /// </summary>
        public void dodajKategorie(string kodOgolny, string Kod, string Nazwa, string Konto, int Typ)
        {

            // Lazily opens the shared session when there is none and a login exists.
            if (Sesja == null && Program.ERP.Login != null)
            {
                Sesja = Program.ERP.Login.CreateSession();
                DokumentLibraryCore.Log.LogAdd("Otwieram nową sesje Optima");
            }

            // Each call creates a fresh Kategorie collection and adds exactly one new category to
            // it.
            CDNHeal.Kategorie kategorie = (CDNHeal.Kategorie)Sesja.CreateObject("CDN.Kategorie", null);
            CDNHeal.Kategoria kategoria = (CDNHeal.Kategoria)kategorie.AddNew();

            kategoria.Kod = Kod;
            kategoria.Opis = Nazwa;
            kategoria.KodOgolny = kodOgolny;
            // Typ 2 puts the account into the MA segment; any other type puts it into WN.
            if (Typ == 2)
            {
                kategoria.KontoSegmentMA = Konto;
            }
            else
                kategoria.KontoSegmentWN = Konto;
            kategoria.Typ = Typ;




            // Kod equal to kodOgolny marks a top-level category, which is what dodajKategorieLista
            // passes for parent accounts. A child gets level 2 plus fixed RodzajZakupu, Flaga and
            // Stawka values.
            if (Kod != kodOgolny)
            {
                kategoria.Poziom = 2;
                kategoria.RodzajZakupu = 4;
                kategoria.Flaga = 2;
                kategoria.Stawka = 8;
            }
            else
            {
                kategoria.Poziom = 1;
            }

            // Odliczenia is 1 for both levels.
            kategoria.Odliczenia = 1;

            try
            {
                Sesja.Save();
            }
            catch (Exception ex)
            {
                Sesja.Dispose();
                Sesja = null;
            }



        }



        #region rejestr
        /// <summary>
        /// Builds one VAT register record from a VatNag row and its VatElem rows in the given
        /// session, saves it when SessionAfterEach is set, and writes the import log entry with the
        /// record's ID. Any exception, whether from a lookup, date decoding or Save, is logged and
        /// swallowed, so the caller moves on to the next row and no log entry is written for this
        /// one.
        /// </summary>
        public void saveRejestrToOptima(dsKsiegowosc.VatNagRow row, AdoSession Sesja, int impSesja, bool SessionAfterEach)
        {
            try
            {

                Log.LogAdd("Dodaje zapis w rejestrze w Optimie :" + row.VaN_Dokument);

                CDNBase.ICollection FormyPlatnosci = (CDNBase.ICollection)Sesja.CreateObject("CDN.FormyPlatnosci");
                CDNBase.ICollection RejVAT = (CDNBase.ICollection)Sesja.CreateObject("CDN.RejestryVAT");


                VAT RejestrVAT = (VAT)RejVAT.AddNew();

                RejestrVAT.Typ = row.VaN_Typ;
                Console.WriteLine("Typ ustawiony");
                CDNHeal.IKontrahent kontrahent = null;
                // The contractor lookup tries the NIP first and falls back to the code only when
                // the NIP is empty or the NIP lookup gave null; if both come back empty, Podmiot
                // is set to null.
                if (row.VaN_KntNip != "")
                {
                    kontrahent = (CDNHeal.IKontrahent)DokumentLibraryCore.Erp.ERP.kontrahenci.GetKntByNIP(row.VaN_KntNip);
                }
                if (row.VaN_KntKod != "" && kontrahent == null)
                {
                    kontrahent = (CDNHeal.IKontrahent)DokumentLibraryCore.Erp.ERP.kontrahenci.GetKntByKod(row.VaN_KntKod);
                }
                RejestrVAT.Podmiot = (IPodmiot)kontrahent;

                RejestrVAT.Rejestr = row.VaN_Rejestr;

                Console.WriteLine("Rejestr ustawiony");

                DateTime rozlDate = DateTime.MinValue;
                // VaN_DeklRokMies packs year and month as yyyymm. For example, 202402 gives rok
                // 2024 and mies 2, and the date becomes 2024-02-29, the last day of the month
                // (first day, plus one month, minus one day). A value of 0 leaves
                // DataPrawaOdliczenia, DataObowiazkuPodatkowego and DeklRokMies unset. A month
                // outside 1-12 makes the DateTime constructor throw, and the row fails into the
                // catch.
                if (row.VaN_DeklRokMies != 0)
                {

                    int rok = row.VaN_DeklRokMies / 100;
                    int mies = row.VaN_DeklRokMies - rok * 100;

                    rozlDate = new DateTime(rok, mies, 1).AddMonths(1).AddDays(-1);

                }
                RejestrVAT.DataWys = row.VaN_DataWys;
                RejestrVAT.DataZap = row.VaN_DataZap;
                RejestrVAT.DataOpe = row.VaN_DataOpe;


                if (rozlDate != DateTime.MinValue)
                {
                    RejestrVAT.DataPrawaOdliczenia = rozlDate;
                    RejestrVAT.DataObowiazkuPodatkowego = rozlDate;
                    RejestrVAT.DeklRokMies = row.VaN_DeklRokMies;
                }


                // Dokument takes VaN_Dokument, or VaN_IdentKsieg when that is blank; when both are
                // blank, the field is left as the new record has it.
                if (row.VaN_Dokument.Trim() != "")
                {
                    RejestrVAT.Dokument = row.VaN_Dokument;
                }
                else if (row.VaN_IdentKsieg.Trim() != "")
                {
                    RejestrVAT.Dokument = row.VaN_IdentKsieg;
                }
                Console.WriteLine("Dokument ustawiony");
                Console.WriteLine("IdentKsieg ustawiony");

                RejestrVAT.RozliczacVAT = row.VaN_RozliczacVat7;
                RejestrVAT.RozliczacVATUE = row.VaN_RozliczacVatUE;
                RejestrVAT.Rolnik = row.VaN_Rolnik;
                RejestrVAT.Finalny = row.VaN_Finalny;
                RejestrVAT.Fiskalna = row.VaN_Fiskalna;
                RejestrVAT.Export = row.VaN_Export;
                RejestrVAT.Detal = row.VaN_Detal;
                RejestrVAT.KategoriaOpis = row.VaN_Kategoria;
                RejestrVAT.Korekta = row.VaN_Korekta;
                RejestrVAT.KorektaDo = row.VaN_KorektaDo;

                RejestrVAT.KorektaVAT = row.VaN_KorektaVAT;



                // The payment form is looked up by name with quotes doubled; a null result leaves
                // the record's form unchanged.
                OP_KASBOLib.FormaPlatnosci fp = (OP_KASBOLib.FormaPlatnosci)FormyPlatnosci["FPl_Nazwa = '" + row.VaN_FPNazwa.Replace("'", "''") + "'"];
                if (fp != null)
                {
                    RejestrVAT.FormaPlatnosci = fp;

                }
                RejestrVAT.Termin = row.VaN_TerminPlatn;
                #region elementy


                // Elements are matched to the header by VaN_VaNID, and each one is added through
                // DodajElementyDoRejestru.
                foreach (System.Data.DataRow rowele in VatElem.Select("VaT_VaNID  =" + row.VaN_VaNID.ToString()))
                {
                    dsKsiegowosc.VatElemRow elemR = (dsKsiegowosc.VatElemRow)rowele;


                    DokumentLibraryCore.Log.LogAdd("Dodaje element Stawka:" + elemR.VaT_Stawka.ToString() + " kwota " + elemR.VaT_Netto.ToString() + ",dok :" + elemR.VaT_KatOpis);

                    DodajElementyDoRejestru(RejestrVAT, elemR);
                }
                #endregion elementy

                DokumentLibraryCore.Log.LogAdd("Zapisuje dokument rejestru VAT " + row.VaN_Dokument);




                // These values are assigned again after the elements are added, so the row's dates
                // and due date are the last values written before saving.
                RejestrVAT.DataWys = row.VaN_DataWys;
                RejestrVAT.DataZap = row.VaN_DataZap;
                RejestrVAT.DataOpe = row.VaN_DataOpe;
                RejestrVAT.Termin = row.VaN_TerminPlatn;
                if (rozlDate != DateTime.MinValue)
                {
                    RejestrVAT.DataPrawaOdliczenia = rozlDate;
                    RejestrVAT.DataObowiazkuPodatkowego = rozlDate;
                    RejestrVAT.DeklRokMies = row.VaN_DeklRokMies;
                    RejestrVAT.Termin = row.VaN_TerminPlatn;
                }
                Console.WriteLine("DataZap ustawiona");
               

                // Without a per-row save, the record is committed later by the caller's batch
                // Save.
                if (SessionAfterEach)
                {
                    Sesja.Save();
                }
                DokumentLibraryCore.Log.LogAdd("Dodaje informacje do Loga importu " + row.VaN_Dokument);
                // The log links the source id to RejestrVAT.ID and runs after the per-row Save
                // when that is enabled.
                dodajImportDoLoga(dsKsiegowosc.RodzajImportu.VAT, row.VaN_VaNID, RejestrVAT.ID, impSesja, dsKsiegowosc.StanImportu.ZAIMPORTOWANY);
                DokumentLibraryCore.Log.LogAdd("Dokument dodany " + row.VaN_Dokument);



            }
            catch (Exception exc)
            {
                DokumentLibraryCore.Log.LogAdd("Wystąpił błąd podczas dodawania rejestru " + exc);
            }

        }

        /// <summary>
        /// Adds one element to the record's Elementy and, when VaT_WartoscZak is non-zero, an
        /// additional amount on the record itself. Category lookups go through the Sesja field
        /// rather than a parameter, so the field must hold the session the record belongs to, as
        /// saveVatToOptima arranges.
        /// </summary>
        public void DodajElementyDoRejestru(VAT RejestrVAT, dsKsiegowosc.VatElemRow elemR)
        {

            CDNBase.ICollection elementy = RejestrVAT.Elementy;
            Console.WriteLine("Dodawanie elementu: ");
            CDNRVAT.VATElement DekretElement = (CDNRVAT.VATElement)elementy.AddNew();
            Console.WriteLine("\tDodaję element:");
            // A value of 0 leaves the element's default RodzajZakupu.
            if (elemR.VaT_RodzajZakupu != 0)
            {
                DekretElement.RodzajZakupu = elemR.VaT_RodzajZakupu;
            }
            Console.WriteLine("\tRodzaj zakupu ustawiony");

            // An empty category code leaves the element without a category; otherwise the category
            // is looked up by Kat_KodSzczegol with quotes doubled.
            if (elemR.VaT_Kategoria != "")
            {
                CDNBase.ICollection kategorie = (CDNBase.ICollection)Sesja.CreateObject("CDN.Kategorie");

                CDNHeal.IKategoria kategoria = (CDNHeal.IKategoria)kategorie["Kat_KodSzczegol = '" + elemR.VaT_Kategoria.Replace("'", "''") + "'"];


                DekretElement.Kategoria = (CDNHeal.Kategoria)kategoria;
            }


            // Flaga, Stawka, Netto, VAT and Odliczenia are copied even when zero, while KatOpis is
            // copied only when it is non-empty.
            DekretElement.Flaga = elemR.VaT_Flaga;
            DekretElement.Stawka = elemR.VaT_Stawka;
            Console.WriteLine("\tStawka ustawiona" + DekretElement.Stawka.ToString() + "Flaga :" + DekretElement.Flaga.ToString());
            DekretElement.Netto = elemR.VaT_Netto;
            Console.WriteLine("\tNetto ustawione");

            DekretElement.VAT = elemR.VaT_VAT;
            Console.WriteLine("\tVAT ustawione");
            DekretElement.Odliczenia = elemR.VaT_Odliczenia;
            Console.WriteLine("\tOdliczenia ustawione\n");

            if (elemR.VaT_KatOpis != "")
            {
                DekretElement.KatOpis = elemR.VaT_KatOpis;
            }
            Console.WriteLine("\t Zapis ze stawką ustawiona" + DekretElement.Stawka.ToString());

            // The extra amount's category code is the element's code with a K_ prefix, so category
            // MAT looks up K_MAT. A missing category is only logged, and the amount is still added
            // without one.
            if (elemR.VaT_WartoscZak != 0)
            {
                CDNBase.ICollection dodKwoty = RejestrVAT.KwotyDodatkowe;
                CDNRVAT.KwotaDodatkowa kwotaDod = (CDNRVAT.KwotaDodatkowa)dodKwoty.AddNew();
                CDNBase.ICollection kategorie = (CDNBase.ICollection)Sesja.CreateObject("CDN.Kategorie");

                CDNHeal.IKategoria kategoria = (CDNHeal.IKategoria)kategorie["Kat_KodSzczegol = 'K_" + elemR.VaT_Kategoria.Replace("'", "''") + "'"];
                if (kategoria != null)
                {
                    kwotaDod.Kategoria = (CDNHeal.Kategoria)kategoria;
                }
                else
                {
                    Log.LogAdd("Brak kategori: K_" + elemR.VaT_Kategoria);
                }
                kwotaDod.Kwota = elemR.VaT_WartoscZak;

            }

        }
    
    
    
    #endregion
    #region dekretyImp

        /// <summary>
        /// Imports DekNag headers within the selected journal or category and the operation-date
        /// range, at most ile of them, committing in packets of paczka unless each header is saved
        /// on its own. Headers dated on or before ostatnieKsiegowanie, or already listed in bledy,
        /// are skipped. When ile is positive, the first failure is added to bledy and ends the run,
        /// so a later call skips that header.
        /// </summary>
        public override void saveDekToOptima(int impSesja, int paczka, bool sesjaPoKazdymZapisie, int ile, string  rodzaj, string rejestr, DateTime odDek, DateTime doDek, bool rozliczaj)
        {
            // Nothing is imported while Bledne is true.
            if (Bledne==false)
            {
               


                if (Sesja == null && Program.ERP.Login != null)
                {
                    Sesja = Program.ERP.Login.CreateSession();
                    DokumentLibraryCore.Log.LogAdd("Otwieram nową sesje Optima");
                }
                // An ile of 0 becomes the header count, so from here on ile is positive whenever
                // DekNag has rows, and the bledy handling below applies.
                if (ile == 0)
                {
                    ile = DekNag.Count;
                }
                // zapisanyId is the last import-log id known to be committed, and id is the latest
                // result of saveOneDekToOptima (0 on failure). licznikElem starts at 1 and grows
                // by one for each attempted header.
                int zapisanyId = 0;
                int id = 0;
                int licznikElem = 1;
                if (paczka == 0)
                    paczka = DekNag.Count;
                // The filter selects everything by default, otherwise the category; a non-empty
                // rejestr replaces the category filter rather than combining with it.
                string queryW = " 1= 1 ";
                if (rodzaj != "")
                {
                    queryW = " DeN_Kategoria = '" + rodzaj + "'";
                }
                if (rejestr != "")
                {
                    queryW = " DeN_Dziennik = '" + rejestr + "'";
                }


                foreach (System.Data.DataRow row in DekNag.Select(queryW))
                {
                    dsKsiegowosc.DekNagRow Dekret_row = (dsKsiegowosc.DekNagRow)row;

                    // Both date bounds are inclusive.
                    if (Dekret_row.DeN_DataOpe >= odDek && Dekret_row.DeN_DataOpe <= doDek)
                    {

                        // A header dated on or before the last final posting is logged and skipped
                        // without counting towards ile or the packet.
                        if (Dekret_row.DeN_DataOpe <= ostatnieKsiegowanie)
                        {
                            DokumentLibraryCore.Log.LogAdd("Data dekretu " + Dekret_row.DeN_DataOpe.ToString() + " :" + Dekret_row.DeN_DataOpe.ToString() + " jest większa niż data ostatniego księgowania 'na czysto' :" + ostatnieKsiegowanie.ToString());


                        }
                        else
                        {

                            // Headers that failed in an earlier call are skipped, and they also
                            // leave licznikElem unchanged.
                            if (ile > 0 && DokumentLibrary.dsKsiegowosc.bledy != null)
                            {
                                if (DokumentLibrary.dsKsiegowosc.bledy.Contains(Dekret_row.DeN_DeNId))
                                {
                                    continue;
                                }
                            }


                            id = saveOneDekToOptima(Dekret_row, Sesja, impSesja, sesjaPoKazdymZapisie, rozliczaj);
                            if (id == 0 && sesjaPoKazdymZapisie == false)
                            {
                                // The failed header took the packet's unsaved headers with its
                                // session: their log entries are withdrawn, so the next import
                                // takes them again.
                                DokumentLibraryCore.Erp.Polecenie(DokumentLibraryCore.Erp.conn, "delete dbo.ImpElem where ImE_ImpId = @p0 and ImE_Id > @p1 and ImE_Stan = @p2",
                                    impSesja, zapisanyId, (int)dsKsiegowosc.StanImportu.ZAIMPORTOWANY);
                            }
                            // A failed header's id is kept in bledy so later calls skip it, and
                            // its document and ident text are kept in bledyNumery.
                            if (ile > 0)
                            {
                                if (id == 0)
                                {
                                    if (DokumentLibrary.dsKsiegowosc.bledy!=null)
                                    {                                    
                                    DokumentLibrary.dsKsiegowosc.bledy.Add(Dekret_row.DeN_DeNId);
                                    DokumentLibrary.dsKsiegowosc.bledyNumery.Add(Dekret_row.DeN_Dokument +" - "+ Dekret_row.DeN_IdentKsieg);
                                    }

                                }

                            }
                            licznikElem++;

                            // Packet end. licznikElem is already one ahead of the headers done, so
                            // with ile 10 and paczka 5, saves come after header 4 (licznikElem 5),
                            // after header 9 (10), and after header 10 (11 exceeds ile). A stop
                            // request also forces a save.
                            if ((licznikElem > ile || licznikElem % paczka == 0) || DokumentLibrary.dsKsiegowosc.Przerwij == true)
                            {

                                // In per-header mode each header was already saved, so nothing is
                                // committed here.
                                if (sesjaPoKazdymZapisie == false)
                                {
                                    DokumentLibraryCore.Log.LogAdd("Zapisuje sesje zawierającą paczkę dokumentów");

                                    try
                                    {
                                        Sesja.Save();
                                        // zapisanyId remembers the last log id that was committed, so a
                                        // failed save can undo only the log rows written since.
                                        zapisanyId = id;
                                    }
                                    catch (Exception ex)
                                    {
                                        DokumentLibraryCore.Log.LogAdd("Wycofuje informacje z loga o imporcie dla sesji:" + impSesja.ToString() + " rekordy od " + (zapisanyId + 1).ToString() + " do " + id.ToString());
                                        // Removes the import log rows (ImE_Id in the range zapisanyId+1
                                        // to id) for documents that the failed save did not store.
                                        string zapytanie = "delete [dbo].[ImpElem] where [ImE_ImpId] = " + impSesja.ToString() + " and ImE_Id >" + zapisanyId.ToString() + " and  ImE_Id<=" + id.ToString();
                                        SqlCommand polecenie = new SqlCommand(zapytanie, DokumentLibraryCore.Erp.conn);
                                        polecenie.ExecuteScalar();

                                    }
                                    // A forced collection follows every packet-end save attempt; a
                                    // failure in it is logged rather than raised.
                                    try
                                    {
                                        DokumentLibraryCore.Log.LogAdd("Uruchamiam GC:");
                                        GC.Collect();
                                        GC.WaitForPendingFinalizers();
                                    }
                                    catch (Exception ex)
                                    {

                                        DokumentLibraryCore.Log.LogAdd("Bład podczas GC" + ex);


                                    }
                                }

                            }

                            // Stops on a stop request, once ile headers have been counted, or at
                            // the first failure when ile is positive; the failed header was
                            // already added to bledy above.
                            if (DokumentLibrary.dsKsiegowosc.Przerwij || licznikElem > ile || (ile > 0 && id == 0))
                            {
                                break;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Deletes the VAT record with this ID and commits at once. Unlike usunDekretOptima, a Save
        /// failure propagates here with the session kept.
        /// </summary>
        public override void usunVatOptima(int Id)
        {
            if (Sesja == null && Program.ERP.Login != null)
            {
                Sesja = Program.ERP.Login.CreateSession();
            }
           
            CDNBase.ICollection RejVAT = (CDNBase.ICollection)Sesja.CreateObject("CDN.RejestryVAT");
            RejVAT.Delete("VaN_VaNID =" + Id.ToString());
            Sesja.Save(); }

        /// <summary>
        /// Deletes the decree only while it is still in the buffer (DeN_Bufor = 1), which is the
        /// state saveOneDekToOptima gives every decree it creates; a decree that is no longer
        /// buffered does not match the filter.
        /// </summary>
        public override void usunDekretOptima(int Id)
        {
            if (Sesja == null && Program.ERP.Login != null)
            {
                Sesja = Program.ERP.Login.CreateSession();
            }
            CDNKH.Dekrety dekrety = (CDNKH.Dekrety)Sesja.CreateObject("CDN.Dekrety");
            dekrety.Delete("DeN_DeNId =" + Id.ToString() + " and DeN_Bufor = 1");
            try
            {
                Sesja.Save();
            }
            catch (Exception exc)
            {
                DokumentLibraryCore.Log.LogAdd("Błąd podczas usuwania dokumentu id:" + Id.ToString());
                // The failed deletion goes with its session, and the caller keeps the log entry.
                Sesja.Dispose();
                Sesja = null;
                throw;
            }
        }


        /// <summary>
        /// Creates one buffered decree from a DekNag row and its DekElem rows, and returns the
        /// import-log id from dodajImportDoLoga, or 0 on failure; saveDekToOptima treats 0 as a
        /// failure.
        /// </summary>
        public int saveOneDekToOptima(dsKsiegowosc.DekNagRow row, AdoSession Sesja, int impSesja, bool ZapiszSesje, bool rozliczaj)
        {
            int Id = 0;

            try
            {
                // A header without lines creates no decree: only a log entry with ERP id 0 is
                // written, and its id is returned as a success.
                if (DekElem.Select("DeE_DeNId =" + row.DeN_DeNId.ToString()).Length == 0)
                {
                     DokumentLibraryCore.Log.LogAdd("Dodaje bez pozycji!! " + row.DeN_IdentKsieg + " data : " + row.DeN_DataOpe.ToString());
                    DokumentLibraryCore.Log.LogAdd("Dodaje informacje do Loga o imporcie " + row.DeN_IdentKsieg);
                    Id = dodajImportDoLoga(dsKsiegowosc.RodzajImportu.DEKRET, row.DeN_DeNId, 0, impSesja, dsKsiegowosc.StanImportu.ZAIMPORTOWANY);
                    DokumentLibraryCore.Log.LogAdd("Log zapisany " + row.DeN_IdentKsieg);

                }
                else
                {

                    DokumentLibraryCore.Log.LogAdd("Dodaje dekret do optimy " + row.DeN_IdentKsieg + " data : " + row.DeN_DataOpe.ToString());
                    IKonfiguracja Konfiguracja = (CDNKONFIGLib.IKonfiguracja)Sesja.Login.CreateObject("CDNKonfig.Konfiguracja");
                    CDNBase.ICollection Waluty = (CDNBase.ICollection)Sesja.CreateObject("CDN.Waluty");


                    int okresObrach = row.DeN_OObId;

                    CDNKH.Dekrety dekrety = (CDNKH.Dekrety)Sesja.CreateObject("CDN.Dekrety");

                    CDNKH.IDekret dekret = (CDNKH.IDekret)dekrety.AddNew();

                    CDNBase.ICollection dziennikiOpt = (CDNBase.ICollection)Sesja.CreateObject("CDN.Dzienniki");
                    // The source journal is mapped to the ERP journal symbol and looked up in the
                    // header's own fiscal period, so the same symbol in another period is never
                    // picked.
                    string symbolDziennika = getMapDziennik(row.DeN_Dziennik, DokumentLibrary.dsKsiegowosc.RodzajImportu.DEKRET);

                    CDNDave.IDziennik dziennik = (CDNDave.IDziennik)dziennikiOpt["Dzi_Symbol = '" + symbolDziennika.Replace("'", "''") + "' AND Dzi_OObID=" + okresObrach + "" ];
                    dekret.DziID = dziennik.ID;
                    dekret.DataDok = row.DeN_DataDok;
                    dekret.DataOpe = row.DeN_DataOpe;
                    dekret.DataWys = row.DeN_DataWys;
                    // Dokument falls back to IdentKsieg when it is blank, and Opis falls back the
                    // same way from the category.
                    if (row.DeN_Dokument.Trim() != "")
                    {
                        dekret.Dokument = row.DeN_Dokument;
                    }
                    else
                    {
                        dekret.Dokument = row.DeN_IdentKsieg;
                    }
                    dekret.IdentKsieg = row.DeN_IdentKsieg;
                    if (row.DeN_Kategoria.Trim() != "")
                    {
                        dekret.Opis = row.DeN_Kategoria;
                    }
                    else
                    {
                        dekret.Opis = row.DeN_IdentKsieg;
                    }
                    dekret.Storno = row.DeN_Storno;
                    // Every decree is created in the buffer rather than posted.
                    dekret.Bufor = 1;
                    CDNBase.ICollection dekrety_el = dekret.Elementy;
                    foreach (System.Data.DataRow rowele in DekElem.Select("DeE_DeNId =" + row.DeN_DeNId.ToString()))
                        {

                            dsKsiegowosc.DekElemRow elemR = (dsKsiegowosc.DekElemRow)rowele;
                            DokumentLibraryCore.Log.LogAdd("Dodaje element dekretu " + elemR.DeE_Dokument + " konto Wn:" + elemR.DeE_KontoWn + ", kontoMa :" + elemR.DeE_KontoMa + ", kwota :" + elemR.DeE_Kwota.ToString());


                            CDNKH.IDekretElement dekElem = (CDNKH.IDekretElement)dekrety_el.AddNew();


                            // Accounts are looked up per element in the header's fiscal period,
                            // each side only when its number is non-blank. A failed lookup is
                            // logged and leaves that side empty.
                            CDNBase.ICollection kontaOpt = (CDNBase.ICollection)Sesja.CreateObject("CDN.Konta");


                            CDNKH.IKonto kontoWn;
                            CDNKH.IKonto kontoMa;
                            if (elemR.DeE_KontoWn != null)


                                if (elemR.DeE_KontoWn.Trim() != "")
                                {
                                    try
                                    {
                                        kontoWn = (CDNKH.IKonto)kontaOpt["Acc_Numer = '" + elemR.DeE_KontoWn.Replace("'", "''") + "' AND Acc_OObID=" + okresObrach + "" ];
                                        dekElem.KontoWn = (CDNKH.Konto)kontoWn;
                                    }
                                    catch (Exception exc)
                                    {
                                        DokumentLibraryCore.Log.LogAdd("Problem przy dodawaniu konta WN " + elemR.DeE_KontoWn);
                                    }

                                }
                            if (elemR.DeE_KontoMa != null)
                                if (elemR.DeE_KontoMa.Trim() != "")
                                {
                                    try
                                    {
                                        kontoMa = (CDNKH.IKonto)kontaOpt["Acc_Numer = '" + elemR.DeE_KontoMa.Replace("'", "''") + "' AND Acc_OObID=" + okresObrach + ""];
                                        dekElem.KontoMa = (CDNKH.Konto)kontoMa;
                                    }
                                    catch (Exception exc)
                                    {
                                        DokumentLibraryCore.Log.LogAdd("Problem przy dodawaniu konta MA " + elemR.DeE_KontoMa);
                                    }
                                }
                            // An element with neither side resolved is logged but still stays in
                            // the decree.
                            if (dekElem.KontoMa == null && dekElem.KontoWn == null)
                            {
                                
                                DokumentLibraryCore.Log.LogAdd("Problem z ustaleniem konta " + elemR.DeE_KontoMa + "," + elemR.DeE_KontoWn);
                            }
                            // The element's Dokument falls back to the header's IdentKsieg.
                            if (elemR.DeE_Dokument != "")
                            {
                                dekElem.Dokument = elemR.DeE_Dokument;
                            }
                            else
                            {
                                dekElem.Dokument = row.DeN_IdentKsieg;
                            }



                            dekElem.Opis = elemR.DeE_Kategoria;
                            dekElem.Kwota = elemR.DeE_Kwota;
                            
                            // Currency handling runs for a currency other than PLN, or for any
                            // non-zero foreign amount.
                            if (((elemR.DeE_Waluta != "" && elemR.DeE_Waluta != "PLN")) || elemR.DeE_KwotaWal != 0)
                            {
                                // A foreign amount with an empty or PLN currency takes its
                                // currency from the linked settlement's KRo_Waluta, and that value
                                // is written back into the DekElem row itself.
                                if ((elemR.DeE_Waluta == "" || elemR.DeE_Waluta == "PLN") && elemR.DeE_Rozrachunki != 0)
                                {
                                  
                                    string zapytanie = "select KRo_Waluta from CDN.KsiRozrachunki where KRo_KRoId =" + elemR.DeE_Rozrachunki.ToString();
                                    SqlCommand polecenie = new SqlCommand(zapytanie, DokumentLibraryCore.Erp.conn);
                                    object symbolWaluty = polecenie.ExecuteScalar();
                                    elemR.DeE_Waluta= symbolWaluty.ToString();
                                }

                                CDNHeal.Waluta waluta = (CDNHeal.Waluta)Waluty["WNa_Symbol='" + elemR.DeE_Waluta.Replace("'", "''") + "'"];
                                dekElem.Waluta = waluta;
                                // The rate goes into KursL with KursM fixed at 1, and Kwota is
                                // assigned again after the currency is set.
                                dekElem.KursL = (double)elemR.DeE_KursWal;
                                dekElem.KursM = 1;
                                dekElem.KwotaWal = elemR.DeE_KwotaWal;
                                dekElem.Kwota = elemR.DeE_Kwota;
                            }

                        }
                        // Logs the accounts of every element. Reading Numer on a side without an
                        // account throws, and the empty catch leaves that string empty.
                        foreach (CDNKH.IDekretElement dekElement in dekrety_el)
                        {
                            string kontWn = "";
                            try
                            {
                                kontWn = dekElement.KontoWn.Numer;
                            }
                            catch
                            {

                            }
                            string kontMa = "";
                            try
                            {
                                kontMa = dekElement.KontoMa.Numer;
                            }
                            catch
                            {

                            }

                            DokumentLibraryCore.Log.LogAdd("WN :" + kontWn + " MA:" + kontMa);

                        }
                        // The decree is saved here only in per-header mode; otherwise it waits in
                        // the session for the caller's packet Save.
                        if (ZapiszSesje==true)
                        {
                            DokumentLibraryCore.Log.LogAdd("Dodaje zapisuje dekret " + row.DeN_IdentKsieg);
                            Sesja.Save();
                        }

                        DokumentLibraryCore.Log.LogAdd("Dodaje informacje do Loga " + row.DeN_IdentKsieg);
                        // The log entry pairs the source header id with dekret.ID, and its id
                        // becomes the return value.
                        Id = dodajImportDoLoga(dsKsiegowosc.RodzajImportu.DEKRET, row.DeN_DeNId, dekret.ID, impSesja, dsKsiegowosc.StanImportu.ZAIMPORTOWANY);
                    DokumentLibraryCore.Log.LogAdd("Dekret zapisany " + row.DeN_IdentKsieg);

                }
            }
            catch (OutOfMemoryException oome)
            {
                // Out of memory is only logged: Id stays 0 and, unlike other failures, the session
                // is kept.
                DokumentLibraryCore.Log.LogAdd("Brak pamięci podczas dodawania dekretu " + row.DeN_IdentKsieg);
            }
            catch (Exception exc)
            {
                DokumentLibraryCore.Log.LogAdd(exc.Message + "Błąd podczas dodawania dekretu " + row.DeN_IdentKsieg + " do optima ");
                // The failed header goes with its session: the new one replaces the class field too,
                // so the retry and the headers after it go into the session that is saved.
                this.Sesja = Sesja = Program.ERP.Login.CreateSession();
                DokumentLibraryCore.Log.LogAdd("Otwieram nową sesje Optima");
                // When the ERP reports that a document taking part in a settlement was removed and
                // settling was requested, the user is told to pair the settlements by hand. The
                // header is then retried once in the new session with rozliczaj false, so the
                // retry cannot repeat, and its result becomes the return value.
                if (exc.Message.Contains("Dokument biorący udział w rozliczeniu został usunięty.") && rozliczaj)
                {
                    MessageBox.Show("Porszę ręcznie sprawdzić i ewentualnie sparować rozrachunki z dekretu " + row.DeN_IdentKsieg);

                    Id = saveOneDekToOptima(row, Sesja, impSesja, ZapiszSesje, false);
                }
            }
            return Id;
        }

        #endregion dekretyImp

        #region ponowny
        /// <summary>
        /// Finds documents sent for import again, through the view for the given kind, and deletes
        /// their earlier ERP copies so the new versions can be imported. Documents unchanged in the
        /// ERP since import are deleted without asking; changed ones are replaced or skipped
        /// according to the user's answer.
        /// </summary>
        public void SprawdzZmienioneZapisy(dsKsiegowosc.RodzajImportu r, int impSes)
        {

            Log.LogAdd("Sprawdzam dokumenty powtórnie wysłane do importu");
            // ImportElem is cleared first so only this query's rows are examined; if the query
            // fails, the failure is logged and nothing is deleted.
            ImportElem.Clear();
            string Query;
            if (r == RodzajImportu.DEKRET)
            {
                Query = "select * from dbo.PowtorkaDekNagImpView";
            }
            else
            {
                Query = "select * from dbo.PowtorkaVatNagImpView";
            }
            System.Data.SqlClient.SqlDataAdapter ZestawienieKsiImp = new System.Data.SqlClient.SqlDataAdapter(Query, DokumentLibraryCore.Erp.conn);
            try
            {
                ZestawienieKsiImp.Fill(ImportElem);
            }
            catch (Exception exc)
            {
                Log.LogAdd("Błąd podczas próby pobrania informacjo o powtórnym imporcie " + exc);
                return;
            }

            // One form instance serves the whole loop, so once Zapamietaj is set the dialog is not
            // shown again, and its last Odp applies to every later modified document.
            PowtornyImportPytanieForm ppif = new PowtornyImportPytanieForm();
            bool usunieto = false;

            foreach (dsKsiegowosc.ImportElemRow impelRow in ImportElem)
            {
                Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " był już importowany");
                bool czyOverwrite = false;
                // An import timestamp earlier than the ERP-side timestamp means the document was
                // changed in the ERP after import.
                if (impelRow.ImE_TSImport < impelRow.ImE_TSOptima)
                {
                    Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " był modyfikowany w Optimie");
                    if (ppif.Zapamietaj == false)
                    {
                        ppif.NumerDok = impelRow.IdentyfikatorKsiegowy;
                        ppif.ShowDialog();
                    }

                    if (ppif.Odp == PowtornyImportPytanieForm.Odpowiedz.Kasowanie_Podmien)
                    {
                        czyOverwrite = true;
                        Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " zostanie zastąpiony : Decyzja użytkownika ");
                    }
                    else if (ppif.Odp == PowtornyImportPytanieForm.Odpowiedz.Pomin)
                    {
                        // Skip writes a POMIN log entry for the new document id. An answer other
                        // than replace or skip leaves the document untouched, with no log change.
                        czyOverwrite = false;
                        dodajImportDoLoga(r, impelRow.NewDokId, 0, impSes, dsKsiegowosc.StanImportu.POMIN);
                        Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " zostani pominięty przy tym i następnym imporcie : Decyzja użytkownika informacja w logu została zaktualizowana");

                    }

                }
                else
                {
                    Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " zostanie usuniety i podmieniony ponieważ nie był zmodyfikowany w optimie");
                    czyOverwrite = true;
                }

                // The document is deleted in the ERP first, and the previous import's log is
                // withdrawn afterwards. A failed decree deletion rethrows out of the loop, so the
                // remaining documents are not processed.
                if (czyOverwrite)
                {
                    usunieto = true;
                    Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " jest usuwany ");

                    if (r==RodzajImportu.DEKRET)
                    {
                        usunDekretOptima(impelRow.ImE_OptimaId);
                    }
                    else
                    {
                        usunVatOptima(impelRow.ImE_OptimaId); 
                    }
                    Log.LogAdd(impelRow.IdentyfikatorKsiegowy + " zmieniana jest informacje w logu poprzedniego importu ");
                    wycofajLoga(impelRow);
                }
            }

            // Both delete methods committed through the shared session; setting it to null makes
            // the next operation open a fresh one.
            if (usunieto)
            {
                Sesja = null;
                Log.LogAdd("Sesja Optimy zostaje wyzerowana ");
            }
        }
        #endregion
    }
}

/*
 * Imports accounting records into the ERP through a COM session that is created at login, kept in
 * the Sesja field and reused across calls. saveToERP takes a VAT register header: it finds or
 * creates the contractor, skips the record if an SQL count finds the same contractor and document
 * number already booked, fills a new VAT record with its dates, flags, currency, payment and
 * elements, then saves. saveCashToERP creates a cash or bank entry: it attaches the entry to the
 * report covering its date, or to a new report, and picks the KW or KP definition from the
 * direction. Both methods return the new ID and full number, or 0 and an empty number after a
 * failure. On any failure the session is disposed and cleared, so the next call logs in again.
 */
using System;
using CDNHeal;
using OP_KASBOLib;
using CDNBase;
using DokumentLibraryCore;

namespace optimaEdi
{
    public class dsKsiOpt : DokumentLibraryCore.dsKsi
    {
        /// <summary>
        /// Shared ERP session, created on first use by either save method. It is disposed and set
        /// back to null after a failure or a duplicate. DodajElementyDoRejestru reads this field
        /// rather than a parameter, so it needs the session to exist already.
        /// </summary>
        private CDNBase.AdoSession Sesja;
       
        /// <summary>
        /// Exceptions are caught and logged, not rethrown, so the caller learns of a failure only
        /// from the result, which then holds ID 0 and an empty number. A duplicate gives ID -10 and
        /// the text "duplikat".
        /// </summary>
        public override dsSchematyImportu.ImportResoult saveToERP(NaglowkiRow row, dsSchematyImportu.ImportSchematRow schemat)
        {
            Log.LogAdd("uruchomSchemat dsKsi saveToERP");

            string newNumer = "";
            int newID = 0;

            try
            {
                // The login happens only when no session is held, so consecutive imports share one
                // session until it is reset.
                if (Sesja == null)
                {
                    Erp.ERP.LogIn();
                    Sesja = Program.ERP.Login.CreateSession();
                }

                Log.LogAdd("Dodaje zapis w rejestrze w Optimie :" + row.VaN_Dokument);

                // Runs before Platnosci and Elementy, members of the base class, are read further
                // down.
                base.GetNaglowekInfo(row);

                IKontrahent newKontrahent = null;

                // The result is null when the row has no tax number. An exception from saving a
                // new contractor ends up in the catch at the end of this method and fails the
                // record.
                newKontrahent = getKnt(Sesja, row);
                

                // These collections are created once and later serve the currency and payment-form
                // lookups by filter string.
                CDNBase.ICollection formyPlatnosciCollection = (CDNBase.ICollection)Sesja.CreateObject("CDN.FormyPlatnosci");
                CDNBase.ICollection walutyCollection = (CDNBase.ICollection)Sesja.CreateObject("CDN.Waluty");
                CDNBase.ICollection rejestryVATCollection = (CDNBase.ICollection)Sesja.CreateObject("CDN.RejestryVAT");

                // AddNew only adds the record to the session. Nothing reaches the database until
                // Sesja.Save.
                CDNRVAT.VAT newRejestr = (CDNRVAT.VAT)rejestryVATCollection.AddNew();
                newRejestr.Typ = row.VaN_Typ;

                System.Console.WriteLine("Typ ustawiony");

              

                // A failed open is ignored here. The state check that follows then skips the
                // duplicate query.
                if (Erp.conn.State != System.Data.ConnectionState.Open)
                {
                    try
                    {
                        Erp.conn.Open();
                    }
                    catch { }
                }

                if (Erp.conn.State == System.Data.ConnectionState.Open)
                {
                    
                    // Duplicates are matched on contractor ID plus the trimmed document number. If
                    // the connection cannot be opened or the query throws, the check is skipped
                    // and the import goes on.
                    // A record without a tax number has no contractor, its id taken as 0.
                    string sql = " select count(*) from CDN.VatNag where VaN_PodID = " + (newKontrahent == null ? 0 : newKontrahent.ID).ToString() + " and VaN_Dokument = @Dokument";
                    System.Console.WriteLine("Szukam Duplikatów.1: " + sql);

                    System.Data.SqlClient.SqlCommand command =
                    new System.Data.SqlClient.SqlCommand(sql, Erp.conn);
                    command.Parameters.AddWithValue("@Dokument", row.VaN_Dokument.Trim());
                    try
                    {
                        // The count comes back as an object, so it is parsed as text. A null or
                        // non-numeric result throws and lands in the catch below, which lets the
                        // import continue.
                        Object res = command.ExecuteScalar();
                        System.Console.WriteLine("Szukam Duplikatów.2 " + res.ToString());


                        int duplikaty = int.Parse(res.ToString());


                        if (duplikaty>0)
                        {
                            // The unsaved VAT record is discarded with the session. A contractor
                            // created by getKnt has already been saved and stays in the database.
                            Sesja.Dispose();
                            Sesja = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            return new dsSchematyImportu.ImportResoult(-10, "duplikat", 0);
                        }
                    }
                    catch (Exception exp)
                    {
                        System.Console.WriteLine("Szukam Duplikatów.Ex " + exp);
                    }
                }




                // With no contractor, the cast passes null and the record has no counterparty.
                newRejestr.Podmiot = (CDNHeal.IPodmiot)newKontrahent;
                newRejestr.Rejestr = row.VaN_Rejestr;



                System.Console.WriteLine("Rejestr ustawiony: " + newRejestr.Rejestr + " kontrahent: " + newKontrahent?.Nazwa1);

                // MinValue means no declaration month was given, and the blocks that assign
                // deklDate test for that value.
                DateTime deklDate = DateTime.MinValue;
                if (row.VaN_DeklRokMies != 0)
                {
                    // The value is read as year times 100 plus month: year is the quotient by 100
                    // and month is the remainder. The last two digits must therefore be 1 to 12,
                    // or the DateTime constructor throws and the record fails. Going to the first
                    // day, adding one month and subtracting one day gives the last day of that
                    // month, which handles month lengths and leap years.
                    int year = row.VaN_DeklRokMies / 100;
                    int month = row.VaN_DeklRokMies - (year * 100);
                    deklDate = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);
                }
                
                newRejestr.DataWys = row.VaN_DataWys;
                
                // A rejected booking date is ignored, and the record keeps whatever default it
                // has.
                try
                {

                    newRejestr.DataZap = row.VaN_DataZap;
                }
                catch (Exception) { }
                newRejestr.DataOpe = row.VaN_DataOpe;
                // The deduction date, tax-obligation date and declaration month are set only when
                // a declaration month exists. Otherwise the ERP defaults remain.
                if (deklDate != DateTime.MinValue)
                {
                    newRejestr.DataPrawaOdliczenia = deklDate;
                    newRejestr.DataObowiazkuPodatkowego = deklDate;
                    newRejestr.DeklRokMies = row.VaN_DeklRokMies;
                }




                
                newRejestr.DataWys = row.VaN_DataWys;
                // The untrimmed number is stored, while the duplicate check compares the trimmed
                // number.
                if (row.VaN_Dokument.Trim() != "")
                {
                    newRejestr.Dokument = row.VaN_Dokument;
                    
                }
                else if (row.VaN_Dokument.Trim() != "")
                {
                    newRejestr.IdentKsieg = row.VaN_Dokument + "/" + row.VaN_Rejestr;
                    
                }

                System.Console.WriteLine("IdentKsieg ustawiony");

                
                // Flags, category text and correction fields are copied from the row unchanged.
                newRejestr.RozliczacVAT = row.VaN_RozliczacVat7;
                newRejestr.RozliczacVATUE = row.VaN_RozliczacVatUE;
                newRejestr.Finalny = row.VaN_Finalny;
                newRejestr.Export = row.VaN_Export;
                newRejestr.Detal = row.VaN_Detal;                
                newRejestr.KategoriaOpis = row.VaN_Kategoria;
                newRejestr.Korekta = row.VaN_Korekta;

                
                newRejestr.KorektaDo = row.VaN_KorektaDo;
                newRejestr.KorektaVAT = row.VaN_KorektaVAT;

                //waluta
                if (!string.IsNullOrEmpty(row.VaN_Waluta))
                {
                    try
                    {
                        newRejestr.Waluta = (CDNHeal.Waluta)walutyCollection["WNa_Symbol='" + row.VaN_Waluta.Replace("'", "''") + "'"];

                    }
                    catch { }
                }


                // Only the first payment is used. The lookup has no try of its own, so if it
                // throws, the whole record fails. If it returns null, the form is left unset, but
                // the due date is still taken.
                if (base.Platnosci.Count > 0)
                {
                    OP_KASBOLib.FormaPlatnosci wybranaFormaPlatnosci = (OP_KASBOLib.FormaPlatnosci)formyPlatnosciCollection["FPl_Nazwa = '" + base.Platnosci[0].Sposob.Replace("'", "''") + "'"];
                    if (wybranaFormaPlatnosci != null)
                    {
                        newRejestr.FormaPlatnosci = wybranaFormaPlatnosci;
                    }
                    newRejestr.Termin = base.Platnosci[0].Termin;


                }

               

                   
                    // Each element row becomes one element of the record, added in collection
                    // order.
                    foreach (dsKsi.ElementyRow elemR in Elementy)
                    {
                        Log.LogAdd("Dodaje element Stawka:" + elemR.VaT_Stawka + " kwota " + elemR.VaT_Netto + ",dok :" + elemR.VaT_KatOpis);
                        DodajElementyDoRejestru(newRejestr, elemR);
                    }

                    Log.LogAdd("Zapisuje dokument rejestru VAT " + row.VaN_Dokument);

                    // The dates and the payment are assigned again after the elements are added
                    // and just before saving, with the same values and guards as above.
                    try
                    {

                        newRejestr.DataZap = row.VaN_DataZap;
                    }
                    catch { }
                    newRejestr.DataOpe = row.VaN_DataOpe;
                    newRejestr.DataWys = row.VaN_DataWys;
                    if (deklDate != DateTime.MinValue)
                    {
                        newRejestr.DataPrawaOdliczenia = deklDate;
                        newRejestr.DataObowiazkuPodatkowego = deklDate;
                        newRejestr.DeklRokMies = row.VaN_DeklRokMies;
                    }

                    System.Console.WriteLine("DataZap ustawiona");



                    if (base.Platnosci.Count > 0)
                    {
                        OP_KASBOLib.FormaPlatnosci wybranaFormaPlatnosci = (OP_KASBOLib.FormaPlatnosci)formyPlatnosciCollection["FPl_Nazwa = '" + base.Platnosci[0].Sposob.Replace("'", "''") + "'"];
                        if (wybranaFormaPlatnosci != null)
                        {
                            newRejestr.FormaPlatnosci = wybranaFormaPlatnosci;
                        }
                        newRejestr.Termin = base.Platnosci[0].Termin;


                    }

                    // One save stores the record together with all of its elements. The ID and
                    // full number are available only after it.
                    Sesja.Save();

                    newID = newRejestr.ID;

                    newNumer = newRejestr.NumerPelny;

                    Log.LogAdd("Dodaje informacje do Loga importu " + row.VaN_Dokument);

                    Log.LogAdd("Dokument dodany " + row.VaN_Dokument);

                
              

            }
            catch (Exception exp)
            {
                // Whatever was unsaved in the session is lost. newID and newNumer keep the values
                // they had before the failure, normally 0 and an empty string.
                Log.LogAdd("Wystąpił błąd podczas dodawania rejestru " + exp);

                Sesja?.Dispose();
                Sesja = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            // The third value of the result is always 0 in this method.
            return new dsSchematyImportu.ImportResoult(newID,newNumer,0);
        }

       
        
        /// <summary>
        /// Adds one element to the given VAT record, unsaved. Category lookups go through the Sesja
        /// field, so this must run while the session is set, as it does inside saveToERP.
        /// </summary>
        public void DodajElementyDoRejestru(CDNRVAT.VAT RejestrVAT,dsKsi.ElementyRow elemR)
        {
            CDNBase.ICollection RejestryVATElementyColl = RejestrVAT.Elementy;

            System.Console.WriteLine("Dodawanie elementu: ");

            
            CDNRVAT.VATElement newElement = (CDNRVAT.VATElement)RejestryVATElementyColl.AddNew();

            System.Console.WriteLine("\tDodaję element:");
            
            // Zero means no purchase kind, and the element keeps its default.
            if (elemR.VaT_RodzajZakupu != 0)
            {
                newElement.RodzajZakupu = elemR.VaT_RodzajZakupu;
            }

            System.Console.WriteLine("\tRodzaj zakupu ustawiony");

            // Each category is looked up by its detail code, with quotes doubled. A failed lookup
            // is ignored, and the element is saved without that category.
            if (elemR.VaT_KatOpis != "")
            {
                try
                {
                    CDNBase.ICollection kategorieColl = (CDNBase.ICollection)Sesja.CreateObject("CDN.Kategorie");
                    CDNHeal.IKategoria kategoria = (CDNHeal.IKategoria)kategorieColl["Kat_KodSzczegol = '" + elemR.VaT_KatOpis.Replace("'", "''") + "'"];
                    newElement.Kategoria = (CDNHeal.Kategoria)kategoria;
                }
                catch { }
            }
            if (elemR.VaT_Kat2Opis != "")
            {
                try
                {
                    CDNBase.ICollection kategorieColl = (CDNBase.ICollection)Sesja.CreateObject("CDN.Kategorie");
                    CDNHeal.IKategoria kategoria = (CDNHeal.IKategoria)kategorieColl["Kat_KodSzczegol = '" + elemR.VaT_Kat2Opis.Replace("'", "''") + "'"];
                    newElement.Kategoria2 = (CDNHeal.Kategoria)kategoria;
                }
                catch { }
            }

            newElement.Flaga = elemR.VaT_Flaga;
            // The rate is converted to double because the element's Stawka is assigned a double.
            newElement.Stawka = (double)elemR.VaT_Stawka;
            System.Console.WriteLine("\tStawka ustawiona" + newElement.Stawka + "Flaga :" + newElement.Flaga);

            newElement.Netto = elemR.VaT_Netto;
            System.Console.WriteLine("\tNetto ustawione"); 
            newElement.VAT = elemR.VaT_VAT;
            System.Console.WriteLine("\tVAT ustawione"); 
            newElement.Odliczenia = elemR.VaT_Odliczenia;
            System.Console.WriteLine("\tOdliczenia ustawione\n");
            // The category text is stored as given, whether or not the category lookup succeeded.
            if (elemR.VaT_KatOpis != "")
            {
                newElement.KatOpis = elemR.VaT_KatOpis;
            }

            System.Console.WriteLine("\t Zapis ze stawką ustawiona" + newElement.Stawka);



        }




        /// <summary>
        /// Resolves the contractor for a header in three steps: by tax number among active
        /// contractors, then by code equal to the raw tax field, then by creating and saving a new
        /// contractor. It returns null when the tax field is empty after dashes are removed, and
        /// the save of a new contractor happens in the session passed in.
        /// </summary>
        public IKontrahent getKnt(CDNBase.AdoSession Sesja, NaglowkiRow row)
        {

            IKontrahent newKontrahent = null;

            CDNBase.ICollection KntColl = (CDNBase.ICollection)Sesja.CreateObject("CDN.Kontrahenci");

            string kntNip = row.VaN_KntNipE.Replace("-", "");

            if (newKontrahent == null && kntNip != "")
            {
     
                if (newKontrahent == null)
                {

                    // Finds the first digit in the tax field. When there is one, nip takes the tax
                    // field; otherwise nip keeps the value of the country field. For example,
                    // "123-456" has a digit at index 0, so nip is "123-456" and becomes "123456"
                    // below.
                    int index = row.VaN_KntNipE.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' }, 0);
         
                    string kodKraju = row.VaN_KntNipKraj;
                    string nip = row.VaN_KntNipKraj;

                    if (index >= 0)
                    {
                        kodKraju = row.VaN_KntNipKraj;
                        nip = row.VaN_KntNipE;
                    }

                    if (nip.Length > 0)
                    {
                        try
                        {
                            nip = nip.Replace("-", "");
                            Log.LogAdd("Szukam Kontrahenta  po NIP: " + nip);
                            // The number is compared with both tax-number columns, and inactive
                            // contractors are excluded. A failed lookup leaves the contractor
                            // null, so the next step runs.
                            newKontrahent = (IKontrahent)KntColl["(Knt_NIP= '" + nip.Replace("'", "''") + "' OR Knt_NipE= '" + nip.Replace("'", "''") + "') and Knt_Nieaktywny = 0 "];
                        }
                        catch(Exception)
                        {

                        }
                    }


                    Log.LogAdd("Szukam Kontrahenta  po Nipie: " + row.VaN_KntNipE); 


                    // The fallback matches the raw field, dashes included, against the contractor
                    // code. It runs only when the trimmed field has at least two characters.
                    if (newKontrahent == null && row.VaN_KntNipE.Trim().Length > 1)
                    {
                        try
                        {
                            Log.LogAdd("Szukam Kontrahenta  po Nipie: " + row.VaN_KntNipE);
                            newKontrahent = (IKontrahent)KntColl["Knt_Kod= '" + row.VaN_KntNipE.Replace("'", "''") + "'"];
                        }
                        catch (Exception)
                        {

                        }
                    }


                    // A new contractor is created only when neither lookup found one and the tax
                    // field has a non-blank value.
                    if (newKontrahent == null)
                    {
                        if (row.VaN_KntNipE.Trim().Length > 0)
                        {
                            newKontrahent = (IKontrahent)KntColl.AddNew();
                            Log.LogAdd("Dodaje Kontrahenta " + row.VaN_KntNipE);
                           
                            CDNHeal.IAdres adres = newKontrahent.Adres;
                            CDNHeal.INumerNIP numerNIP = newKontrahent.NumerNIP;

                            // The address is filled in place through the reference.
                            GetAdres(ref adres, row);

                            try
                            {
                                // A failed tax-number setup is ignored, and the contractor is
                                // still created without it.
                                numerNIP.UstawNIP(kodKraju, nip, 1);
                            }
                            catch (Exception)
                            {
                            }

                            // The acronym is the raw tax field. Otherwise PodID is padded with
                            // zeros to five characters, so 42 gives "00042".
                            if (row.VaN_KntNipE != "")
                            {
                                newKontrahent.Akronim = row.VaN_KntNipE;
                            }
                            else
                            {
                                newKontrahent.Akronim = row.VaN_PodID.ToString().PadLeft(5,'0');
                            }

                            newKontrahent.Nazwa1 = row.VaN_KntNazwa1;
                            newKontrahent.Nazwa2 = row.VaN_KntNazwa2;
                            string nazwaPelna = newKontrahent.NazwaPelna;
                            // A new contractor always gets the payment form named "przelew",
                            // looked up by name. If the lookup returns null, null is assigned.
                            string formaPlatnosci = "przelew";
                            CDNBase.ICollection formyPlatnosciCollection = (CDNBase.ICollection)Sesja.CreateObject("CDN.FormyPlatnosci");
                            OP_KASBOLib.FormaPlatnosci wybranaFormaPlatnosci = (OP_KASBOLib.FormaPlatnosci)formyPlatnosciCollection["FPl_Nazwa = '" + formaPlatnosci + "'"];

                            newKontrahent.FormaPlatnosci = wybranaFormaPlatnosci;

                            // A failed save of the new contractor fails the record, so no record is
                            // booked to an unsaved contractor.
                            try
                            {
                                Sesja.Save();
                            }
                            catch (Exception)
                            { throw; }
                        }
                    }


                    // This line is logged for found and created contractors alike.
                    Log.LogAdd("Kontrahent dodany " + row.VaN_KntNazwa1);

                }
            }

            return newKontrahent;
        }


        /// <summary>
        /// Copies the row's address fields onto the given address. The first setter that throws
        /// stops the rest, but fields set before it are kept. The same object is also returned.
        /// </summary>
        private CDNHeal.IAdres GetAdres(ref CDNHeal.IAdres Adres,NaglowkiRow row)
        {
            try
            {
                Adres.NrLokalu = row.VaN_KntNrLokalu;
                Adres.NrDomu = row.VaN_KntNrDomu;
                Adres.Ulica = row.VaN_KntUlica;
                Adres.KodPocztowy = row.VaN_KntKodPocztowy;
                Adres.Kraj = row.VaN_KntNipKraj;
                Adres.Miasto = row.VaN_KntMiasto;
            }
            catch (Exception)
            {

            }

            return Adres;
        }



        /// <summary>
        /// Creates one cash or bank entry from the row and reports a failure the same way saveToERP
        /// does: the error is logged, the session is dropped, and the result holds 0 and an empty
        /// string.
        /// </summary>
        public override dsSchematyImportu.ImportResoult saveCashToERP(CashOperationsRow row, dsSchematyImportu.ImportSchematRow schemat)
        {
            Log.LogAdd("uruchomSchemat dsKsi saveCashToERP");

            string newNumer = "";
            int newID = 0;

            try
            {

                if (Sesja == null)
                {
                    Erp.ERP.LogIn();
                    Sesja = Program.ERP.Login.CreateSession();
                }
                OP_KASBOLib.ZapisyKB zapisy = (OP_KASBOLib.ZapisyKB)Sesja.CreateObject("CDN.ZapisyKB");
                OP_KASBOLib.RaportyKB raporty = (OP_KASBOLib.RaportyKB)Sesja.CreateObject("CDN.RaportyKB");

                OP_KASBOLib.IZapisKB newKP =
                       (OP_KASBOLib.IZapisKB)zapisy.AddNew();

                // The account is chosen by its symbol, and the new entry and any new report both
                // use it.
                OP_KASBOLib.IRachunek rachunek =
                      (OP_KASBOLib.IRachunek)Sesja.CreateObject("CDN.Rachunki", "BRa_Symbol = '" + row.CashRegistryCode.Replace("'", "''") + "'");

                newKP.Rachunek = (OP_KASBOLib.Rachunek)rachunek;


                Int32 RapId = 0;

                if (Erp.conn.State != System.Data.ConnectionState.Open)
                {
                    try
                    {
                        Erp.conn.Open();
                    }
                    catch { }
                }



                if (Erp.conn.State == System.Data.ConnectionState.Open)
                {
                    // Selects a report on this account that opened on or before the entry date and
                    // is not closed before it. A report with no closing date counts as open,
                    // through a date ten years ahead. ExecuteScalar returns the first matching ID.
                    // When no row matches, the result is null, ToString throws, and the catch
                    // below leaves RapId at 0.
                    string sql = @" select BRp_BRpID from CDN.BnkRaporty  JOIN CDN.BnkRachunki ON BRp_BRaID = BRa_BRaID and BRa_Symbol = @Symbol where BRp_DataDok<=@DateFrom and ISNULL(BRp_DataZam, DATEADD(year,10, CURRENT_TIMESTAMP))>= @DateTo";
                    System.Console.WriteLine("Szukam Duplikatów.1: " + sql);

                    System.Data.SqlClient.SqlCommand command =
                    new System.Data.SqlClient.SqlCommand(sql, Erp.conn);

                    // Both bounds get the same value, the entry date.
                    System.Data.SqlClient.SqlParameter dataOd = new System.Data.SqlClient.SqlParameter("@DateFrom", System.Data.SqlDbType.DateTime);
                    dataOd.Value = row.Date;
                    command.Parameters.Add(dataOd);

                    System.Data.SqlClient.SqlParameter dataDo = new System.Data.SqlClient.SqlParameter("@DateTo", System.Data.SqlDbType.DateTime);
                    dataDo.Value = row.Date;
                    command.Parameters.Add(dataDo);

                    System.Data.SqlClient.SqlParameter symbol = new System.Data.SqlClient.SqlParameter("@Symbol", row.CashRegistryCode);
                    command.Parameters.Add(symbol);                                        

                    try
                    {
                        Object res = command.ExecuteScalar();
                        RapId = int.Parse(res.ToString());
                        System.Console.WriteLine("Znalazłem Raport  " + res.ToString());

                    }
                    catch (Exception)
                    {
                    }
                }



                OP_KASBOLib.IRaportKB raport = null;

                // When no open report was found, or the query could not run, a new report is
                // created that opens and closes on the entry date.
                if (RapId != 0)
                {
                    raport=(OP_KASBOLib.IRaportKB)Sesja.CreateObject("CDN.RaportyKB","BRp_BRpID = "+RapId.ToString());

                }
                else
                {
                    raport = (OP_KASBOLib.RaportKB)raporty.AddNew();
                    raport.Rachunek = (OP_KASBOLib.Rachunek)rachunek;
                    raport.DataOtw = row.Date;
                    raport.DataZam = row.Date;
                }

                newKP.RaportKB = (OP_KASBOLib.RaportKB)raport;


                CDNHeal.DefinicjaDokumentu definicja = null;
                // Direction -1 selects the KW document definition. Any other value, including 0,
                // selects KP.
                if (row.Direction == -1)
                {
                    definicja = (CDNHeal.DefinicjaDokumentu)Sesja.CreateObject("CDN.DefinicjeDokumentow", "DDf_Symbol = 'KW'");
                }
                else
                {
                    definicja = (CDNHeal.DefinicjaDokumentu)Sesja.CreateObject("CDN.DefinicjeDokumentow", "DDf_Symbol = 'KP'");
                }
                newKP.DefinicjaDokumentu = definicja;

                // An empty customer code, or a code that is not found, leaves the entry without a
                // counterparty.
                if (row.CustCode != "")
                {
                    try
                    {
                        CDNHeal.Kontrahenci kontrahenci = (CDNHeal.Kontrahenci)Sesja.CreateObject("CDN.Kontrahenci");
                        CDNHeal.IKontrahent knt = (CDNHeal.IKontrahent)kontrahenci["Knt_Kod='" + row.CustCode.Replace("'", "''") + "'"];
                        newKP.Podmiot = (CDNHeal.IPodmiot)knt;
                    }
                    catch (Exception)
                    { }

                }

                newKP.DataDok = row.Date;
                newKP.Kwota = row.Value;
                newKP.Opis = row.Description;
                newKP.Rozliczono = row.ForSettelment;

                 // A rejected counter-account symbol is ignored, and the entry is saved without
                 // it.
                 if(!string.IsNullOrEmpty(row.AccountSymbol))
                {
                    try
                    {
                newKP.KontoPrzeciwstawne = row.AccountSymbol;
                    }
                    catch (Exception)
                    {
                    }
                }


                if (row.DocumentNumber != "")
                {
                    newKP.NumerObcy = row.DocumentNumber;
                }

                // This save stores the entry and any new report. The ID and full number are read
                // after the second save.
                Sesja.Save();

                Console.WriteLine("Dodano zapis: {0}", newKP.NumerPelny);


                Sesja.Save();

                newID = newKP.ID;

                newNumer = newKP.NumerPelny;

                Log.LogAdd("Dokument dodany " + row.DocumentNumber);

               
            }
            catch (Exception exp)
            {
                // The session is dropped as in saveToERP, so the next import logs in again.
                Log.LogAdd("Wystąpił błąd podczas dodawania rejestru " + exp);

                Sesja?.Dispose();
                Sesja = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            return new dsSchematyImportu.ImportResoult(newID, newNumer, 0);
        }

    }
}

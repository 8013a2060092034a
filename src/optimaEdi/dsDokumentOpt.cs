/*
 * Takes an imported document held in the dataset (currRow, Elements, the Seller and Invoice
 * fields) and writes it into the ERP through CDNBase.AdoSession COM objects. It also issues
 * quantity corrections to earlier sales invoices to realize correction orders. saveToERP passes a
 * schema to saveToOptima, which resolves the contractor with getKnt and GetAdres and each item
 * with getTowar and getUM, saves them, builds the header and lines, saves the document, then adds
 * the parent relation and description by direct SQL. Corrections flow from
 * pobierajZamowieniaKorektyIrealizuj through realizujListeKorektNaZamowienie to
 * ralizacjaKorektyZamowienia, once per order. SesjaObj and DokumentObj, when both set, make saving
 * happen inside a caller's session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DokumentLibraryCore;
using System.Data;
using CDNHlmn;
using System.ComponentModel;
using System.Windows.Forms;

using System.Data.SqlClient;
using DokumentLibrary;
using OP_CSRSLib;
using System.Runtime.InteropServices;



namespace optimaEdi
{
    /// <summary>
    /// Subclass of dsDokument that adds the ERP-side saving; the imported values it reads, such as
    /// currRow, Elements, TrN_Korekta and the Seller and Invoice fields, are members of the base
    /// class.
    /// </summary>
    public class dsDokumentOpt : dsDokument
    {
        /// <summary>
        /// Caller-supplied session. saveToOptima and addCRMTask use it only when it and DokumentObj
        /// are both non-null. In that case saveToOptima also skips the contractor lookup, the
        /// header setup and the Bufor and GenerujWZ settings, leaving them as the caller set them.
        /// </summary>
        public CDNBase.AdoSession SesjaObj = null;
        /// <summary>
        /// Caller-supplied document that saveToOptima fills with lines and saves through SesjaObj;
        /// when SesjaObj is null it is ignored and a new document is created instead.
        /// </summary>
        public CDNHlmn.IDokumentHaMag DokumentObj = null;




        #region Metody techniczne


        /// <summary>
        /// Funkcja dodaje towar do Optimy ale w wersji tylko z
        /// wykozystianiem obiektu typu CDNBase.AdoSession, Bez 
        /// polaczenia z ColectioRow
        /// </summary>
        protected static void DodanieTowaru(CDNBase.AdoSession Sesja)
        {
            // Adds one item whose name, code, VAT rates and unit are fixed literals, independent
            // of the dataset. It commits the item with Sesja.Save before printing the name that
            // was read back from Nazwa1.
            CDNTwrb1.Towary towary = (CDNTwrb1.Towary)Sesja.CreateObject("CDN.Towary", null);
            CDNTwrb1.ITowar towar = (CDNTwrb1.ITowar)towary.AddNew(null);
            towar.Nazwa = "Nowy towar dodany z C#";
            String s = towar.Nazwa1;
            towar.Kod = "NOWY_C#";

            // The rate is set in both forms the item exposes, decimal (Stawka, StawkaZak) and text
            // (StawkaVat, StawkaVatZak), for sales and purchases alike.
            towar.Stawka = 22.00m;
            towar.StawkaVat = "22.00";
            towar.StawkaVatZak = "22.00";
            towar.StawkaZak = 22.00m;
            towar.JM = "SZT";

            Sesja.Save();
            Console.WriteLine("Towar dodany: " + s);
        }

        /// <summary>
        /// Przygotowuje tekst do wklejenia w filtr zapytania (podwaja apostrofy)
        /// </summary>
        protected static string sqlTekst(string tekst)
        {
            // Null passes through unchanged. Doubling apostrophes keeps the value inside the
            // quoted literals of the filter strings built below, e.g. A'B becomes A''B in
            // "Knt_Kod= 'A''B'".
            if (tekst == null)
            {
                return null;
            }
            return tekst.Replace("'", "''");
        }
        #endregion
        #region ImporZODBC
        /// <summary>
        /// Returns an instance of this subclass, so whoever calls getNewDoc gets an object whose
        /// saveToERP goes through saveToOptima.
        /// </summary>
        public override dsDokument getNewDoc()
        {
            return new dsDokumentOpt();
        }
        #endregion



        #region Metody funkcyjne

        // Pobiera zamówieni na korekty i je realizuje na podstawie ustawień schematu
        public void pobierajZamowieniaKorektyIrealizuj(bool loguj, SqlConnection conn)
        {
            Log.LogAdd("Pobieraj i realizuj zamówienia na korekty. Pobieram schemat ");
            // Schemas marked with the autoKorekta default are read over Erp.conn, not over the
            // conn argument, which is used only for the realization step.
            dsSchematyImportu.ImportSchematRow[] schematy = dsSchematyImportu.getSchematy(dsSchematyImportu.SchematDomyslny.autoKorekta, Erp.conn);

            // awaryjny schemat na podstawie ustawień
            if (schematy == null && Properties.Settings.Default.ZamowieniaKorektySchemat != 0)
            {

                // The fallback applies only when getSchematy returned null and
                // ZamowieniaKorektySchemat is non-zero; an empty array bypasses it, and the loop
                // below then does nothing.
                schematy = new dsSchematyImportu.ImportSchematRow[1];
                schematy[0] = dsSchematyImportu.getSchematKorektaZamowien();


            }

            // Neither source produced a schema, so no import or realization runs.
            if (schematy == null)
            {
                return;
            }

            // Each schema is handled in two steps, import then realization, and the realization
            // receives that same schema so its document type and DDF become the filter for the
            // orders to realize.
            foreach (dsSchematyImportu.ImportSchematRow schemat in schematy)
            {
                // idziemy za dokumentem
                Log.LogAdd("Pobierz z odległej bazy " + schemat.Isc_Name);
                // The two false flags and the fresh form objects are created again for every
                // schema.
                importujZodleglejBazy(schemat, false, false,new dokForm(), new ImportZdalnyForm());
               
                    Log.LogAdd("Realizuj zamówienia na koremty ");                
                    realizujListeKorektNaZamowienie(loguj, conn, schemat);
               
            }
        }

        public override void realizujListeKorektNaZamowienie(bool loguj, System.Data.SqlClient.SqlConnection conn, DokumentLibraryCore.dsSchematyImportu.ImportSchematRow schemat)
        {
            // Builds the fragment that replaces COND in getListaZamowieniaNaKorekte. Example:
            // Isc_ImpTyp 7 and Isc_ImpDDF 12 give " and TrN_TypDokumentu  =7 and TrN_DDFId =12 ".
            string cond = " and TrN_TypDokumentu  =" + schemat.Isc_ImpTyp.ToString();

            // A DDF of 0 adds no definition filter, so orders of every definition with that type
            // are realized.
            if (schemat.Isc_ImpDDF != 0)
            {
                cond += " and TrN_DDFId =" + schemat.Isc_ImpDDF.ToString();
            }

            cond += " ";

            // Any positive Isc_ImpDokCheckIn makes the created corrections leave the buffer (Bufor
            // 0); zero or a negative value keeps them buffered.
            bool zatwierdz = schemat.Isc_ImpDokCheckIn > 0;

            realizujListeKorektNaZamowienie(loguj, conn, cond, zatwierdz);
        }

        /// <summary>
        /// Shared by both realization entry points. cond is SQL text that must bring its own
        /// leading operator, and zatwierdz decides whether the created corrections leave the
        /// buffer.
        /// </summary>
        public void realizujListeKorektNaZamowienie(bool loguj, System.Data.SqlClient.SqlConnection conn,  string cond, bool zatwierdz)
        {
            Log.LogAdd("funkcja realizujListeKorektNaZamowienie() ", LogType.File);
             try{
                    // The clean-up command runs first and a failure is only logged, so the list
                    // below is still read. conn must already be open here, because ExecuteNonQuery
                    // does not open it.
                    SqlCommand cmDelete = new SqlCommand(dsDokument.porzadkujZamowieniaNaKorekte, conn);
                    int rowsDeleted = cmDelete.ExecuteNonQuery();
                    Log.LogAdd("Porządki w bazie usunięto " + rowsDeleted.ToString() + " nie powiązanych wierszy",LogType.File);
                }catch(Exception e){
                    Log.LogAdd("Wystąpił błąd podczas porządków " + e.ToString());
                }

                // Every occurrence of the text COND in the template is replaced by the caller's
                // fragment.
                string query = dsDokument.getListaZamowieniaNaKorekte.Replace("COND", cond);

                SqlDataAdapter adapter = new SqlDataAdapter(query, conn);
                Log.LogAdd("Pobieram listę korekt zamówień do realizacji ");
                Log.LogAdd(query, LogType.Full);

                try
                {
                    // ListaTrn is cleared because Fill adds rows to what the table already holds;
                    // without it, orders loaded by an earlier call would be realized again.
                    ListaTrn.Clear();
                    adapter.Fill(ListaTrn);
                    Log.LogAdd("Ilość zamówień do realizacji  " + ListaTrn.Count.ToString(), LogType.File);

                    // Orders are realized one by one in list order. An exception that escapes
                    // ralizacjaKorektyZamowienia ends the loop and is logged by the catch below.
                    if (ListaTrn.Count > 0)
                    {
                        foreach (dsDokument.ListaTrnRow zamRow in ListaTrn)
                        {
                            ralizacjaKorektyZamowienia(loguj, conn, zamRow.TrN_TrNId, zatwierdz);
                        }
                    }

                }
                catch (Exception e)
                {
                    Log.LogAdd("Wystąpił błąd podczas pobierania listy korekt zamówień do realizacji " + e.ToString(), LogType.Error);
                }
        }

        /// <summary>
        /// Realizes one correction order TrNId. It uses KorektaZamowienia, Faktury and FsDoKorekty
        /// as scratch tables and tracks what is still to be corrected in KorektaZamowienia's
        /// TrE_DoKorekty, lowering it as correction lines are built.
        /// </summary>
        public void ralizacjaKorektyZamowienia(bool loguj, System.Data.SqlClient.SqlConnection conn, int TrNId,bool zatwierdz)
        {
             Log.LogAdd("Start ralizacjaKorektyZamowienia() TrN_Id:" + TrNId.ToString());
             
             
             // With loguj the ERP login is performed first. A session is created on every call,
             // even when the order turns out to have no lines.
             if (loguj)
                {
                    Program.ERP.LogIn();
                }
             CDNBase.AdoSession Sesja = Program.ERP.Login.CreateSession();
            
            // pobranie nagłówka z zamówieniem
            KorektaZamowienia.Clear();

            // Loads the lines of order TrNId into KorektaZamowienia, which was cleared first. A
            // failed fill is shown and logged, and an empty table makes the rest of the method do
            // nothing.
            String query = dsDokument.getZamowienieKorekta + "  and TrE_TrNId =" + TrNId.ToString();
            SqlDataAdapter zamowienie = new SqlDataAdapter(query, conn);
            Log.LogAdd("Wykonuje zapytanie() " + zamowienie.SelectCommand.CommandText);
            try
            {
                zamowienie.Fill(KorektaZamowienia);
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd podczas pobierania danych " + e.ToString());
                Log.LogAdd("Błąd podczas pobierania danych " + e.ToString(), LogType.Error);
                Log.LogAdd("Query " + zamowienie.SelectCommand.CommandText, LogType.File);
            }

            // Every row comes from the same order because of the TrE_TrNId filter, so row 0
            // supplies the contractor, source warehouse and order number used below.
            if (KorektaZamowienia.Count > 0)
            {
                Log.LogAdd("Funkcja ralizacjaKorektyZamowienia() " + KorektaZamowienia[0].TrN_NumerPelny + " pozycji:" + KorektaZamowienia[0].TrN_NumerPelny, LogType.Error);

                // Candidate invoices are type 302, the sales invoice type in saveToOptima's
                // summary. They must not be corrections, cancelled or in the buffer, and must
                // share the order's contractor and source warehouse. Newest come first, so
                // quantities are taken from recent invoices before older ones.
                query = " select TrN_TrNId, TrN_DataDok, TrN_NumerPelny from CDN.TraNag where " +
                    "  TrN_TypDokumentu = 302 and TrN_Korekta=0 " +
                    "  and TrN_Anulowany = 0 and TrN_Bufor = 0 " +
                   "  and TrN_PodId = " + KorektaZamowienia[0].TrN_PodId.ToString() +
                   " and TrN_MagZrdId = " + KorektaZamowienia[0].TrN_MagZrdId.ToString();

                // A non-zero setting limits the age in whole days with a strict less-than: with
                // 30, an invoice dated 29 days ago qualifies and one dated 30 days ago does not.
                // Zero means no age limit.
                if (Properties.Settings.Default.KorektyZamowienDniWstecz != 0)
                {
                    query += " and  DATEDIFF(DAY , Trn_DataDok , CURRENT_TIMESTAMP)< " + Properties.Settings.Default.KorektyZamowienDniWstecz.ToString() ;
                }

                query += " ORDER BY TrN_DataDok DESC ";

                Log.LogAdd("Pobieram faktury które nadają się do kroekty. Query  " + query);

                SqlDataAdapter faktury = new SqlDataAdapter(query, conn);
                // Faktury is cleared for the same reason as ListaTrn: Fill appends to existing
                // rows.
                Faktury.Clear();

                try
                {
                    faktury.Fill(Faktury);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Błąd podczas pobierania danych " + e.ToString());
                    Log.LogAdd("Błąd podczas pobierania danych " + e.ToString(), LogType.Error);
                    Log.LogAdd("Query " + faktury.SelectCommand.CommandText, LogType.File);
                }
                

                Log.LogAdd("Pobieram liste faktur sprzedaży które mogą być źródłami dla korekt. Zaczynam pętle. Ilość faktur: " + Faktury.Count.ToString());
               
                if (Faktury.Count > 0)
                {
                    // Each invoice is tested against what the order still needs; the loop can stop
                    // early once nothing remains to be corrected.
                    foreach (dsDokument.FakturyRow fsRow in Faktury)
                    {
                        // FsDoKorekty holds only the current invoice's lines; the proposals
                        // written into it below are looked up again by Lp when the correction
                        // lines are adjusted.
                        FsDoKorekty.Clear();
                        SqlDataAdapter elementyDoKorekty = new SqlDataAdapter(dsDokument.getFakturaPozycjeDoKorekty + " and TrE_TrNId = " + fsRow.TrN_TrNId.ToString(), conn);
                        try
                        {
                            elementyDoKorekty.Fill(FsDoKorekty);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Błąd podczas pobierania danych elementyDoKorekty " + e.ToString());
                            Log.LogAdd("Błąd podczas pobierania danych elementyDoKorekty " + e.ToString(), LogType.Error);
                            Log.LogAdd("Query elementyDoKorekty " + elementyDoKorekty.SelectCommand.CommandText, LogType.File);
                        }
                        Log.LogAdd("Sprawdzamy czy można skorygować fakutre " + fsRow.TrN_NumerPelny + ". Ilość elementów: " + FsDoKorekty.Count.ToString());

                        if (FsDoKorekty.Count > 0)
                        {
                            foreach (dsDokument.FsDoKorektyRow fsElementRow in FsDoKorekty)
                            {

                                // Order lines for the same item that still have something to
                                // correct; when several match, only the first one is used.
                                dsDokument.KorektaZamowieniaRow[] zamRow = (dsDokument.KorektaZamowieniaRow[])KorektaZamowienia.Select("TrE_DoKorekty<>0 and TrE_TwrId=" + fsElementRow.TrE_TwrId.ToString());
                                if (zamRow.Length != 0)
                                {
                                    if (fsElementRow.TrE_DoKorekty != 0)
                                    {
                                        // The invoice value is negated before the comparison. With
                                        // 5 still to correct on the order and TrE_DoKorekty -3 on
                                        // the invoice line, Math.Min(5, 3) proposes 3 for that
                                        // line.
                                        double ilosc = Math.Min(zamRow[0].TrE_DoKorekty, (double)(-fsElementRow.TrE_DoKorekty));
                                        fsElementRow.TrE_IloscKorektaProp = ilosc;
                                        Log.LogAdd("Można skorygować element:" + fsElementRow.TrE_Lp.ToString() + " twrid: " + fsElementRow.TrE_TwrId.ToString() + " koreta o " + ilosc.ToString());
                                    }
                                }
                            }

                            // An invoice where no line got a non-zero proposal cannot serve this
                            // order and is skipped before any document is created.
                            if (FsDoKorekty.Select("TrE_IloscKorektaProp<>0").Length == 0)
                            {
                                Log.LogAdd("nie ma na tym dokumencie elementów, które by pasowąły do tej korkety");
                                continue;
                            }
                        }
                        else
                        {
                            // An invoice without any correctable lines is skipped in the same way.
                            Log.LogAdd("nie ma po co kontynować całkowita korekta dokumentu brak elementów");
                            continue;
                        }

                        Log.LogAdd("Tworze Korektę do TrNId:" + fsRow.TrN_NumerPelny);


                        // tworzenie korekty
                        try
                        {
                            // The correction is created through DokumentyHaMag.AddNew. Any
                            // exception from here on lands in the catch at the end of this block,
                            // which replaces the session and moves on to the next invoice.
                            CDNHlmn.DokumentyHaMag dokumenty = (CDNHlmn.DokumentyHaMag)Sesja.CreateObject("CDN.DokumentyHaMag", null);
                            // tworze nowy dokument
                            CDNHlmn.IDokumentHaMag Dokument = (CDNHlmn.IDokumentHaMag)dokumenty.AddNew(null);
                            int Korekta = 1;
                            int tdo_faktura = (int)OP_KASBOLib.OP_KASBO_TYP.OP_KASBO_FAKTURA_SPRZEDAZY;

                            // Rodzaj is the type times 1000 plus the correction kind. With type
                            // 302 and Korekta 1 this gives 302001, the kind whose lines
                            // saveToOptima adjusts through Ilosc.
                            Dokument.Rodzaj = tdo_faktura * 1000 + Korekta;
                            Dokument.TypDokumentu = tdo_faktura;
                            Dokument.Korekta = Korekta;


                            // Links the correction to the invoice. The loop below reads
                            // Dokument.Elementy without adding lines, so it works on the lines the
                            // document holds once OryginalID is set.
                            Dokument.OryginalID = fsRow.TrN_TrNId;
                            // ustawienie w trybie bufora lub w trybie wystawiania
                            if (zatwierdz)
                            {
                                // zatwierdz comes from Isc_ImpDokCheckIn: Bufor 0 stores the
                                // correction outside the buffer, while 1 keeps it buffered.
                                Dokument.Bufor = 0;
                            }
                            else
                            {
                                Dokument.Bufor = 1;
                            }
                            // The order number is put into KategoriaOpis, so the generated
                            // correction names the order it was made for.
                            Dokument.KategoriaOpis = "Wygenerowany dla :" + KorektaZamowienia[0].TrN_NumerPelny;

                            // Holds the Lp values of lines whose quantity was actually changed;
                            // every other line is deleted before the save.
                            List<int> lpSkorygowane = new List<int>();

                            // One multi-row INSERT gets a tuple per corrected line. The token
                            // FakturaID is replaced with the correction's ID after the save,
                            // because that ID is only read once the document is stored.
                            string insertKorekty = " INSERT INTO [CDN].[KorektyZamowien]  ([Kzm_TrNId],[Kzm_TrEId],[Kzm_KorId],[Kzm_KorEId],[Kzm_Ilosc]) VALUES ";
                            // pierwszyGrupy puts a comma before every VALUES tuple except the
                            // first.
                            bool pierwszyGrupy = true;


                            dsDokument.FsDoKorektyRow fsWiersDlaKorekty = null;

                            for (int i = 0; i < Dokument.Elementy.Count; i++)
                            {
                                IElementHaMag element = (IElementHaMag)Dokument.Elementy[i];
                                // Order lines for this item that still have a remaining quantity.
                                // Because that quantity is lowered below, a line drained by an
                                // earlier element or invoice is no longer returned.
                                dsDokument.KorektaZamowieniaRow[] zamRow = (dsDokument.KorektaZamowieniaRow[])KorektaZamowienia.Select("TrE_DoKorekty<>0 and TrE_TwrId=" + element.TowarID.ToString());

                                fsWiersDlaKorekty = null;
                                try
                                {
                                    // Select returns an empty array when no proposal row has this
                                    // Lp, and indexing it throws; the empty catch then leaves
                                    // fsWiersDlaKorekty null.
                                    fsWiersDlaKorekty = (dsDokument.FsDoKorektyRow)FsDoKorekty.Select("TrE_Lp=" + element.Lp.ToString())[0];
                                }
                                catch
                                {

                                }

                                double iloscDlaKorekty = 0.0;
                                if (fsWiersDlaKorekty != null)
                                {
                                    iloscDlaKorekty = fsWiersDlaKorekty.TrE_IloscKorektaProp;
                                }

                                if (zamRow.Length != 0)
                                {
                                    // Only lines with a negative Ilosc are changed and recorded.
                                    if (element.Ilosc < 0)
                                    {
                                        // The line keeps at most what the order still needs. Line
                                        // Ilosc -10 with order TrE_DoKorekty 4 gives ilosc 4, so
                                        // the line becomes -4 and the order line drops to 0, which
                                        // excludes it from later Select calls.
                                        double ilosc = Math.Min(zamRow[0].TrE_DoKorekty, -element.Ilosc);
                                        element.Ilosc = -ilosc;
                                        Log.LogAdd("Koryguje element:" + element.Lp.ToString() + " twr: " + element.TowarKod + " koreta o " + ilosc.ToString());
                                        zamRow[0].TrE_DoKorekty -= ilosc;
                                        if (pierwszyGrupy)
                                        {
                                            pierwszyGrupy = false;
                                        }
                                        else
                                        {
                                            insertKorekty += ",";
                                        }
                                        // Each tuple holds the order header and line IDs, the
                                        // FakturaID token, a subquery that finds the correction's
                                        // line by Lp, and the quantity. The comma replacement
                                        // turns a culture-formatted decimal such as 2,5 into 2.5
                                        // for SQL.
                                        insertKorekty = insertKorekty + "( " + zamRow[0].TrN_TrNId.ToString() + ", " + zamRow[0].TrE_TrEId.ToString() + ", FakturaID , (select TrE_TrEId from CDN.TraElem where TrE_TrNId= FakturaID and TrE_Lp =" + element.Lp.ToString() + ") ," + ilosc.ToString().Replace(",", ".") + ")";
                                        lpSkorygowane.Add(element.Lp);
                                    }
                                }
                            }

                            // Only a correction with at least one changed line is saved; otherwise
                            // the else branch abandons it.
                            if (lpSkorygowane.Count > 0)
                            {
                                Log.LogAdd("Usuwam pozycje nie korygowane");
                                // Lines are removed backwards so deleting one does not shift the
                                // indices still to be visited; only lines not listed in
                                // lpSkorygowane are deleted.
                                for (int i = Dokument.Elementy.Count - 1; i >= 0; i--)
                                {
                                    IElementHaMag element = (IElementHaMag)Dokument.Elementy[i];

                                    if (!lpSkorygowane.Contains(element.Lp))
                                    {
                                        Dokument.Elementy.Delete("TrE_Lp=" + element.Lp.ToString());
                                    }
                                }
                                Log.LogAdd("Zapisuje dokument");
                                // The save has to come before the Replace below, since Dokument.ID
                                // is read there to fill the FakturaID tokens.
                                Sesja.Save();
                                insertKorekty = insertKorekty.Replace("FakturaID", Dokument.ID.ToString());

                                // The connection is opened here if needed and left open for the
                                // orders that follow.
                                if (conn.State != ConnectionState.Open)
                                {
                                    conn.Open();
                                }
                               
                                SqlCommand command = new SqlCommand(insertKorekty, conn);
                                try
                                {
                                    Log.LogAdd("Dodanie do bazy informacji o dokonanych korektach");
                                    // ExecuteScalar runs the INSERT and its result is ignored. A
                                    // failure is shown and logged, but the correction already
                                    // saved above is kept.
                                    command.ExecuteScalar();
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show("Błąd podczas update query na KorektyZamowienia " + e.ToString());
                                    Log.LogAdd("Błąd podczas query " + e.ToString());
                                    Log.LogAdd("Query :" + insertKorekty);
                                }

                                // wyjscie z petli
                                if (KorektaZamowienia.Select("TrE_DoKorekty<>0").Length == 0)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Nothing changed, so the unsaved correction is dropped and a new
                                // session is created. The next invoice's correction is then saved
                                // in a session that no longer holds this one.
                                Log.LogAdd("Żadna z pozycji dokumentu nie była korygowana");
                                Dokument = null;
                                Sesja = Program.ERP.Login.CreateSession();
                            }
                        }
                        catch (Exception e)
                        {
                            // After any failure the session is replaced in the same way, and the
                            // loop continues with the next invoice.
                            Log.LogAdd("Błąd podczas tworzenia korekty. Tworzę nową sesje " + e.ToString());
                            Sesja = Program.ERP.Login.CreateSession();

                        }

                    }
                }
            }
        }


        #endregion
        #region Zapis do Optimy


        public override dsSchematyImportu.ImportResoult  saveToERP(bool loguj, dsSchematyImportu.ImportSchematRow schemat)
        {
             // Maps the schema columns onto saveToOptima's parameters; CRM contact creation is
             // always off on this path.
             return saveToOptima(loguj, schemat.Isc_ImpRodzaj, schemat.Isc_ImpTyp, schemat.Isc_ImpKnt, schemat.Isc_ImpMag, schemat.Isc_ImpDDF, 
                 schemat.Isc_ImpDokCheckIn, schemat.Isc_ImpFpId, false);
        }



        /// <summary>
        /// Dodaje zadanie CRM powiązane ze wskazanymi dokumentami
        /// </summary>
        /// <param name="loguj"></param>
        /// <param name="list"></param>
        /// <param name="schemat"></param>
        /// <returns></returns>
        public override dsSchematyImportu.ImportResoult addCRMTask(bool loguj, List<dsSchematyImportu.ImportResoult> list, dsSchematyImportu.ImportSchematRow schemat)
        {
            dsSchematyImportu.ImportResoult docResoult = new dsSchematyImportu.ImportResoult();

            // Erp.ERP.LogIn runs on every call. The loguj login below is extra and only happens
            // when a new session is needed. No logout follows anywhere in this method.
            Erp.ERP.LogIn();

            // SesjaObj is reused only when DokumentObj is also set; otherwise a new session is
            // created.
            bool istniejacaSesja = SesjaObj != null && DokumentObj != null;


            CDNBase.AdoSession unSesja = SesjaObj;

            if (!istniejacaSesja)
            {

                if (loguj)
                {

                    Program.ERP.LogIn();

                }
                unSesja = Program.ERP.Login.CreateSession();
            }
                
                // Isc_Parm3 lists operator IDs after a CRM: prefix. Example: "CRM:4,9,,11" gives 4
                // as the contact's OpiekunId and 9 and 11 as participants; the empty entry is
                // skipped and not counted.
                string opCrmTxt = schemat.Isc_Parm3.Replace("CRM:", "");
                string[] opiekunowie = opCrmTxt.Split(',');

                CDNBase.IAdoCollection kontakty = (CDNBase.IAdoCollection)unSesja.CreateObject("CDN.KONTAKTY", null);
                OP_CCRMLib.IKontakt kontakt;
                kontakt = (OP_CCRMLib.IKontakt)kontakty.AddNew(null);


                CDNBase.ICollection podmiot = (CDNBase.ICollection)unSesja.CreateObject("CDN.Kontrahenci", null);
                // The contact's subject is always the contractor with Knt_KntId 1, whatever
                // documents are linked below.
                CDNHeal.IKontrahent podmiotSrodka = (CDNHeal.IKontrahent)podmiot["Knt_KntId= 1"];

                kontakt.Podmiot = podmiotSrodka;
                kontakt.Opis = "Nowa rezerwacje ";
                CDNBase.ICollection uczestnicy = kontakt.Uczestnicy;


                int k = 0;



                // k counts non-empty entries whether they parse or not. If the first entry fails
                // to parse, no OpiekunId is set and later valid IDs become participants, e.g.
                // "CRM:x,9" only adds 9 as a participant.
                foreach (String opiekun in opiekunowie)
                {
                    if (!String.IsNullOrEmpty(opiekun))
                    {


                        try
                        {
                            if (k == 0)
                            {
                                Int32 opId = Int32.Parse(opiekun);
                                kontakt.OpiekunId = opId;
                            }
                            else
                            {
                                Int32 opId = Int32.Parse(opiekun);
                                OP_CCRMLib.ICrmUczestnik crmUczestnik = (OP_CCRMLib.ICrmUczestnik)uczestnicy.AddNew();
                                crmUczestnik.PodmiotTyp = 8;
                                crmUczestnik.PodmiotId = opId;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.LogAdd("Pomijam niepoprawny identyfikator operatora CRM: " + opiekun);
                        }
                        k++;
                    }
                }

                kontakt.Zadanie = 1;
                kontakt.Przypomnienie = 1;



                CDNBase.ICollection dokumenty = kontakt.Dokumenty;


                // One relation object per document, so every document in the list is linked.
                foreach (dsSchematyImportu.ImportResoult dokument in list)
                {
                    OP_CSRSLib.IDokRelacja dokRelacja = (OP_CSRSLib.IDokRelacja)dokumenty.AddNew();

                    dokRelacja.DokumentId = dokument.Id;
                    dokRelacja.DokumentTyp = dokument.Type;
                    dokRelacja.ParentTyp = (int)OP_CSRS_ParenTypEnum.OP_CSRS_PT_Kontakt;
                }
   
            
                // If saving fails the error is logged and the returned result keeps its default Id and Numer.
                try
                {
                    unSesja.Save();
                    docResoult.Id = kontakt.ID;
                    docResoult.Numer = kontakt.NumerPelny;
                }

                catch (Exception e)
                {
                    Log.LogAdd("Błąd podczas zapisu zadania CRM " + e);
                }
            
            return docResoult;
        }



        /// <summary>
        /// Zapisuje dokument w Optimie. Rodzaj dokumentu to typ * 1000, dla korekt powiększony o rodzaj korekty.
        /// Forma płatności jest ustawiana dla typów:
        /// OP_KASBO_FAKTURA_ZAKUPU		= 301;
        /// OP_KASBO_FAKTURA_SPRZEDAZY	= 302;
        /// OP_KASBO_ZWROT_SPRZEDAZY	= 308
        /// </summary>
        /// <param name="loguj"></param>
        /// <param name="rodzajDokumentu"></param>
        /// <param name="typDokumentu"></param>
        /// <param name="KntId"></param>
        /// <param name="magazynSymbol"></param>
        /// <param name="DDF"></param>
        /// <param name="zatwierdz"></param>
        /// <param name="fpId"></param>
        /// <param name="dodajCRM"></param>
        public dsSchematyImportu.ImportResoult saveToOptima(bool loguj, int rodzajDokumentu, int typDokumentu, int KntId, string magazynSymbol, int DDF, int zatwierdz, int fpId, bool dodajCRM)
        {

            // Erp.ERP.LogIn runs unconditionally; only the loguj login further down is paired with
            // the LogOut in the finally block.
            Erp.ERP.LogIn();

            bool istniejacaSesja = SesjaObj != null && DokumentObj != null;


            // Without a type from the schema, the type is taken from the imported header, and
            // rodzajDokumentu is recomputed from it even if one was passed. TrN_TypDokumentu 302
            // gives 302000. currRow must be set, since it is dereferenced here.
            if (typDokumentu == 0 && currRow.TrN_TypDokumentu !=0 )
            {
                typDokumentu = currRow.TrN_TypDokumentu;
                rodzajDokumentu = typDokumentu * 1000;

            }

            CDNHeal.IKontrahent podmiot = null;

            dsSchematyImportu.ImportResoult docResoult = new dsSchematyImportu.ImportResoult();
            

            // With no lines, nothing is looked up or saved and the default result is returned. The
            // finally block sits inside this branch, so no LogOut happens either.
            if (Elements.Count > 0)
            {
                #region Wyjątki
                try
                {
                    #endregion
                    #region Pobieranie inofmracji słownikowych (Waluty, Kontrahent, formy płatnosci, Towary)

                    // Session choice is the same as in addCRMTask: SesjaObj is reused only when
                    // DokumentObj is also set.
                    CDNBase.AdoSession unSesja = SesjaObj;

                    if (!istniejacaSesja)
                    {

                        if (loguj)
                        {

                            Program.ERP.LogIn();

                        }
                        unSesja = Program.ERP.Login.CreateSession();
                    }
                        // When only the type is known, the kind is its base value, e.g. type 301
                        // gives 301000. When both are zero, both stay zero.
                        if (typDokumentu != 0 && rodzajDokumentu == 0)
                        {
                            rodzajDokumentu = typDokumentu * 1000;
                        }
  
                        try
                        {
                            // Contractor ID precedence is the schema's KntId, then the header's
                            // TrN_PodId. When both are 0, SellerId keeps whatever value it already
                            // had, and getKnt tries that first.
                            if (KntId != 0)
                            {
                                SellerId = KntId;
                            }
                            else
                            {

                                if (currRow.TrN_PodId != 0)
                                {
                                    SellerId = currRow.TrN_PodId;
                                }
                            }
                        
                      
                        }
                        catch
                        {

                        }

                        CDNHeal.IKontrahent odbiorca = null;

                        // The contractor and a separate recipient are resolved only for a new
                        // document. With a caller's session podmiot stays null, so newly created
                        // items get no supplier.
                        if (!istniejacaSesja)
                        {
                            podmiot = getKnt(unSesja);            //znajdź podmiot na bazie xml-a
                            Log.LogAdd("Ustalam Kontrahenta " + podmiot);


                            // dodajemy oddzielnego obiorcę
                            if (currRow.Trn_LocId != 0)
                            {
                                // The recipient is fetched by ID from Trn_LocId; it is attached to
                                // the header only when a contractor was found as well.
                                CDNBase.ICollection kontrahenci = (CDNBase.ICollection)unSesja.CreateObject("CDN.Kontrahenci", null);
                                odbiorca = (CDNHeal.IKontrahent)kontrahenci["Knt_KntId= " + currRow.Trn_LocId.ToString()];


                                Log.LogAdd("Ustalam obiorce " + podmiot);


                            }


                        }
                        
                        
                        // dodawanie towarów
                        foreach (dsDokument.ElementsRow elementRow in Elements)
                        {
                            // getTowar finds or creates each item and writes its ID and code back
                            // into the row; OptimaKod later becomes each line's TowarKod. The Save
                            // after the loop commits any contractor and items created so far,
                            // before the document is built.
                            getTowar(elementRow, unSesja, podmiot);     //znajdź towar na bazie xml-a
                        }
                        // zapis Konta i Towarów

                        unSesja.Save();


                        #endregion



                        #region Dodawanie nagłówka dokumentu
                        // Defaults to the caller's document; it is replaced with a new one in the
                        // next block when the session is this method's own.
                        CDNHlmn.IDokumentHaMag document = DokumentObj;
                        bool dodajPlatnosci = false;

                        // Any currency other than empty or PLN switches the lines to the Curr
                        // amounts and sets the document's currency and rate.
                        bool dodacWaluty = InvoiceCurrency != null && InvoiceCurrency != "" && InvoiceCurrency != "PLN";

                        if (!istniejacaSesja)
                        {


                            // dodawanie nagłówka dokumentu
                            Log.LogAdd("Tworze Nagłówek FZ");
                            CDNHlmn.SerwisHaMag serwis = (CDNHlmn.SerwisHaMag)unSesja.CreateObject("CDN.SerwisHaMag", Type.Missing);
                            CDNHlmn.DokumentyHaMag dokumenty = (CDNHlmn.DokumentyHaMag)unSesja.CreateObject("CDN.DokumentyHaMag", null);

                            // tworze nowy dokument
                            document = (CDNHlmn.IDokumentHaMag)dokumenty.AddNew(null);

                            // A payment form applies only to the three types named in the method
                            // summary. Its ID comes from fpId, or from the header's TrN_FPlId when
                            // fpId is 0.
                            CDNBase.ICollection formyPlatnosci = (CDNBase.ICollection)unSesja.CreateObject("CDN.FormyPlatnosci", null);

                            OP_KASBOLib.FormaPlatnosci formaPlatnosci = null;

                            bool fakturaLubZwrot = (typDokumentu == (int)OP_KASBOLib.OP_KASBO_TYP.OP_KASBO_FAKTURA_ZAKUPU) ||
                                (typDokumentu == (int)OP_KASBOLib.OP_KASBO_TYP.OP_KASBO_FAKTURA_SPRZEDAZY) ||
                                typDokumentu == (int)OP_KASBOLib.OP_KASBO_TYP.OP_KASBO_ZWROT_SPRZEDAZY;

                            if (fakturaLubZwrot)
                            {

                                if (fpId == 0 && (currRow != null) && (currRow.TrN_FPlId != 0))
                                {
                                    fpId = currRow.TrN_FPlId;
                                }
                                if (fpId != 0)
                                {
                                    formaPlatnosci = (OP_KASBOLib.FormaPlatnosci)formyPlatnosci["FPl_FPlId = " + fpId];
                                }
                            }
                            // Example: rodzajDokumentu 302000 with TrN_Korekta 2 gives 302002.
                            document.Rodzaj = rodzajDokumentu + TrN_Korekta;
                            document.TypDokumentu = typDokumentu;

                            try
                            {
                                // A DDF of 0 from the schema falls back to the header's
                                // definition.
                                if (DDF == 0 && currRow != null && currRow.TrN_DdfId != 0)
                                {
                                    DDF = currRow.TrN_DdfId;
                                }
                            }
                            catch
                            {
                                // sytuacja kiedy nie ma kolumny dowyd ddf
                            }
                            // A document definition sets the numerator only on non-corrections.
                            // The lookup also requires DDf_Klasa to equal the type; when it finds
                            // nothing or throws, the numerator keeps its default definition.
                            if (DDF != 0 && TrN_Korekta == 0)
                            {
                                // Jeżeli jest definicja dokumnetu w schemacie, to stwórz dla niego numerator
                                CDNHeal.DefinicjaDokumentu ddfObj = null;
                                try
                                {
                                    CDNHeal.DefinicjeDokumentow ddfs = (CDNHeal.DefinicjeDokumentow)unSesja.CreateObject("CDN.DefinicjeDokumentow", null);
                                    ddfObj = (CDNHeal.DefinicjaDokumentu)ddfs["DDf_DDfID =" + DDF + " and DDf_Klasa=" + typDokumentu];
                                }
                                catch
                                {
                                }

                                if (ddfObj != null)
                                {

                                    OP_KASBOLib.INumerator inumeratorFZ = (OP_KASBOLib.INumerator)document.Numerator;
                                    inumeratorFZ.DefinicjaDokumentu = ddfObj;

                                }
                            }

                            if (currRow.TrN_Seria != "")
                            {
                                OP_KASBOLib.INumerator iNumerFZ = (OP_KASBOLib.INumerator)document.Numerator;
                            }
                            // NumerObcy is assigned again from InvoiceNumber further down, and
                            // that later value is the one kept.
                            document.NumerObcy = currRow.TrN_NumerPelny;
                            document.Korekta = TrN_Korekta;
                            // For a correction, TrN_ZwrIdOpt identifies the document being
                            // corrected; Korekta 0 leaves the document a plain one.
                            document.OryginalID = TrN_ZwrIdOpt;
                            // Contractor, recipient and net/gross mode are set only on
                            // non-corrections. The mode is changed, and ZmienionoNB called, only
                            // when the document already has a non-zero TypNB that differs from the
                            // header's.
                            if (podmiot != null && document.Korekta == 0)
                            {
                                Log.LogAdd("Dodaje Kontrahenta na dokument " + podmiot.Akronim);
                                document.Podmiot = (CDNHeal.IPodmiot)podmiot;
                                if (odbiorca != null)
                                {
                                    document.Odbiorca = (CDNHeal.IPodmiot)odbiorca;
                                }
                                if (document.TypNB != 0 && currRow != null && document.TypNB != currRow.TrN_TypNB)
                                {
                                    document.TypNB = currRow.TrN_TypNB;
                                    document.ZmienionoNB();
                                }
                            }


                            if (dodacWaluty)
                            {
                                CDNBase.ICollection Waluty = (CDNBase.ICollection)unSesja.CreateObject("CDN.Waluty", null);
                                // The currency is found by symbol. The rate is set only when the
                                // header carries one: TrN_KursWal 4.25 gives KursL 4.25 over KursM
                                // 1, while 0 leaves the rate the document got with the currency.
                                CDNHeal.Waluta WalutaFakturyRec = (CDNHeal.Waluta)Waluty["WNa_Symbol='" + sqlTekst(InvoiceCurrency) + "'"];
                                document.Waluta = WalutaFakturyRec;
                                double kursL = (double)currRow.TrN_KursWal;
                                if (kursL != 0)
                                {
                                    document.KursL = kursL;
                                    document.KursM = 1;
                                }
                            }


                            if ((formaPlatnosci != null) && fakturaLubZwrot)
                            {
                                document.FormaPlatnosci = formaPlatnosci;
                            }

                            Log.LogAdd("Ustawiam daty dokumentu" + InvoiceDate);
                            document.DataDok = InvoiceDate;
                            
                            Log.LogAdd("Ustawiam daty sprzedazy" + SalesDate);
                            document.DataSprzedazy = SalesDate;

                            // The if guards only the log line; NumerObcy is assigned even when
                            // InvoiceNumber is empty.
                            if (InvoiceNumber.Length>0)
                                Log.LogAdd("Ustawiam numer obcy" + InvoiceNumber);
                            document.NumerObcy = InvoiceNumber;
                            Log.LogAdd("Ustawiam data platnosci" + InvoicePaymentDueDate);
                            if (fakturaLubZwrot)
                                document.Termin = InvoicePaymentDueDate;
                            // Payments are regenerated only for an invoice or return paid by
                            // transfer whose form has no default term and whose due date differs
                            // from the document date. dodajPlatnosci then drives the recalculation
                            // at save time.
                            if ( fakturaLubZwrot  && document.FormaPlatnosci.Termin == 0 && document.FormaPlatnosci.Typ == (int)OP_KASBOLib.OP_KASBO_PLATNOSC.OP_KASBO_PLATNOSC_PRZELEW && document.Termin != document.DataDok)
                            {


                                dodajPlatnosci = true;
                                document.PlatnoscDokumentu.BlokadaGeneracjiPlatnosciPrzyZapisie = 0;
                                document.PlatnoscDokumentu.RozliczeniaAutomatyczne = 1;
                            }
                    
                        
                           // Warehouses are set only on non-corrections. The source is the
                           // schema's symbol unless it is blank or equals dsKonfiguracja.MagDef,
                           // then the header's TrN_MagId, then InvoiceMag. For example,
                           // magazynSymbol equal to MagDef falls through to TrN_MagId; if all are
                           // empty the document's default stays.
                           if (TrN_Korekta==0)
                           {
                            try
                            {
                                CDNHlmn.Magazyny Magazyny = (CDNHlmn.Magazyny)unSesja.CreateObject("CDN.Magazyny", null);
                                
                                if (magazynSymbol.Trim() != "" && magazynSymbol.Trim() != dsKonfiguracja.MagDef)
                                {
                                    CDNHlmn.Magazyn magazyn = (CDNHlmn.Magazyn)Magazyny["Mag_Symbol ='" + sqlTekst(magazynSymbol.Trim()) + "'"];
                                    document.MagazynZrodlowy = magazyn;
                                }
                                else if (currRow.TrN_MagId != 0)
                                {
                                    CDNHlmn.Magazyn magazyn = (CDNHlmn.Magazyn)Magazyny["Mag_MagId =" + currRow.TrN_MagId];
                                    document.MagazynZrodlowy = magazyn;                                
                                }
                                else if (InvoiceMag !="")
                                {
                                    CDNHlmn.Magazyn magazyn = (CDNHlmn.Magazyn)Magazyny["Mag_Symbol ='" + sqlTekst(InvoiceMag) + "'"];
                                    document.MagazynZrodlowy = magazyn;
                                }
                                
                            }
                            catch (Exception e)
                            {
                                Log.LogAdd("Błąd podczas szukania magazynu" + e);
                            }


                            // mag docelowy

                            if (currRow.TrN_Mag2Id != 0)
                            {
                                // A target warehouse is set only when the header names one by ID;
                                // lookup errors are ignored and leave it unset.
                                try
                                {

                                    CDNHlmn.Magazyny Magazyny = (CDNHlmn.Magazyny)unSesja.CreateObject("CDN.Magazyny", null);
                                    CDNHlmn.Magazyn magazyn = (CDNHlmn.Magazyn)Magazyny["Mag_MagId =" + currRow.TrN_Mag2Id];
                                    document.MagazynDocelowy = magazyn;
                                }
                                catch (Exception e)
                                {

                                }
                            }
                         }



                        }

                        #endregion

                        #region Dodajemy poszczególne pozycje
                        Log.LogAdd("Dodaje pozycje na dokument");
                        // Lines are handled in two ways: a new document gets every row from
                        // Elements, while a correction edits the lines the document already holds.
                        CDNBase.ICollection ElementyDokKolekcja = document.Elementy;
                        // Tworzenie nowego dokumentu, lub modyfikacja wybranych wierszy
                        if (TrN_Korekta == 0)
                        {
                            // dodanie wszystkich elementów (nowy dokument)
                            foreach (dsDokument.ElementsRow elementRow in Elements)
                            {
                                // Each row becomes a new line whose item is identified by the code
                                // getTowar wrote into OptimaKod.
                                IElementHaMag elementDok = (IElementHaMag)ElementyDokKolekcja.AddNew(null);
                                Log.LogAdd("Dodje pozycja " + elementRow.Name + "-" + elementRow.OptimaKod + ", " + elementRow.InvoiceQuantity + "," + elementRow.NetAmount);
                                elementDok.TowarKod = elementRow.OptimaKod;
                                elementDok.Ilosc = (double)elementRow.InvoiceQuantity;
                                // With TypNB 2, the NetAmount column is written into the gross
                                // value; otherwise it goes into the net value. The Wal field takes
                                // NetAmountCurr only for a foreign currency.
                                if (document.TypNB == 2)
                                {
                                    // brutto
                                    elementDok.WartoscBrutto = elementRow.NetAmount;
                                    if (!dodacWaluty)
                                    {
                                        elementDok.WartoscBruttoWal = elementRow.NetAmount;
                                    }
                                    else
                                    {
                                        elementDok.WartoscBruttoWal = elementRow.NetAmountCurr;
                                    }
                                }
                                else
                                {
                                    //netto
                                    elementDok.WartoscNetto = elementRow.NetAmount;
                                    if (!dodacWaluty)
                                        elementDok.WartoscNettoWal = elementRow.NetAmount;
                                    else
                                        elementDok.WartoscNettoWal = elementRow.NetAmountCurr;
                                }
                                if (!dodacWaluty)
                                {
                                    // ObliczNettoBrutto then receives the same amount, in the
                                    // document's currency, together with the document's mode.
                                    elementDok.ObliczNettoBrutto((double)elementRow.NetAmount, document.TypNB);
                                }
                                else
                                {
                                    elementDok.ObliczNettoBrutto((double)elementRow.NetAmountCurr, document.TypNB);
                                }

                                // A TaxRate of 0 keeps the rate the line took from the item.
                                if (elementRow.TaxRate != 0)
                                {

                                    elementDok.Stawka = elementRow.TaxRate;
                                }

                                try
                                {
                                    // Description is set when present; any error here is ignored,
                                    // so a line is still added without it.
                                    if (elementRow.Description != null)
                                    {
                                        elementDok.TowarOpis = elementRow.Description;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            // korekta ropoczęta systemem modyfikujemy tylko wymagane parametry
                            List<Int32> lpDoSkasowania = new List<Int32>();
                            // Each existing line is matched to the row whose OrgLp equals its Lp;
                            // no match (empty Select, caught) marks the line for deletion.
                            // TrN_Korekta 1 changes only the quantity, 2 only the unit price (the
                            // Curr price for a foreign currency); other values leave matched lines
                            // unchanged.
                            for (int i = 0; i < document.Elementy.Count; i++)
                            {
                                IElementHaMag element = (IElementHaMag)document.Elementy[i];
                                dsDokument.ElementsRow elementRow = null;
                                try
                                {

                                    elementRow = (dsDokument.ElementsRow)Elements.Select("OrgLp=" + element.Lp.ToString())[0];
                                }
                                catch
                                {

                                }
                                if (elementRow != null)
                                {
                                    if (TrN_Korekta == 1)
                                    {
                                        element.Ilosc = (double)elementRow.InvoiceQuantity;
                                    }
                                    else if (TrN_Korekta == 2)
                                    {

                                        if (!dodacWaluty)
                                        {
                                            element.CenaWWD = elementRow.InvoiceUnitNetPrice;
                                        }
                                        else
                                        {
                                            element.CenaWWD = elementRow.InvoiceUnitPriceCurr;
                                        }
                                    }
                                }
                                else
                                {
                                    lpDoSkasowania.Add(element.Lp);
                                }
                            }
                            // Deletions wait until the loop has ended, so removing lines does not
                            // disturb the indices being iterated.
                            if (lpDoSkasowania.Count > 0)
                            {
                                foreach (Int32 lp in lpDoSkasowania)
                                {
                                    document.Elementy.Delete("TrE_Lp=" + lp);
                                }
                            }
                        }

                        #endregion
                        #region Zapis naglowka i pozycji
                        
                        
                        Log.LogAdd("Zapis dokumentu");
                        
                        
                        
                        // zapis dokumentu
                        if (!istniejacaSesja)
                        {
                            // zapis dokumentu

                            if (zatwierdz > 0)
                            {
                                // zatwierdz above 0 takes a new document out of the buffer. With
                                // payment regeneration, aggregates are recalculated before Bufor
                                // changes and amounts due regenerated after. zatwierdz 1 also sets
                                // GenerujWZ to 1, other positive values set 0; 0 or less keeps the
                                // document buffered.
                                if (dodajPlatnosci)
                                {
                                    document.PrzeliczAgregaty(0);
                                }
                                document.Bufor = 0;
                                if (dodajPlatnosci)
                                {
                                    document.PlatnoscDokumentu.PrzegenerujKwotyDoZaplaty();
                                }

                                if (zatwierdz == 1)
                                {
                                    document.GenerujWZ = 1;
                                }
                                else
                                {

                                    document.GenerujWZ = 0;
                                }
                            }
                            else
                            {
                                document.Bufor = 1;
                            }
                        }
                        


                        // Saves everything pending in the session; the result takes its ID, number
                        // and type from the stored document.
                        unSesja.Save();
                        docResoult.Id = document.ID;
                        docResoult.Numer = document.NumerPelny;
                        docResoult.Type = document.TypDokumentu;

                        // dodajemy relację do dokumentu nadrzędnego
                        if (currRow.TrN_NadrzDok != 0)
                        {
                            // The parent-document link is added by a stored procedure over
                            // Erp.conn, with the parent ID, the new ID and the type. Errors are
                            // ignored and the document stays saved.
                            string query = "exec  [dbo].optDodajRelacje " + currRow.TrN_NadrzDok + ", " + (docResoult.Id).ToString() + ", " + typDokumentu + ";";
                            SqlCommand commandD = new SqlCommand(query, Erp.conn);
                            try
                            {
                                commandD.ExecuteScalar();
                            }
                            catch (Exception e)
                            {
                            }
                        }

                        // dodajemy opis
                        if (!String.IsNullOrEmpty(currRow.TrN_Opis) && docResoult.Id != 0)
                        {
                            
                            
                            // The description is written straight into TraNag after the save,
                            // through the @Opis parameter, and only when the save produced a
                            // non-zero ID. Errors are ignored.
                            string query = "update CDN.TraNag set TrN_Opis=@Opis where TrN_TrNId=" + (docResoult.Id).ToString();

                            SqlParameter opis = new SqlParameter("@Opis", currRow.TrN_Opis);

                            SqlCommand commandD = new SqlCommand(query, Erp.conn);
                            commandD.Parameters.Add(opis);
                            try
                            {
                                commandD.ExecuteScalar();
                            }
                            catch (Exception e)
                            {
                            }
                        }

        


                        Log.LogAdd("dodałem dokument :" + docResoult.Numer + "[ " +  docResoult.Id.ToString() + " ]");
                        #endregion

                        // dodawanie opiekuna

                        if (dodajCRM)
                        {
                            // The optional CRM contact for the new document uses a fixed OpiekunId
                            // of 2 and one relation pointing at the document. A failing save is
                            // ignored and does not change the result already filled.
                            CDNBase.IAdoCollection kontakty = (CDNBase.IAdoCollection)unSesja.CreateObject("CDN.KONTAKTY", null);
                            OP_CCRMLib.IKontakt kontakt = (OP_CCRMLib.IKontakt)kontakty.AddNew(null);


                            // relacja 
                            kontakt.Podmiot = document.Podmiot;
                            kontakt.PodID = document.PodID;
                            kontakt.Opis = "Nowa rezerwacja " + document.NumerString;
                            kontakt.OpiekunId = 2;
                            kontakt.Zadanie = 1;

                            CDNBase.ICollection dokumenty = kontakt.Dokumenty;

                            OP_CSRSLib.IDokRelacja dokRelacja = (OP_CSRSLib.IDokRelacja)dokumenty.AddNew();

                            dokRelacja.DokumentId = document.ID;
                            dokRelacja.DokumentTyp = document.TypDokumentu;
                            dokRelacja.ParentTyp = (int)OP_CSRS_ParenTypEnum.OP_CSRS_PT_Kontakt;

                            try
                            {
                                unSesja.Save();
                            }
                            catch (Exception e)
                            {
                            }
                        }
       

                       
                        #region wyjatki 
                 }
                    catch (COMException eCom)
                    {
                        // COM and other exceptions are shown, not rethrown. The result then holds
                        // whatever was filled before the failure, or its defaults if the document
                        // save was not reached.
                        if (eCom.InnerException != null)
                            MessageBox.Show("Ostatni krok:  Błąd: " + eCom.InnerException.Message + " Wyjatek " + eCom);
                        else
                            MessageBox.Show("Ostatni krok:   Błąd: " + eCom.Message + " Wyjatek " + eCom);
                    }
                    catch (Exception e)
                    {
                        if (e.InnerException != null)
                            MessageBox.Show("Ostatni krok:  Błąd: " + e.InnerException.Message);
                        else
                            MessageBox.Show("Ostatni krok:  Błąd: " + e.Message);
                    }
                    #endregion
                    #region sekcja  finalna
                finally
                {
                    // Wylogowywuje tylko własny login
                    if (loguj)
                    {
                        // The unconditional Erp.ERP.LogIn at the top of the method has no matching
                        // logout here.
                        Program.ERP.LogOut();
                    }

                }

                #endregion

            }


            return docResoult;
        }

       
        #endregion



        #region Metody obiektu kontrahent
        public CDNHeal.IKontrahent getKnt(CDNBase.AdoSession Sesja)
        {
            CDNHeal.IKontrahent podmiot = null;

            // Lookup order is SellerId, then GLN among active contractors, then code, then NIP or
            // NipE among active contractors, then a code equal to the raw tax ID. If all of these
            // miss and some identifier is present, a new contractor is created and saved.
            CDNBase.ICollection Podmioty = (CDNBase.ICollection)Sesja.CreateObject("CDN.Kontrahenci", null);


            // TaxID without dashes is used only to decide whether any identifier is present at
            // all.
            String TaxID = SellerTaxID.Replace("-", "");

            if (SellerId != 0)
            {


                // A failed ID lookup is swallowed, and the search goes on with the other
                // identifiers.
                try
                {
                    Log.LogAdd("Szukam Kontrahenta  po ID: " + SellerId.ToString());
                    podmiot = (CDNHeal.IKontrahent)Podmioty["Knt_KntId= " + SellerId.ToString()];
                }
                catch (Exception e)
                { }

            }

            Log.LogAdd("Szukam Kontrahenta " + SellerName);

            // If the ID lookup gave nothing and tax ID, ILN and code are all empty, null is
            // returned, even when SellerName is set.
            if (podmiot == null && ((TaxID != "") || (SellerILN != "") || (SellerCode != "")))
            {
                
                // ILN and code are used only when they have at least two characters after
                // trimming.
                if (SellerILN.Trim().Length > 1)
                {
                    try
                    {
                        Log.LogAdd("Szukam Kontrahenta  po ILN: " + SellerILN);

                        podmiot = (CDNHeal.IKontrahent)Podmioty["Knt_GLN= '" + sqlTekst(SellerILN) + "' and Knt_Nieaktywny = 0 "];
                    }
                    catch (Exception e)
                    { }
                }
                if (podmiot == null)
                {
                    if (SellerCode.Trim().Length > 1)
                    {
                        try
                        {
                            Log.LogAdd("Szukam Kontrahenta  po Kodzie: " + SellerCode);
                            podmiot = (CDNHeal.IKontrahent)Podmioty["Knt_Kod= '" + sqlTekst(SellerCode) + "'"];
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
                if (podmiot == null)
                {

                    // Splits a country prefix from the tax ID: when the first digit is not at
                    // position 0, the first two characters are the country. "PL111-222-33-44"
                    // gives PL and "111-222-33-44", then "1112223344" once dashes are removed.
                    // With no prefix, or no digit at all, the country stays PL and the whole text
                    // is kept.
                    Int32 pos = SellerTaxID.IndexOfAny("0123456789".ToCharArray(), 0);

                    String SellerTaxIDKraj = "PL";
                    String SellerTaxIDNr = SellerTaxID;
                    
                    if (pos > 0)
                    {
                        SellerTaxIDKraj = SellerTaxID.Substring(0, 2);
                        SellerTaxIDNr = SellerTaxID.Substring(2, SellerTaxID.Length - 2);
                    }

                    
                    if (SellerTaxIDNr.Length > 0)
                    {
                        try
                        {
                            SellerTaxIDNr = SellerTaxIDNr.Replace("-", "");
                            Log.LogAdd("Szukam Kontrahenta  po NIP: " + SellerTaxIDNr);
                            
                            podmiot = (CDNHeal.IKontrahent)Podmioty["(Knt_NIP= '" + sqlTekst(SellerTaxIDNr) + "' OR Knt_NipE= '" + sqlTekst(SellerTaxIDNr)  + "') and Knt_Nieaktywny = 0 "];
                        }
                        catch (Exception e)
                        { }
                    }
                    // The last lookup compares Knt_Kod with the unaltered SellerTaxID, dashes and
                    // prefix included.
                    if (podmiot == null && SellerTaxID.Trim().Length > 1)
                    {
                        try
                        {
                            Log.LogAdd("Szukam Kontrahenta  po Nipie: " + SellerTaxID);

                            podmiot = (CDNHeal.IKontrahent)Podmioty["Knt_Kod= '" + sqlTekst(SellerTaxID) + "'"];
                        }
                        catch (Exception e)
                        {
                        }
                    }



                    if (podmiot == null)
                    {
                        // A contractor is created only when the tax ID, name or code is non-blank;
                        // otherwise null is returned.
                        if ((SellerTaxID.Trim().Length > 0) || (SellerName.Trim().Length > 0) || (SellerCode.Trim().Length > 0))
                        {
                            podmiot = (CDNHeal.IKontrahent)Podmioty.AddNew(null);
                            Log.LogAdd("Dodaje Kontrahenta " + SellerTaxID);

                            CDNHeal.IAdres Adres = podmiot.Adres;
                            CDNHeal.INumerNIP NipKnt = podmiot.NumerNIP;
                            // GetAdres fills the address object through the ref argument; its
                            // return value is not used here.
                            GetAdres(ref Adres);

                            try
                            {
                                // The NIP is set from the split country and number. A rejected
                                // number is ignored and the contractor is still saved.
                                NipKnt.UstawNIP(SellerTaxIDKraj, SellerTaxIDNr, 1);
                            }
                            catch
                            { }

                            // Akronim falls back to the raw tax ID when there is no code, while
                            // Nazwa1 prefers the name, then the code, then the tax ID.
                            if (SellerCode == "")
                            {
                                podmiot.Akronim = SellerTaxID;
                            }
                            else
                            {
                                podmiot.Akronim = SellerCode;
                            }
                            if (SellerName != "")
                            {
                                podmiot.Nazwa1 = SellerName;
                            }
                            else if (SellerCode != "")
                            {
                                podmiot.Nazwa1 = SellerCode; 
                            }
                            else
                            {
                                podmiot.Nazwa1 = SellerTaxID;
                            }

                            podmiot.GLN = SellerILN;
                            podmiot.RachunekNr = SellerAccountNumber;

                            string nazwaPelna = podmiot.NazwaPelna;
                            

                            string formaPlatnosci = "przelew";

                            CDNBase.ICollection formyPlatnosci = (CDNBase.ICollection)Sesja.CreateObject("CDN.FormyPlatnosci", null);
                            // New contractors get the payment form named przelew, looked up by
                            // name in the payment-form collection.
                            OP_KASBOLib.FormaPlatnosci formaPlatnosciOP = (OP_KASBOLib.FormaPlatnosci)formyPlatnosci["FPl_Nazwa = '" + formaPlatnosci + "'"];

                            podmiot.FormaPlatnosci = formaPlatnosciOP;
                     

                            // Saving here commits the contractor before saveToOptima attaches it
                            // to the document.
                            Sesja.Save();
                        }
                    }

                    Log.LogAdd("Kontrahent dodany " + SellerName);
                }
            }
            return podmiot;
        }
        /// <summary>
        /// Odczytuje adresy z info
        /// </summary>
        /// <param name="Adres"></param>
        private CDNHeal.IAdres GetAdres(ref CDNHeal.IAdres Adres)
        {
            // Any exception skips the assignments after it, postcode, country and city included;
            // the address keeps what was set before the failure.
            try
            {
                if (SellerStreetAndNumber.Length > 0)
                {
                    // Splits street and number. "Długa 12/4" has '/' at 8 and the first digit at
                    // 6, giving NrLokalu "/4", NrDomu "12" and Ulica "Długa". Without a '/', as in
                    // "Polna 5", the flat number is empty and the house number runs to the end.
                    int dzielnik = SellerStreetAndNumber.IndexOf('/');
                    if (dzielnik == -1) dzielnik = SellerStreetAndNumber.Length;

                    Int32 poczatekNumeru = SellerStreetAndNumber.IndexOfAny("0123456789".ToCharArray(), 0);
                    // Without a digit the whole text up to the flat is the street.
                    if (poczatekNumeru == -1) poczatekNumeru = dzielnik;
                    Adres.NrLokalu = SellerStreetAndNumber.Substring(dzielnik).Trim();
                    Adres.NrDomu = SellerStreetAndNumber.Substring(poczatekNumeru, SellerStreetAndNumber.Length - poczatekNumeru - Adres.NrLokalu.Length).Trim();
                    Adres.Ulica = SellerStreetAndNumber.Substring(0, poczatekNumeru).Trim();

                }
                Adres.KodPocztowy = SellerPostalCode;
                Adres.Kraj = SellerCountry;
                Adres.Miasto = SellerCityName;
            }
            catch (Exception e)
            {

            }
            // Returns the same object it filled through the ref argument.
            return Adres;

        }



        #endregion


        public static CDNHeal.CfgGrupa getUM(String jm, CDNBase.AdoSession Sesja)
        {
            // Units of measure are kept as configuration groups of type pmCWiersz, found or added
            // by name.
            return getGrupa(jm, Sesja, (Int32)CDNHeal.DefinicjaCfgGrupyPodstawowe.pmCWiersz);
        }


        public static CDNHeal.CfgGrupa getGrupa(String jm, CDNBase.AdoSession Sesja, Int32 typ)
        {

            //***************** Ustalenie grup ***********
            CDNHeal.CfgGrupy grupy = (CDNHeal.CfgGrupy)Sesja.CreateObject("CDN.CfgGrupy", null);
            CDNHeal.CfgGrupa grupa = null;
            // Lookup is by type and exact name; an exception counts as not found.
            try
            {
                grupa = (CDNHeal.CfgGrupa)grupy[" Gru_Typ=" + typ.ToString() + " and Gru_Nazwa = '" + sqlTekst(jm) + "'"];
            }
            catch
            {

            }
            
            // A missing group is added to the session but not saved here. It is written by the
            // caller's next Save, as getTowar does once the item is built.
            if (grupa == null)
            {
                // jednostka miary nie znaleziona trzeba dodać:
                grupa = (CDNHeal.CfgGrupa)grupy.AddNew(null);
                grupa.Typ = typ;
                grupa.Nazwa = jm;
                grupa.Opis = jm;
            }
            
            
            return grupa;
        }
        // planowanie zakupów



        public static void importPlany()
        {

            // Imports purchase plans with the plans schema into a fresh instance. PolaczSql is
            // called before PreExecuteQuery, which runs the schema's pre-query on Erp.conn.
            dsSchematyImportu.ImportSchematRow schemat = dsSchematyImportu.getSchematPlany();

            dsDokumentOpt poZImport = new dsDokumentOpt();
            poZImport.importujZodleglejBazy(schemat, false, false, new dokForm(), new ImportZdalnyForm() );



            Program.ERP.PolaczSql();

            PreExecuteQuery(Erp.conn, schemat.Isc_PreQuery);



        }

        #region Metody towarów

        protected static CDNTwrb1.ITowar getTowar(dsDokument.ElementsRow eRow, CDNBase.AdoSession Sesja, CDNHeal.IKontrahent knt)
        {

            // EAN and Code are trimmed in the row itself, so later code sees the trimmed values. A
            // null EAN throws, and the empty catch then skips trimming Code too.
            try
            {
                //trim ean 
                eRow.EAN = eRow.EAN.Trim();
                eRow.Code = eRow.Code.Trim();
            }
            catch
            {

            }

            CDNTwrb1.ITowar twr = null;
            //***************** Ustalenie sposobu dodawania towaru i znalezienie towarów w bazie ********
            CDNTwrb1.Towary towary = (CDNTwrb1.Towary)Sesja.CreateObject("CDN.Towary", null);


            // Lookup order is the stored OptimaId, then EAN against the EAN field, the item code
            // and the extra EAN table, then Code against the item or supplier code. Each failed
            // lookup is swallowed and the next one is tried.
            if (eRow.OptimaId != 0)
            {

                try
                {
                    twr = (CDNTwrb1.ITowar)towary["Twr_TwrId= " + eRow.OptimaId.ToString()];
                }
                catch (Exception e)
                { }

            }

            if ((twr == null) && (eRow.EAN != null) && (eRow.EAN != ""))
            {
                Log.LogAdd("Szukam towaru o ean: " + eRow.EAN);
                try
                {

                    twr = (CDNTwrb1.ITowar)towary["Twr_EAN= '" + sqlTekst(eRow.EAN) + "' OR Twr_Kod = '" + sqlTekst(eRow.EAN) + "' OR EXISTS ( select * from [CDN].[TwrEan] where TwE_TwrId = Twr_TwrId and TwE_EAN = '" + sqlTekst(eRow.EAN) + "' )"];
                }
                catch (Exception e)
                { }      
            }

      

            if ((twr == null) && (eRow.Code != null))
            {
                Log.LogAdd("Szukam towaru o kodzie" + eRow.Code);
                //**************** UWAGA, eCode moze bylo puste ********
                try
                {
                    twr = (CDNTwrb1.ITowar)towary["Twr_Kod= '" + sqlTekst(eRow.Code) + "' OR Twr_KodDostawcy= '" + sqlTekst(eRow.Code) + "'"];
                }
                catch (Exception e)
                {
                    
                }
            }
            // Dodawanie towarów
            if (twr == null)
            {
                // No match, so a new item is built from the row and saved at once.
                twr = (CDNTwrb1.ITowar)towary.AddNew(null);
                twr.Nazwa = eRow.Name;
                if (knt != null)
                {
                    twr.Dostawca = knt;
                }
                // Kod comes from Code, which is also stored as the supplier code, or else from
                // EAN. With the EANasCode setting, a non-empty EAN overrides it.
                if (eRow.Code != null && eRow.Code != "")
                {
                    twr.Kod = eRow.Code;
                    twr.KodDostawcy = eRow.Code;
                }
                else
                {
                    twr.Kod = eRow.EAN;
                }
                if (eRow.EAN != null && eRow.EAN != "")
                {
                    twr.UstawEAN(eRow.EAN);

                    if (Properties.Settings.Default.EANasCode)
                    {
                        twr.Kod = eRow.EAN;
                    }
                }
                
                // The default VAT text is 23.00 %; a non-zero TaxRate sets the sales and purchase
                // rates as well.
                twr.StawkaVat = "23.00 %";
                if (eRow.TaxRate != 0)
                {
                    twr.Stawka = eRow.TaxRate;
                    twr.StawkaZak = eRow.TaxRate;
                }
                twr.JM = getUM(eRow.UnitOfMeasure, Sesja).Nazwa;
                // Stock levels are percentages of the invoiced quantity: a quantity of 10 with a
                // setting of 25 gives 10 * 25 / 100, a minimum of 2.
                twr.IloscMin = (int)Math.Round(eRow.InvoiceQuantity * Properties.Settings.Default.IloscMinimalna / 100, 0);
                twr.IloscMax = (int)Math.Round(eRow.InvoiceQuantity * Properties.Settings.Default.IloscMaksymalna / 100, 0);
                twr.IloscZam = (int)Math.Round(eRow.InvoiceQuantity * Properties.Settings.Default.ZamawiajPo / 100, 0);

                if (Properties.Settings.Default.GrupaDomyslnaTwrImport != "")
                {
                    // The default group from the settings becomes the item's main group and is
                    // also added to its group list; a null lookup leaves the groups untouched.
                    CDNTwrb1.ITwrGrupa grupa= dsMigracja.getGrupaTwr(Sesja, Properties.Settings.Default.GrupaDomyslnaTwrImport);
                    if (grupa != null)
                    {
                        twr.TwGGIDNumer = grupa.GIDNumer;
                        CDNTwrb1.ITwrGrupa grupaTowaru = (CDNTwrb1.ITwrGrupa)twr.Grupy.AddNew(null);
                        grupaTowaru.GIDNumer = grupa.GIDNumer;
                        

                    }
                }
                
                // NumerCeny selects the default price from the settings. Every price whose name
                // contains ZAKUP, in any letter case, gets the invoice unit net price.
                twr.NumerCeny = Properties.Settings.Default.ImpIdCeny;

                foreach (CDNTwrb1.ICena cena in twr.Ceny)
                {
                    if (cena.NazwaCeny.ToUpper().Contains("ZAKUP"))
                    {
                        cena.WartoscNetto = eRow.InvoiceUnitNetPrice;
                    }
                }

                Sesja.Save();
                Log.LogAdd("Towar dodany: " + eRow.Name);
            }
            // The ID and code are written back into the row for found and new items alike;
            // saveToOptima relies on OptimaKod when it adds the lines.
            if (twr != null)
            {
                eRow.OptimaId = twr.ID;
                eRow.OptimaKod = twr.Kod;
            }

            return twr;
        }

        #endregion
    }

}

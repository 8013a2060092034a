/*
 * Applies amounts, read from an import file or passed one row at a time, to employee records in
 * the Optima payroll system through its session objects. The two Uruchom methods load all rows
 * with readPracownicy. For each row they find the employee by code or id. They then either add the
 * amount to the gross of a current contract or overwrite a chosen payslip element, write the
 * outcome back into the row and show the rows in ImportPracInfoForm. The two saveToERP overrides
 * do the same for one row and return an ImportResoult. Every method except PresentResoult logs in
 * first and uses the session held in Sesja.
 */
using CDNBase;
using CDNPlcfg;
using CDNPrac;
using CDNWypb;
using DokumentLibraryCore;
using static DokumentLibraryCore.Erp;
using System;

namespace optimaEdi
{
    class dsPracownicyOpt:dsPracownicy
    {
        /// <summary>
        /// Optima session shared by the methods. The batch imports reuse an existing one and open a
        /// new one only when none exists and a login is present. The single-row saves replace it
        /// with a fresh session on every call.
        /// </summary>
        AdoSession Sesja;
        #region Import dodatków do umowy zlecenia.
        /// <summary>
        /// Adds each row's Kwota to the gross amount of one current contract of its employee. Each
        /// row is handled on its own, so a missing employee or a failed save marks only that row's
        /// Info and the loop goes on. The results are shown in a modal form at the end.
        /// </summary>
        public void UruchomImportUmowyZlecenia(string fileName,int Miesiac)
        {

            // Fills the Pracownicy table from the file. Every later step iterates these rows, so
            // this must run before the lookups.
            readPracownicy(fileName);
            

            ERP.LogIn();

            if (Sesja==null && Program.ERP.Login!=null)
            {
                Sesja = Program.ERP.Login.CreateSession();
                Log.LogAdd("Otwieram nową sesje Optima");
            }
            // Employee collection, used below as a lookup by filter string.
            Pracownicy modPrac = (Pracownicy)Sesja.CreateObject("CDN.Pracownicy", null);
        
            foreach (dsPracownicy.PracownicyRow r in Pracownicy)
            {
                // Time and operator are stamped before the lookup, so rows that fail are stamped
                // as well.
                r.TS = DateTime.Now;
                r.OperatorId = Sesja.Login.OperatorID;

                IPracownik cPrac = null;
                // The code takes priority, and the id filter is used only when the code is empty.
                // With both missing, cPrac stays null and the row reports no employee. Single
                // quotes in the code are doubled so it stays one SQL string literal.
                if (r.PracKod != "")
                {
                    cPrac = (IPracownik)modPrac["Pra_Kod = '" + r.PracKod.Replace("'", "''") + "'"];
                }
                else if (r.PracId != 0)
                {
                    cPrac = (IPracownik)modPrac["PRA_PraId = '" + r.PracId.ToString() + "'"];
                }
                if (cPrac != null)
                {
                    bool znalezionoUmowe = false;
                    foreach (Umowa u in cPrac.Umowy)
                    {

                        // Skips contracts whose period ended one month ago or earlier, including
                        // one ending exactly one month before today. Only the first contract that
                        // passes is changed, because of the break below.
                        if (u.Okres.Do <= DateTime.Today.AddMonths(-1)) { continue; }
                        decimal oldvalue = u.Brutto;
                        // rejestracja starej wartości
                        r.WartoscPoprzenia = oldvalue; 

                        // The amount is added, not replaced: a gross of 1000 with Kwota 200
                        // becomes 1200, and a negative Kwota lowers it.
                        u.Brutto = oldvalue + r.Kwota;
                        znalezionoUmowe = true;

                        try
                        {
                            // WartoscNowa and the Zmieniono info are set only after the save
                            // succeeds. On failure the row keeps the old value in WartoscPoprzenia
                            // and the error text in Info.
                            Sesja.Save();
                            r.WartoscNowa = u.Brutto;
                            r.Info = "Zmieniono :" + u.NumerPelny;
                        }
                        catch (Exception saveError)
                        {
                            Log.LogAdd("Wystapił błąd podczas zapisu kontrahenta :" + saveError.Message);
                            r.Info = "BŁAD: " + saveError.Message;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                        break;

                    }
                    // Niestety nie została zapisana wartość kwoty
                    if (!znalezionoUmowe)
                    {
                        r.Info = "Nie znaleziono umowy";
                    }
                }
                else
                {
                    r.Info = "nie znaleziono pracownika";
                }
            }
            // Merges the processed rows into the form's own table and shows them modally, so the
            // method returns only after the form is closed.
            ImportPracInfoForm form = new ImportPracInfoForm();
            form.dsPracownicy1.Pracownicy.Merge(Pracownicy);
            form.ShowDialog();

        }
        #endregion
        #region Import dodatków do listy płac.
        /// <summary>
        /// Overwrites one payslip element, chosen by DodatekId, with each row's Kwota on the
        /// employee's payslip that belongs to payroll list LpId.
        /// </summary>
        public void UruchomImportDodatkow(string fileName,int LpId,int DodatekId)
        {

            readPracownicy(fileName);


            ERP.LogIn();
            if (Sesja == null && Program.ERP.Login != null)
            {
                Sesja = Program.ERP.Login.CreateSession();
                Log.LogAdd("Otwieram nową sesje Optima");
            }
            Pracownicy modPrac = (Pracownicy)Sesja.CreateObject("CDN.Pracownicy", null);
            foreach (dsPracownicy.PracownicyRow r in Pracownicy)
            {
                IPracownik cPrac = null;
                if (r.PracKod != "")
                {
                    cPrac = (IPracownik)modPrac["Pra_Kod = '" + r.PracKod.Replace("'", "''") + "'"];
                }
                else if (r.PracId != 0)
                {
                    cPrac = (IPracownik)modPrac["PRA_PraId = '" + r.PracId.ToString() + "'"];
                }
                if (cPrac != null)
                {
                    bool znalezionoListe = false;
                    // Only the first payslip on list LpId is examined, because the break after the
                    // element search leaves this loop whether or not the element was found.
                    foreach (Wyplata wpl in cPrac.Wyplaty)
                    {
                        if (wpl.ListaPlac.ID != LpId) { continue; }
                        znalezionoListe = true;
                        bool znalezionoElement = false;
                        foreach (WypElement we in wpl.Elementy)
                        {
                            if (we.Typ.ID == DodatekId) // znaleziono dodatek
                            {
                                znalezionoElement = true;

                                r.WartoscPoprzenia = we.Wartosc;
                                // Unlike the contract import, the amount replaces the element's
                                // value: a value of 300 with Kwota 50 becomes 50.
                                we.Wartosc = r.Kwota;

                                try
                                {
                                    Sesja.Save();
                                    r.Info = "OK";
                                }
                                catch (Exception saveError)
                                {
                                    Log.LogAdd("Wystapił błąd podczas zapisu kontrahenta :" + saveError.Message);
                                    // The error is appended to Info rather than replacing it.
                                    // WartoscNowa below is read back from the element whether or
                                    // not the save succeeded.
                                    r.Info += "BŁĄD:" + saveError.Message;
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                }
                                r.WartoscNowa = we.Wartosc;
                                break;
                            }

                        }
                        if (!znalezionoElement)
                        {
                            r.Info = "Nie znaleziono elementu";
                        }
                        break;
                    }
                    if (!znalezionoListe)
                    {
                        r.Info = "Nie znaleziono Listy Płac na pracowiku";
                    }
                }
                else
                {
                    r.Info = "nie znaleziono pracownika";
                }
            }
            ImportPracInfoForm form = new ImportPracInfoForm();
            form.dsPracownicy1.Pracownicy.Merge(Pracownicy);
            form.ShowDialog();
        }
        #endregion
        /// <summary>
        /// Shows the current rows in the result form and returns the fixed text OK once the form is
        /// closed.
        /// </summary>
        public override string PresentResoult()
        {
            ImportPracInfoForm form = new ImportPracInfoForm();
            form.dsPracownicy1.Pracownicy.Merge(Pracownicy);
            form.ShowDialog();
            return "OK";
        }

        /// <summary>
        /// Single-row version of the contract import, whose result carries the contract ID, the
        /// info text and the old and new gross. When no employee or no current contract is found,
        /// res is returned with its fields unset and only pr.Info gives the reason.
        /// </summary>
        public override dsSchematyImportu.ImportResoult saveToERPZlecenia(dsPracownicy.PracownicyRow pr, dsSchematyImportu.ImportSchematRow schemat)
        {
            ERP.LogIn();

        
            // A new session is opened on every call and replaces Sesja, without the null checks
            // the batch imports make.
            Sesja = Program.ERP.Login.CreateSession();
          
            dsSchematyImportu.ImportResoult res = new dsSchematyImportu.ImportResoult();

            Pracownicy modPrac = (Pracownicy)Sesja.CreateObject("CDN.Pracownicy", null);
            
            

            pr.TS = DateTime.Now;
            pr.OperatorId = Sesja.Login.OperatorID;

            IPracownik cPrac = null;
            if (pr.PracKod != "")
            {
                cPrac = (IPracownik)modPrac["Pra_Kod = '" + pr.PracKod.Replace("'", "''") + "'"];
            }
            else if (pr.PracId != 0)
            {
                // Here the id goes into the filter as a bare number, not quoted as in the batch
                // imports.
                cPrac = (IPracownik)modPrac["PRA_PraId = " + pr.PracId.ToString() + ""];
            }
            if (cPrac != null)
            {
                // Fills in the employee code when the row was matched by id, so after a successful
                // lookup the row always has a code.
                if (pr.PracKod == "")
                {
                    pr.PracKod =cPrac.Kod;
                }


                bool znalezionoUmowe = false;
                foreach (Umowa u in cPrac.Umowy)
                {

                    if (u.Okres.Do <= DateTime.Today.AddMonths(-1)) { continue; }
                    decimal oldvalue = u.Brutto;
                    // rejestracja starej wartości
                    pr.WartoscPoprzenia = oldvalue;

                    u.Brutto = oldvalue + pr.Kwota;
                    znalezionoUmowe = true;

                    try
                    {
                        Sesja.Save();
                        pr.WartoscNowa = u.Brutto;
                        pr.Info = "Zmieniono :" + u.NumerPelny;
                    }
                    catch (Exception saveError)
                    {
                        Log.LogAdd("Wystapił błąd podczas zapisu kontrahenta :" + saveError.Message);
                        pr.Info = "BŁAD: " + saveError.Message;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }

                    // Result fields are filled even after a failed save. NewValue then holds
                    // whatever WartoscNowa the row already had, since that is set only on success.
                    res.Id = u.ID;
                    res.Numer = pr.Info;
                    res.OldValue = pr.WartoscPoprzenia;
                    res.NewValue = pr.WartoscNowa;

                    break;

                }
                // Niestety nie została zapisana wartość kwoty
                if (!znalezionoUmowe)
                {
                    pr.Info = "Nie znaleziono umowy";
                }
            }
            else
            {
                pr.Info = "nie znaleziono pracownika";
            }
            return res;
        }
        /// <summary>
        /// Single-row version of the payslip element import. The element type comes from the row's
        /// ElementId, and the payslip is found by employee, month and year rather than by payroll
        /// list.
        /// </summary>
        public override dsSchematyImportu.ImportResoult saveToERPWyplaty(dsPracownicy.PracownicyRow pr, dsSchematyImportu.ImportSchematRow schemat)
        {

            int elementId = pr.ElementId;
            
            ERP.LogIn();
            Sesja= Program.ERP.Login.CreateSession();

            dsSchematyImportu.ImportResoult res = new dsSchematyImportu.ImportResoult();

            // Rows with a zero amount are rejected before any lookup, with Id 0 in the result, and
            // nothing is written.
            if (pr.Kwota == 0)
            {
                pr.Info ="Zerowa Kwota wypłaty";
                res.Id = 0;
                res.Numer = pr.Info;
                return res;
                    
            }

            Pracownicy modPrac = (Pracownicy)Sesja.CreateObject("CDN.Pracownicy", null);
            IPracownik cPrac = null;
            if (pr.PracKod != "")
            {
                cPrac = (IPracownik)modPrac["Pra_Kod = '" + pr.PracKod.Replace("'", "''") + "'"];
            }
            else if (pr.PracId != 0)
            {
                cPrac = (IPracownik)modPrac["PRA_PraId = " + pr.PracId.ToString() + ""];
            }
            // Shifts the row's month forward by one and rolls the year over, so month 5 becomes 6
            // and month 12 becomes month 1 of the next year. The row itself is changed, so the
            // shifted month stays in it after the call.
            pr.Miesiac += 1;
            if (pr.Miesiac > 12)
            {
                pr.Miesiac = 1;
                pr.Rok += 1;
            }
            Wyplata wypl = null;
            // Payslip collection, queried below with a filter on employee id, month and year.
            Wyplaty wyplaty = (Wyplaty)Sesja.CreateObject("CDNWyplaty.Wyplaty", null);

            try
            {
                // The payslip is looked up for the employee found, also when found by code. A
                // failed lookup is swallowed and leaves wypl null, which reports as no payroll list
                // found.
                wypl = (Wyplata)wyplaty["WPL_PraId=" + (cPrac != null ? cPrac.ID : pr.PracId) + " and WPL_Miesiac=" + pr.Miesiac + " and WPL_Rok=" + pr.Rok];
            }
            catch (Exception)
            {
            }
            

             if (cPrac != null)
             {
                 if (pr.PracKod=="")
                 {
                     pr.PracKod = cPrac.Kod;
                 }

                bool znalezionoWyplate = false;
                
                if (wypl != null)
                {
                     znalezionoWyplate = true;

                    bool znalezionoElement = false;
                    foreach (WypElement we in wypl.Elementy)
                    {

                        if (we.Typ.ID == elementId)
                        {
                            znalezionoElement = true;

                            pr.WartoscPoprzenia = we.Wartosc;
                            // The element's value is replaced by the amount, as in the batch
                            // payslip import.
                            we.Wartosc = pr.Kwota;

                            try
                            {
                                Sesja.Save();
                                pr.Info = "OK";
                            }
                            catch (Exception saveError)
                            {
                                Log.LogAdd("Wystapił błąd podczas zapisu kontrahenta :" + saveError.Message);
                                pr.Info += "BŁĄD:" + saveError.Message;
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }
                            pr.WartoscNowa = we.Wartosc;
                            
                            // The result is filled only when the element exists. Otherwise res
                            // keeps its initial fields and Info carries the reason.
                            res.Id = we.ID;
                        res.Numer = pr.Info;
                        res.OldValue = pr.WartoscPoprzenia;
                        res.NewValue = pr.WartoscNowa;

                            break;
                        }

                    }
                    if (!znalezionoElement)
                    {
                        pr.Info = "Nie znaleziono elementu";
                    }
                }
                // No payslip found for the shifted month is reported as a missing payroll list.
                if (!znalezionoWyplate)
                {
                    pr.Info = "Nie znaleziono Listy Płac na pracowiku";
                }
            }
            else
            {
                // Reached when neither the code nor the id finds an employee; the payslip lookup
                // above has still run with the row's id.
                pr.Info = "nie znaleziono pracownika";
            }
            return res;
        }
        
    }
}

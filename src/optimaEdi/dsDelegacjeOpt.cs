/*
 * Writes one business trip into Optima through a COM session. The session and the trip collection
 * are held in fields and reused across calls, and they are created on first use. The employee is
 * looked up by the row's driver code, and the trip dates and header are filled in. When an advance
 * is present, a cash entry is saved and linked to the trip. The trip is then recalculated and
 * saved. If the employee is missing or the save fails, the session is disposed and both fields are
 * cleared so the next call starts fresh, and null is returned instead of an import result.
 */
using System;
using CDNBase;
using DokumentLibraryCore;
using static DokumentLibraryCore.Erp;

namespace optimaEdi
{
	internal class dsDelegacjeOpt : dsDelegacje
	{
		private AdoSession Sesja;
		private ICollection Delegacje;

		/// <summary>
		/// Doubles single quotes so a value can sit inside the quoted filter strings below; for
		/// example, O'Neil becomes O''Neil. Null is returned unchanged.
		/// </summary>
		private static string EscapeFilter(string value)
		{
			if (value == null)
			{
				return value;
			}
			return value.Replace("'", "''");
		}

		public override dsSchematyImportu.ImportResoult saveDelToErp(dsSchematyImportu.ImportSchematRow schemat, dsDelegacje.DelegacjeRow dlgRow)
		{
			ERP.LogIn();
			if ((Sesja == null) && (Program.ERP.Login != null))
			{
				Sesja = Program.ERP.Login.CreateSession();
				Log.LogAdd("Otwieram nową sesje Optima");
			}

			CDNRVAT.IDelegacja OptimaDel = null;

			if (Delegacje == null)
			{
				Delegacje = (ICollection)Sesja.CreateObject("CDN.Delegacje");
			}

			OptimaDel = (CDNRVAT.IDelegacja)Delegacje.AddNew();

			CDNPrac.Pracownicy Pracownicy = (CDNPrac.Pracownicy)Sesja.CreateObject("CDN.Pracownicy");
			// The collection indexer takes a filter expression, so the driver code is matched
			// against Pra_Kod.
			CDNPrac.IPracownik Pracownik = (CDNPrac.IPracownik)Pracownicy["Pra_Kod = '" + EscapeFilter(dlgRow.Kierowca) + "'"];
			if (Pracownik == null)
			{
				Log.LogAdd("Nie znaleziono pracownika " + dlgRow.Kierowca);
				// The trip begun above goes with its session.
				Sesja.Dispose();
				Sesja = null;
				Delegacje = null;
				return null;
			}

			OptimaDel.PodmiotId = Pracownik.ID;
			OptimaDel.PodmiotTyp = 3;
			OptimaDel.DataDok = dlgRow.Poczatek;
			OptimaDel.DataOd = dlgRow.Poczatek;
			OptimaDel.DataDo = dlgRow.Koniec;
			OptimaDel.DataRozliczenia = dlgRow.Koniec;
			OptimaDel.PolecenieWyjazduOperatorId = Sesja.Login.OperatorID;
			OptimaDel.PolecenieWyjazduData = dlgRow.Poczatek;
			OptimaDel.Status = 2;

			// A single element spans the whole trip, from the row's start to its end, and it
			// carries the advance, allowance and lodging amounts.
			CDNRVAT.IDelegacjaElement OptimaElm = (CDNRVAT.IDelegacjaElement)OptimaDel.Elementy.AddNew();
			OptimaElm.DataOd = dlgRow.Poczatek;
			OptimaElm.DataDo = dlgRow.Koniec;

			// A zero or negative advance creates no cash entry and no advance.
			if (dlgRow.Zaliczki > 0)
			{
				CDNRVAT.IDelegacjaZaliczka Zaliczka = (CDNRVAT.IDelegacjaZaliczka)OptimaElm.Zaliczki.AddNew();

				ICollection Rachunki = (ICollection)Sesja.CreateObject("CDN.Rachunki");
				// The cash account is picked by the acronym KASA and the document definition by
				// the symbol KW.
				OP_KASBOLib.Rachunek Rachunek = (OP_KASBOLib.Rachunek)Rachunki["BrA_Akronim = 'KASA'"];
				CDNHeal.DefinicjaDokumentu definicja = (CDNHeal.DefinicjaDokumentu)((ICollection)Sesja.CreateObject("CDN.DefinicjeDokumentow"))["DDf_Symbol='KW'"];

				ICollection ZapisyKB = (ICollection)Sesja.CreateObject("CDN.ZapisyKB");
				OP_KASBOLib.ZapisKB Zapis = (OP_KASBOLib.ZapisKB)ZapisyKB.AddNew();
				Zapis.DataDok = dlgRow.Poczatek;
				Zapis.Rachunek = Rachunek;
				Zapis.DefinicjaDokumentu = definicja;
				Zapis.Kwota = dlgRow.Zaliczki;

				// The cash entry is saved in the session before it is assigned to the advance.
				Sesja.Save();

				// tworzymy zaliczke
				Zaliczka.ZapisKB = Zapis;
			}

			OptimaElm.DietyKwota = dlgRow.Diety;
			OptimaElm.RazemWydatkiNoclegi = dlgRow.Noclegi;

			OptimaDel.WydatkiOperatorId = Sesja.Login.OperatorID;
			OptimaDel.WydatkiData = DateTime.Now;

			OptimaDel.Status = 3;

			// Recalculation runs after every amount and status is set and before the final save.
			OptimaDel.AktualizujDelegacje();

			dsSchematyImportu.ImportResoult ImportResoult = null;
			try
			{
				Sesja.Save();
				// The result carries the new trip ID with an empty string and 0. It stays null
				// when the save throws.
				ImportResoult = new dsSchematyImportu.ImportResoult(OptimaDel.ID, "", 0);
			}
			catch (Exception Ex)
			{
				Log.LogAdd("Wystapił błąd podczas zapisu kontrahenta :" + Ex.Message);
				// The unsaved trip goes with its session, so the next trip is saved in a new one.
				Sesja.Dispose();
				Sesja = null;
				Delegacje = null;
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			return ImportResoult;
		}

	}

}

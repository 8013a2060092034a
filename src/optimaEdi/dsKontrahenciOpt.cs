/*
 * Creates or updates a contractor in Optima from an imported row. The row is first overwritten
 * with the fields returned by sprawdzKnt. An existing contractor is then searched for by stored
 * Optima ID, then by NIP, then by code, and a new one is added when none matches. Address, NIP,
 * names, contacts, payment form and group are copied over, the session is saved, and the Optima ID
 * is written back into the row. The lookup methods share the cached session and collection, and
 * they turn any lookup exception into a null result. On a save error the session and collection
 * are dropped so the next call opens new ones.
 */
using System;
using CDNBase;
using DokumentLibraryCore;
using static DokumentLibraryCore.Erp;

namespace optimaEdi
{
	internal class dsKontrahenciOpt : dsKontrahenci
	{
		private AdoSession Sesja;
		private ICollection Kontrahenci;

		private static string EscapeFilter(string value)
		{
			if (value == null)
			{
				return value;
			}
			return value.Replace("'", "''");
		}

		public override dsSchematyImportu.ImportResoult saveKntToErp(dsSchematyImportu.ImportSchematRow schemat, dsKontrahenci.KontrahenciRow knt)
		{
			ERP.LogIn();
			// Every value below comes from the row as corrected by sprawdzKnt, not from the
			// incoming values for these fields.
			dsKontrahenci.KontrahenciRow kr = sprawdzKnt(knt);
			knt.NIP = kr.NIP;
			knt.NIPE = kr.NIPE;
			knt.KrajISO = kr.KrajISO;
			knt.Finalny = kr.Finalny;
			knt.Knt_Export = kr.Knt_Export;
			knt.Ulica = kr.Ulica;
			knt.NrDomu = kr.NrDomu;
			knt.NrLokalu = kr.NrLokalu;
			knt.Grupa = kr.Grupa;

			if ((Sesja == null) && (Program.ERP.Login != null))
			{
				Sesja = Program.ERP.Login.CreateSession();
				Log.LogAdd("Otwieram nową sesje Optima");
			}

			CDNHeal.IKontrahent Kontrahent = null;

			if (Kontrahenci == null)
			{
				Kontrahenci = (ICollection)Sesja.CreateObject("CDN.Kontrahenci");
			}

			// patrzymy czy juz jest Kontrahent po Nip

			Log.LogAdd("Szukamy Kontrahenta");
			Log.LogAdd("Szukamy Kontrahenta po NIP");

			// The first match wins. The ID lookup runs only when the ID is nonzero, and the NIP
			// lookup only when the NIP is not empty.
			if ((Kontrahent == null) && (knt.OptimaId != 0))
			{
				Kontrahent = (CDNHeal.IKontrahent)GetKntByErpId(knt.OptimaId);
			}
			if ((Kontrahent == null) && (knt.NIP != ""))
			{
				Kontrahent = (CDNHeal.IKontrahent)GetKntByNIP(knt.NIP);
			}

			if (Kontrahent == null)
			{
				Log.LogAdd("Szukamy Kontrahenta po Kodzie");
				try
				{
					// A throwing lookup leaves Kontrahent null, so a new contractor is added.
					Kontrahent = (CDNHeal.IKontrahent)Kontrahenci["Knt_Kod= '" + EscapeFilter(knt.Kod) + "'  "];
				}
				catch { ;}
			}

			if (Kontrahent == null)
			{
				Log.LogAdd("Dodaje Kontrahenta");
				Kontrahent = (CDNHeal.IKontrahent)Kontrahenci.AddNew();
				Log.LogAdd("Dodaje Kontrahenta " + knt.Kod);
			}

			CDNHeal.IAdres adres = Kontrahent.Adres;
			CDNHeal.INumerNIP NIP = Kontrahent.NumerNIP;

			adres.Ulica = knt.Ulica;
			adres.NrDomu = knt.NrDomu;
			adres.NrLokalu = knt.NrLokalu;
			adres.Miasto = knt.Miasto;
			adres.KodPocztowy = knt.KodPocztowy;

			// The number is set from NIPE and KrajISO, but only when NIP is non-empty. A failure
			// is ignored and leaves the current number.
			if (knt.NIP != "")
			{
				try
				{
					NIP.UstawNIP(knt.KrajISO, knt.NIPE, 0);
				}
				catch (Exception) { };
			}

			// With no code, the NIP becomes the acronym.
			if (knt.Kod != null && knt.Kod != "")
			{
				Kontrahent.Akronim = knt.Kod;
			}
			else
			{
				Kontrahent.Akronim = knt.NIP;
			}
			Kontrahent.Nazwa1 = knt.Nazwa1;
			Kontrahent.Nazwa2 = knt.Nazwa2;
			Kontrahent.Nazwa3 = knt.Nazwa3;
			Kontrahent.Telefon = knt.Telefon1;
			Kontrahent.Telefon2 = knt.Telefon2;
			Kontrahent.Email = knt.Email;
			Kontrahent.Export = knt.Knt_Export;
			Kontrahent.Finalny = knt.Finalny;

			try
			{
				// The payment form is matched by name. An exception anywhere in this block leaves
				// the contractor's payment form as it was.
				ICollection FPlatnosci = (ICollection)Sesja.CreateObject("CDN.FormyPlatnosci");
				OP_KASBOLib.FormaPlatnosci Plat = (OP_KASBOLib.FormaPlatnosci)FPlatnosci
				   ["FPl_Nazwa = '" + EscapeFilter(knt.FormaPlatnosci) + "'"];
				Kontrahent.FormaPlatnosci = Plat;
			}
			catch {; }

			Kontrahent.TerminPlat = knt.TerminPlatnosci;

			// An empty group name leaves the contractor's current group in place.
			string GrupaKnt = ((CDNHeal.ICfgGrupa)dsDokumentOpt.getGrupa(knt.Grupa, Sesja, 31)).Nazwa;
			if (GrupaKnt != "")
			{
				Kontrahent.Grupa = GrupaKnt;
			}

			Log.LogAdd("zapisuje sesje " + knt.Kod);

			dsSchematyImportu.ImportResoult ImportResoult = null;

			try
			{
				Sesja.Save();
				if (Kontrahent != null)
				{
					ImportResoult = new dsSchematyImportu.ImportResoult(Kontrahent.ID, Kontrahent.Akronim, 0);
					// Storing the ID lets a later save of the same row find the contractor by ID
					// first.
					knt.OptimaId = Kontrahent.ID;
				}
			}
			catch (Exception Ex)
			{
				Log.LogAdd("Wystapił błąd podczas zapisu kontrahenta :" + Ex.Message);
				// The unsaved partner goes with its session, so the next partner is saved in a new one.
				Sesja.Dispose();
				Sesja = null;
				Kontrahenci = null;
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			return ImportResoult;
		}

		/// <summary>
		/// If the collection is not cached yet, Sesja must already be open, because this method
		/// does not create it.
		/// </summary>
		public override object GetKntByErpId(int ErpId)
		{
			CDNHeal.IKontrahent Kontrahent = null;
			if (Kontrahenci == null)
			{
				Kontrahenci = (ICollection)Sesja.CreateObject("CDN.Kontrahenci");
			}
			try
			{
				Kontrahent = (CDNHeal.IKontrahent)Kontrahenci["Knt_KntId= '" + ErpId.ToString() + "'"];
			}
			catch {; }

			return Kontrahent;
		}
		public override object GetKntByNIP(string nip)
		{
			CDNHeal.IKontrahent Kontrahent = null;
			if (Kontrahenci == null)
			{
				// The VAT import looks contractors up before any save opened the session.
				if (Sesja == null) Sesja = Program.ERP.Login.CreateSession();
				Kontrahenci = (ICollection)Sesja.CreateObject("CDN.Kontrahenci");
			}
			try
			{
				// The NIP is trimmed and upper-cased before matching, so " pl123 " is searched as
				// "PL123". A null nip throws here before the try.
				Kontrahent = (CDNHeal.IKontrahent)Kontrahenci["Knt_NIP= '" + EscapeFilter(nip.Trim().ToUpper()) + "'"];
			}
			catch {; }
			return Kontrahent;
		}
		/// <summary>
		/// Opens the session and collection on demand, like the NIP lookup.
		/// </summary>
		public override object GetKntByKod(string Kod)
		{
			CDNHeal.IKontrahent Kontrahent = null;
			if (Kontrahenci == null)
			{
				if (Sesja == null) Sesja = Program.ERP.Login.CreateSession();
				Kontrahenci = (ICollection)Sesja.CreateObject("CDN.Kontrahenci");
			}
			try
			{
				// The code is trimmed and upper-cased before matching. Any lookup exception
				// returns null.
				Kontrahent = (CDNHeal.IKontrahent)Kontrahenci["Knt_Kod= '" + EscapeFilter(Kod.Trim().ToUpper()) + "'  "];
			}
			catch {; }
			return Kontrahent;
		}
	}

}

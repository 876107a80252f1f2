using PWUtil5; 
using PWID.Enumerations;
using PWID.Interfaces;
using PWDO_FDT;

namespace PWDO_FDT
{
	/// <summary>
	/// Stellt die Messages auf deutsch zur Verfügung
	/// </summary>
	internal class modMessage
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public modMessage()
		{
		}

		/// <summary>
		/// Looks the message up in the "Errors" section of the current language, keyed by the enum
		/// member name, then falls back to the built-in German text, then to an "Unknown message
		/// id" text. It never returns an empty string.
		/// </summary>
		public static string GetMessage(clsLanguage language, enumMessage msg)
		{
			// An empty string from the lookup is treated as "not translated", so a translation
			// that is deliberately empty still falls through to German.
			string strReturn = "";
			
			// try to get message from current language first
			strReturn = language.GetString("Errors", msg.ToString(), "");

			// if fails, get message from default language strings (DEU)
			if (strReturn == "" )
			{
				// Enum values with no case here and no translation end in the "Unknown message id"
				// text rather than failing.
				switch (msg)
				{
					case enumMessage.UserInterfaceRequestTimeout:
						strReturn = "Die Benutzerinterface-Anforderung konnte nicht abgeschlossen werden. Wollen Sie die Aktion abbrechen?";
						break;
					case enumMessage.InvalidProjectFile:
						strReturn = "Defekte oder nicht untertütze Projektdatei.";
						break;
					case enumMessage.CatalogueEntryNotFound:
						// The %s and %s1 markers are placeholders filled in by the overload that
						// takes a fill string; the German texts must keep them for the
						// substitution to work.
						strReturn = "Der angeforderte DTM <%s1> konnte im Gerätekatalog nicht gefunden werden.";
						break;
					case enumMessage.DtmNotInstalled:
						strReturn = "Der DTM <%s> ist nicht mehr auf Ihrem System installiert. Bitte aktualisieren Sie den Gerätekatalog.";
						break;
					case enumMessage.DeleteDtmFailed:
						strReturn = "Das Löschen des DTMs ist fehlgeschlagen.\n\nFehler: %s";
						break;
					case enumMessage.MoveDtmFailed:
						strReturn = "Das Verschieben des DTMs ist fehlgeschlagen.\n\nFehler: %s";
						break;
					case enumMessage.UpdateTagNameFailed:
						strReturn = "Beim Aktualisieren des Tagnames ist ein Fehler aufgetreten.\n\nFehler: %s";
						break;
					case enumMessage.CancelScanDtms:
						strReturn = "Wollen Sie den Aufbau des Gerätekatalogs wirklich abbrechen? Durch den vorzeitigen Abbruch stehen Ihnen keine neuen Geräte zur Verfügung.";
						break;
					case enumMessage.CloseUIFailed:
						strReturn = "Beim Schließen des DTM-Fensters ist ein Fehler aufgetreten:\nFehler: %s\nWollen Sie das Fenster trotzdem schließen?";
						break;
					case enumMessage.NoConnection:
						strReturn = "Es besteht keine Verbindung zu %s. Soll die Verbindung aufgebaut werden?";
						break;
					case enumMessage.ScanRequestRejected:
						strReturn = "Die Bus-Teilnehmerliste kann nicht neu erzeugt werden, da der DTM die Aktion ablehnt.";
						break;
					case enumMessage.AddNodeNoCommunicationChannel:
						strReturn = "Der DTM kann nicht hinzugefügt werden. Fehler: Der Parent-DTM verügt nicht über einen Kommunikations-Kanal.";
						break;
				}
			}

			// got this far - this might mean there's a missing translation
			if (strReturn == "")
			{
				// that really is a shame...
				strReturn = "Unknown message id " + msg.ToString();
			}
			return strReturn;
		}

		/// <summary>
		/// Fills the placeholders of the resolved message with fillstr, then formats the result,
		/// for example turning the "\n" sequences into line breaks.
		/// </summary>
		public static string GetMessage(clsLanguage language, enumMessage msg, string fillstr)
		{
			string strText;
			
			strText = GetMessage(language, msg);
			// Substitution runs before formatting, so text in fillstr is formatted as well.
			strText = clsStringUtil.FillString(strText, fillstr);

			return PWUtil5.clsStringUtil.FormatString(strText);
		}

		/// <summary>
		/// Shows a message to the user.
		/// </summary>
		/// <param name="mlanguage">The active language.</param>
		/// <param name="kernel">The PACT::ware UI kernel.</param>
		/// <param name="msg">The message with its ID.</param>
		/// <param name="buttons">The buttons output in the message box.</param>
		/// <param name="fstr">The string replacements.</param>
		/// <returns>The return of the message box.</returns>
		public static PACTwareEnumMessageReturn ShowMessage(clsLanguage mlanguage, IPACTwareUIKernel kernel, enumMessage msg, PACTwareEnumMessageTypes buttons, string fstr)
		{
			string sTitle;
			string sMessage;

			try
			{
				// The window title falls back to "PACTware" when the language has no entry for it.
				sTitle = mlanguage.GetString("frmMessage", "frmMessage", "PACTware");
				sMessage = modMessage.GetMessage(mlanguage, msg, fstr);
				return AsyncActionHelper.ShowMessageBox(kernel, null, sMessage, sTitle, buttons);				
			}
			catch 
			{
				// Rethrows with the original stack; errors from the lookup or the message box
				// reach the caller unchanged.
				throw;
			}
		}


	}
}

/*
 * Menu item that keeps the base PACTware menu item's caption, check, enabled, icon, parent and UI
 * settings, and adds an optional function identifier fixed at construction.
 */
using System.Drawing;
using PWID.Classes;
using PWID.Enumerations;
namespace PWDO_FDT.Classes {
	/// <summary>
	/// Represents the menu items
	/// </summary>
	public class clsFunctionMenuItem : PACTwareMenuItem {
		// Fields
		public readonly int? FunctionId;

		// Construction / Finalization
		internal clsFunctionMenuItem(bool hasui, string caption, bool check, bool enabled, Icon icon, PACTwareMenuItem parent, PACTwareEnumUserinterfaceType uityp, string uitypinfo, int? functionid)
			: base(hasui, caption, check, enabled, icon, parent, uityp, uitypinfo) {
			FunctionId = functionid;
		}
	}
}

/*
 * Shows a non-modal progress window for a calculation, attached to the DTM's project node,
 * forwards clamped progress updates to it, and unloads it when disposed.
 */
using System;
using Fdt.Frame.Ui;
using PWID.Interfaces;
using PWUtil5;
namespace PWDO_FDT.Classes {
	/// <summary>
	/// Class to display the progress of a
	/// running calculation
	/// </summary>
	internal class clsProgress : IProgressUi, IDisposable {
		// Fields
		IPACTwareWindow m_Wnd;
		clsPWDO m_PWDO;

		// Construction / Finalization
		internal clsProgress(clsPWDO pwdo, string dtmId, string caption, CancelEventHandler cancelCallback) {
			IPACTwareDescriptor desc = null;
			m_PWDO = pwdo;
			desc = pwdo.PWPOUiKernel.PACTwareKernel.Project.GetProjectNode(dtmId);
			// Falls back to the owning object as descriptor when the DTM id has no project node.
			if (desc == null) desc = pwdo;
			var r = pwdo.PWPOUiKernel.BeginShowNonModalProgressWindow(clsGuid.GetGuid(false), desc, caption, null, null);
			// Without a begin result no window is obtained, and UpdateProgress and Dispose then do
			// nothing.
			if (r != null) {
				var wndId = m_PWDO.PWPOUiKernel.EndShowNonModalProgressWindow(r);
				m_Wnd = m_PWDO.PWPOUiKernel.GetWindow(wndId);
			}
		}

		// Misc
		public void UpdateProgress(Fdt.ProgressInfo progressInfo) {
			var w = m_Wnd;
			if (w != null) {
				var percent = progressInfo.PercentComplete;
				// Clamps to 0..100, e.g. 130 becomes 100 and -5 becomes 0.
				if (percent < 0) {
					percent = 0;
				} else if (percent > 100) {
					percent = 100;
				}
				w.BeginProgress(percent, progressInfo.Message, null, null);
			}
		}

		public void Dispose() {
			var w = m_Wnd;
			if (w != null) {
				w.BeginUnload(clsGuid.GetGuid(false), null, null);
			}
			m_Wnd = null;
			m_PWDO = null;
		}
	}
}

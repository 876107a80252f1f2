/*
 * Shows a bar of buttons for a DTM's application-specific actions and standard actions, and passes
 * each click back to the source that owns the action. Initialize stores the two action sources,
 * subscribes to their change events and builds the buttons. Each later change event is run on the
 * GUI thread through the invoker and calls UpdateOrCreateButtons. That method rebuilds the bar
 * only when the set of action IDs differs from the one recorded at the last build; otherwise it
 * only refreshes enabled states. Each button keeps its identity in Tag: an int action ID for a
 * custom button, a StandardButtonType for a standard one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Fdt;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using PWID.Interfaces;
using PWUtil5;
using PWUtil5.ButtonLibrary;

namespace PWDO_FDT.Controls
{
	/// <summary>
	/// Summary description for ctrlActionArea.
	/// </summary>
	public class ctrlActionArea : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Kinds of standard button, stored in a button's Tag and read back by SetLanguage,
		/// UpdateOrCreateButtons and StandardButton_Click; Ok and Cancel exist only while both
		/// ApplyConfiguration and Close are offered.
		/// </summary>
		private enum StandardButtonType : int
		{
			Ok = 0,
			Apply = 1,
			Cancel = 2,
			Close = 3,
			Help = 4
		}

		/// <summary>
		/// Layout sizes used both to place buttons and to compute the width passed to
		/// ButtonBar.SetDefaultWidth; one button slot is CBUTTONWIDTH + CBUTTONDISTANCE = 108.
		/// </summary>
		private const int CBUTTONHEIGHT = 22;
		private const int CBUTTONWIDTH = 100;
		private const int CBUTTONDISTANCE = 8;
		private const int CBUTTONSEPARATIONSPACEWIDTH = 30;

		/// <summary>
		/// Captions used until SetLanguage replaces them; the ampersand marks the keyboard mnemonic
		/// in Windows Forms.
		/// </summary>
		private string m_OkStr = "&OK";
		private string m_CancelStr = "&Cancel";
		private string m_ApplyStr = "&Apply";
		private string m_CloseStr = "&Close";

		private IStandardActions m_StandardActions = null;
		private IApplicationSpecificActions m_CustomActions = null;
		private IPACTwareGUIThreadInvoker m_GUIThreadInvoker = null;
		private ButtonBar buttonBar;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set while a standard action runs, so a second click arriving before it returns is
		/// ignored instead of starting another action.
		/// </summary>
		private bool m_ActionActive = false;
		/// <summary>
		/// IDs of the custom actions whose buttons the last CreateButtons built;
		/// UpdateOrCreateButtons compares the current set against it to decide whether a rebuild is
		/// needed.
		/// </summary>
		private List<int> m_ActiveCustomActionList;
		/// <summary>
		/// Standard action IDs seen by the last CreateButtons, used for the same comparison.
		/// </summary>
		private List<StandardActionId> m_ActiveStandardActionList;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public ctrlActionArea(IPACTwareGUIThreadInvoker guithreadinvoker)
		{
			InitializeComponent();

			// Initialize and both change handlers read InvokeRequired on this invoker, so it must
			// not be null.
			m_GUIThreadInvoker = guithreadinvoker;
			m_ActiveCustomActionList = new List<int>();
			m_ActiveStandardActionList = new List<Fdt.Dtm.Functions.StandardActionId>();
		}

		/// <summary>
		/// Disposes the component if requested by the calling instance.
		/// </summary>
		/// <param name="disposing">'True' if the instance is disposing, otherwise 'false'.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if( components != null )
					components.Dispose();
			}
			// Detaches from the action sources so their events no longer reach this control.
			UnregisterEvents();
			m_StandardActions = null;
			m_CustomActions = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialize the control.
		/// </summary>
		/// <param name="language">The language object to use.</param>
		/// <param name="standardActions">The section of the standard actions SAI does not require.</param>
		/// <param name="customActions">The section of the custom actions SAI does not require.</param>
		public void Initialize(clsLanguage language, IStandardActions standardActions, IApplicationSpecificActions customActions)
		{
			// Off the GUI thread the call re-enters itself through the invoker and returns, so the
			// steps below run only on the GUI thread.
			if (m_GUIThreadInvoker.InvokeRequired)
			{
				m_GUIThreadInvoker.Invoke(new MethodInvoker(delegate() { Initialize(language, standardActions, customActions);}));
				return;
			}
			
			// A null language keeps the current captions.
			if (language != null)
				this.SetLanguage(language);

			// Handlers are removed from the previous sources before they are replaced, so calling
			// Initialize again does not leave a second subscription.
			UnregisterEvents();
			m_StandardActions = standardActions;
			m_CustomActions = customActions;

			RegisterEvents();

			// On the first call both active lists are empty, so any offered action makes the sets
			// differ and CreateButtons runs; if nothing is offered, no buttons are built.
			UpdateOrCreateButtons();
		}

		/// <summary>
		/// Sets the new language.
		/// </summary>
		/// <param name="language">The language object that provides the translation.</param>
		public void SetLanguage(clsLanguage language)
		{
			// The string section is the control's Name, which InitializeComponent sets to
			// "ctrlActionArea".
			string sSection = this.Name;
			m_OkStr = language.GetString(sSection, "btOk", "&OK");
			m_CancelStr = language.GetString(sSection, "btCancel", "&Abbruch");
			m_ApplyStr = language.GetString(sSection, "btApply", "&Übernehmen");
			m_CloseStr = language.GetString(sSection, "btClose", "&Close");

			// Renames buttons already on the bar; Help has no case because it shows an image, and
			// custom buttons keep their action labels.
			foreach (Control ctrl in this.buttonBar.Controls)
			{
				if (ctrl.Tag is StandardButtonType)
				{
					switch ((StandardButtonType)ctrl.Tag)
					{
						case StandardButtonType.Ok:
							ctrl.Text = m_OkStr;
							break;
						case StandardButtonType.Apply:
							ctrl.Text = m_ApplyStr;
							break;
						case StandardButtonType.Cancel:
							ctrl.Text = m_CancelStr;
							break;
						case StandardButtonType.Close:
							ctrl.Text = m_CloseStr;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Compares two sequences as multisets, ignoring order but counting duplicates. For
		/// example, {1,2,2} against {2,1,2} is true. {1,2} against {1,2,2} is false because the
		/// second 2 drives its count to -1. {1} against an empty sequence is false because the
		/// count stays at 1.
		/// </summary>
		private static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
		{
			var cnt = new Dictionary<T, int>();
			foreach (T s in list1)
			{
				if (cnt.ContainsKey(s))
				{
					cnt[s]++;
				}
				else
				{
					cnt.Add(s, 1);
				}
			}
			foreach (T s in list2)
			{
				if (cnt.ContainsKey(s))
				{
					cnt[s]--;
				}
				else
				{
					return false;
				}
			}
			return cnt.Values.All(c => c == 0);
		}

		/// <summary>
		/// Chooses between a full rebuild and an in-place refresh of enabled states, by comparing
		/// the offered action IDs with those recorded at the last build.
		/// </summary>
		private void UpdateOrCreateButtons()
		{
			bool bChanged = false;
			FdtList<ApplicationSpecificActionItem> listItems = null;
			
			if (m_CustomActions != null)
				listItems = m_CustomActions.ApplicationSpecificActionItemSet;

			// An absent or empty custom set counts as a change only if custom buttons were built
			// last time.
			if (listItems == null || listItems.Count == 0)
			{
				bChanged = this.m_ActiveCustomActionList.Count > 0;
			}
			else
			{
				List<int> oActiveActionList = new List<int>();

				foreach (ApplicationSpecificActionItem oDesiredItem in listItems)
				{
					oActiveActionList.Add(oDesiredItem.ActionId);
				}

				bChanged = !ScrambledEquals(this.m_ActiveCustomActionList, oActiveActionList);
			}
			// The standard set is compared only when the custom set is unchanged, since one
			// difference is enough to rebuild.
			if (!bChanged)
			{
				if (m_StandardActions == null || m_StandardActions.ActionItemSet == null || m_StandardActions.ActionItemSet.Count == 0)
				{
					bChanged = this.m_ActiveStandardActionList.Count > 0;
				}
				else
				{
					List<StandardActionId> oActiveActionListSt = new List<StandardActionId>();

					foreach (StandardActionItem oDesiredItem in m_StandardActions.ActionItemSet)
					{
						oActiveActionListSt.Add(oDesiredItem.ActionId);
					}

					bChanged = !ScrambledEquals(this.m_ActiveStandardActionList, oActiveActionListSt);
				}
			}

			if (bChanged)
			{
				this.CreateButtons();
			}
			else
			{
				// Same IDs as before, so each custom button is found by its int Tag and takes the
				// item's Enabled; the first match ends the search.
				if (listItems != null)
				{
					foreach (ApplicationSpecificActionItem actionItem in listItems)
					{
						for (int i = 0; i < this.buttonBar.Controls.Count; i++)
						{
							if (this.buttonBar.Controls[i] is Button)
							{
								Button button = (Button)this.buttonBar.Controls[i];
								if (button.Tag is int)
								{
									if ((int)button.Tag == actionItem.ActionId)
									{
										button.Enabled = actionItem.Enabled;
										break;
									}
								}
							}
						}
					}
				}

				if (m_StandardActions != null && m_StandardActions.ActionItemSet != null)
				{
					// OK depends on both Apply and Close. Close's state is read first so the Apply
					// item's pass can combine them. If no Close item exists, no OK button exists
					// either.
					bool bCloseEnabled = true;
					foreach (StandardActionItem standardActionItem in m_StandardActions.ActionItemSet)
					{
						if (standardActionItem.ActionId == StandardActionId.Close)
							bCloseEnabled = standardActionItem.Enabled;
					}
					foreach (StandardActionItem standardActionItem in m_StandardActions.ActionItemSet)
					{
						// One action can drive two buttons: Close drives Close and Cancel,
						// ApplyConfiguration drives Apply and OK. Only the buttons actually on the
						// bar are matched.
						List<StandardButtonType> buttons = new List<StandardButtonType>();
						switch (standardActionItem.ActionId)
						{
							case StandardActionId.Help:
								buttons.Add(StandardButtonType.Help);
								break;
							case StandardActionId.Close:
								buttons.Add(StandardButtonType.Close);
								buttons.Add(StandardButtonType.Cancel);
								break;
							case StandardActionId.ApplyConfiguration:
								buttons.Add(StandardButtonType.Apply);
								buttons.Add(StandardButtonType.Ok);
								break;
						}
						for (int i = 0; i < this.buttonBar.Controls.Count; i++)
						{
							if (this.buttonBar.Controls[i] is Button)
							{
								Button button = (Button)this.buttonBar.Controls[i];
								if (button.Tag is StandardButtonType && buttons.Contains((StandardButtonType)button.Tag))
								{
									// OK applies and closes, so, as at creation, it is enabled
									// only while Apply and Close both are.
									button.Enabled = standardActionItem.Enabled &&
										((StandardButtonType)button.Tag != StandardButtonType.Ok || bCloseEnabled);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the bar from scratch and records the IDs it shows in the two active lists. The
		/// order is: custom buttons, a separator, OK, Cancel, Apply, Close, then Help at the right
		/// edge.
		/// </summary>
		private void CreateButtons()
		{
			int nNewPanelWidth = 0;
			int nLeft;
			int nStandardCount = 0;
			bool bHelpVisible = false;
			bool bCloseVisible = false;
			bool bApplyVisible = false;
			bool bOkVisible = false;
			bool bCancelVisible = false;
			StandardActionItem oApplyActionItem = null;
			StandardActionItem oCloseActionItem = null;
			int nTabIndex = 1;
			FdtList<ApplicationSpecificActionItem> listSpecificActionItems = null;

			// Clear active custom actions.
			m_ActiveCustomActionList.Clear();

			// Clear active standard actions.
			m_ActiveStandardActionList.Clear();

			if (m_CustomActions != null)
			{
				listSpecificActionItems = m_CustomActions.ApplicationSpecificActionItemSet;
			}

			if (listSpecificActionItems != null)
			{
				foreach (Fdt.Dtm.Functions.ApplicationSpecificActionItem actionItem in listSpecificActionItems)
				{
					// Each custom item reserves one slot, and a separator is added after them. For
					// example, two items give 2*108 + 30 = 246.
					nNewPanelWidth += CBUTTONWIDTH + CBUTTONDISTANCE;
				}
				if (nNewPanelWidth > 0)
				{
					nNewPanelWidth += CBUTTONSEPARATIONSPACEWIDTH;
				}
			}

			if (m_StandardActions != null && m_StandardActions.ActionItemSet != null)
			{
				foreach (StandardActionItem standardActionItem in m_StandardActions.ActionItemSet)
				{
					// Add action to active standard actions.
					m_ActiveStandardActionList.Add(standardActionItem.ActionId);

					switch (standardActionItem.ActionId)
					{
						case Fdt.Dtm.Functions.StandardActionId.Help:
							bHelpVisible = true;
							break;
						case Fdt.Dtm.Functions.StandardActionId.Close:
							nStandardCount++;
							bCloseVisible = true;
							oCloseActionItem = standardActionItem;
							break;
						case Fdt.Dtm.Functions.StandardActionId.ApplyConfiguration:
							nStandardCount++;
							bApplyVisible = true;
							oApplyActionItem = standardActionItem;
							break;
					}
				}
				// Continuing the example with Close, ApplyConfiguration and Help offered: 246 +
				// 2*108 = 462. Adding the extra OK slot gives 570, and the Help gap brings it to
				// 600.
				nNewPanelWidth += nStandardCount * (CBUTTONWIDTH+CBUTTONDISTANCE);
				// With both actions present, Close is shown as Cancel and OK is added, so the slot
				// count rises by one.
				if (bCloseVisible && bApplyVisible)
				{
					bCloseVisible = false;
					bCancelVisible = true;
					bOkVisible = true;
					nNewPanelWidth += CBUTTONWIDTH + CBUTTONDISTANCE;
				}
				if (bHelpVisible)
				{
					nNewPanelWidth += CBUTTONSEPARATIONSPACEWIDTH;
				}
			}

			SuspendLayout();
			buttonBar.SuspendLayout();

			// Old buttons are removed one at a time and disposed before the new set is added.
			while (this.buttonBar.Controls.Count > 0)
			{
				Control oControl = this.buttonBar.Controls[0];
				this.buttonBar.Controls.Remove(oControl);
				oControl.Dispose();
				oControl = null;
			}

			this.buttonBar.Controls.Clear();

			// Alle Buttons vor HELP sind wahlfrei platzierbar, die Hilfe-Taste steht zentriert am Ende der Liste
			buttonBar.SetDefaultWidth(nNewPanelWidth);

			// Buttons are laid out from the left, starting one gap in, each advancing nLeft by one
			// slot.
			nLeft = CBUTTONDISTANCE;
			// An empty custom set gets no separator, as it adds no width above.
			if (listSpecificActionItems != null && listSpecificActionItems.Count > 0)
			{
				foreach (Fdt.Dtm.Functions.ApplicationSpecificActionItem actionItem in listSpecificActionItems)
				{
					// Passing false wires the click to CustomButton_Click, which reads the int Tag
					// that SetButton stores below.
					Control button = this.CreateButton(nLeft, false, nTabIndex++);
					
					// Add to active custom actions.
					m_ActiveCustomActionList.Add(actionItem.ActionId);
					
					nLeft += CBUTTONWIDTH + CBUTTONDISTANCE;
					SetButton(button, actionItem.Label, actionItem.Enabled, actionItem.ActionId);
					this.buttonBar.Controls.Add(button);
				}
				{
					// The separator is a blank label taking the same width that was reserved for
					// it above.
					Control separator = this.CreateSeparator(nLeft);
					this.buttonBar.Controls.Add(separator);
					this.buttonBar.SetFixedControl(separator, true);
					nLeft += CBUTTONSEPARATIONSPACEWIDTH;
				}
			}
			// oApplyActionItem and oCloseActionItem are both set here, because bOkVisible is only
			// true when both actions were found.
			if (bOkVisible)
			{
				Control okButton = this.CreateButton(nLeft, true, nTabIndex++);
				nLeft += CBUTTONWIDTH + CBUTTONDISTANCE;
				SetButton(okButton, m_OkStr, oApplyActionItem.Enabled && oCloseActionItem.Enabled, StandardButtonType.Ok);
				this.buttonBar.Controls.Add(okButton);
			}
			if (bCancelVisible)
			{
				Control cancelButton = this.CreateButton(nLeft, true, nTabIndex++);
				nLeft += CBUTTONWIDTH + CBUTTONDISTANCE;
				SetButton(cancelButton, m_CancelStr, oCloseActionItem.Enabled, StandardButtonType.Cancel);
				this.buttonBar.Controls.Add(cancelButton);
			}
			if (bApplyVisible)
			{
				Control applyButton = this.CreateButton(nLeft, true, nTabIndex++);
				nLeft += CBUTTONWIDTH + CBUTTONDISTANCE;
				SetButton(applyButton, m_ApplyStr, oApplyActionItem.Enabled, StandardButtonType.Apply);
				this.buttonBar.Controls.Add(applyButton);
			}
			if (bCloseVisible)
			{
				Control closeButton = this.CreateButton(nLeft, true, nTabIndex++);
				nLeft += CBUTTONWIDTH + CBUTTONDISTANCE;
				SetButton(closeButton, m_CloseStr, oCloseActionItem.Enabled, StandardButtonType.Close);
				this.buttonBar.Controls.Add(closeButton);
			}
			if (bHelpVisible)
			{
				CreateHelpButton(nLeft, nTabIndex++);
			}
			buttonBar.ResumeLayout(true);
			ResumeLayout(true);
			// With no buttons at all, the whole control is hidden.
			this.Visible = this.buttonBar.Controls.Count > 0;
		}

		/// <summary>
		/// The tag written here is what the click handlers and the refresh logic later use to
		/// identify the button.
		/// </summary>
		private void SetButton(Control button, String text, bool enabled, Object tag)
		{
			button.Text = text;
			button.Enabled = enabled;
			button.Tag = tag;
		}

		private void RegisterEvents()
		{
			if (m_StandardActions != null)
			{
				m_StandardActions.StandardActionItemSetChanged += new StandardActionItemSetChangedHandler(StandardActions_StandardActionItemSetChanged);
			}
			if (m_CustomActions != null)
			{
                m_CustomActions.ApplicationSpecificActionItemSetChanged += new ApplicationSpecificActionHandler(CustomActions_ApplicationSpecificActionItemSetChanged);
			}		
		}

		private void UnregisterEvents()
		{
			if  (m_StandardActions != null)
			{
				m_StandardActions.StandardActionItemSetChanged -= new StandardActionItemSetChangedHandler(StandardActions_StandardActionItemSetChanged);
			}
			if (m_CustomActions != null)
			{
                m_CustomActions.ApplicationSpecificActionItemSetChanged -= new ApplicationSpecificActionHandler(CustomActions_ApplicationSpecificActionItemSetChanged);
			}
		}

		private Button CreateHelpButton(int left, int tabindex)
		{
			Button result = null;
			// The Help image is loaded from this control's resources under the name "Help".
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlActionArea));
			CommandButton helpButton = new CommandButton();

			try
			{
				helpButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
				helpButton.Cursor = System.Windows.Forms.Cursors.Hand;
				helpButton.Image = ((System.Drawing.Image)(resources.GetObject("Help")));
				helpButton.Name = "btHelp";
				helpButton.Size = new System.Drawing.Size(CBUTTONHEIGHT, CBUTTONHEIGHT);
				helpButton.TabIndex = tabindex;
				helpButton.TabStop = true;
				helpButton.Top = (this.Height -  helpButton.Height) / 2;
				// Placed CBUTTONDISTANCE from the right edge of this control, independent of the left
				// positions of the other buttons.
				helpButton.Left = (this.Width -  helpButton.Width) - CBUTTONDISTANCE;
				helpButton.Tag = StandardButtonType.Help;
				helpButton.Click += new System.EventHandler(StandardButton_Click);
				buttonBar.Controls.Add(helpButton);

				result = helpButton;
				// The bar now owns the button, so the reference is cleared; the finally block
				// disposes it only if a step above threw first.
				helpButton = null;

			}
			finally
			{
				if (helpButton != null)
					helpButton.Dispose();
			}

			return result;
		}

		/// <summary>
		/// Returns a positioned, wired button without adding it to the bar; the caller sets its
		/// text, state and Tag and adds it.
		/// </summary>
		private Button CreateButton(int left, bool isStandardButton, int tabindex)
		{
			Button result = null;
			CommandButton button = new CommandButton();
			try
			{		
				button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
				button.Size = new System.Drawing.Size(CBUTTONWIDTH, CBUTTONHEIGHT);
				button.Left = left;
				// The button is centred vertically. At the designer height of 30: (30 - 22) / 2 =
				// 4.
				button.Top = (this.Height -  button.Height) / 2;
				if (isStandardButton)
				{
					button.Click += new System.EventHandler(StandardButton_Click);
				}
				else
				{
					button.Click += new System.EventHandler(CustomButton_Click);
				}
				button.TabIndex = tabindex;
				button.TabStop = true;
				result = button;
				button = null;
			}
			finally
			{
				if (button != null)
					button.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Returns an empty borderless label that only reserves the gap between custom and standard
		/// buttons.
		/// </summary>
		private Control CreateSeparator(int left)
		{
			Control result = null;
			Label separator = new Label();
			try
			{
				separator.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
				separator.Size = new System.Drawing.Size(CBUTTONSEPARATIONSPACEWIDTH, CBUTTONHEIGHT);
				separator.Left = left;
				separator.BorderStyle = System.Windows.Forms.BorderStyle.None;
				separator.Text = "";
				result = separator;
				separator = null;
			}
			finally
			{
				if (separator != null)
					separator.Dispose();
			}
			return result;
		}

		/// <summary>
		/// The passed set is not used; UpdateOrCreateButtons reads the current set again from
		/// m_CustomActions.
		/// </summary>
		private void CustomActions_ApplicationSpecificActionItemSetChanged(FdtList<ApplicationSpecificActionItem> newActionItemSet)
		{
			try 
			{
				PWDebug.TraceIn();

				if (m_GUIThreadInvoker.InvokeRequired)
				{
					m_GUIThreadInvoker.Invoke(new ApplicationSpecificActionHandler(CustomActions_ApplicationSpecificActionItemSetChanged), new Object[] {newActionItemSet});
				}
				else
				{
					UpdateOrCreateButtons();
				}

				PWDebug.TraceOut();
			}
			catch (Exception ex) 
			{
				// Errors are shown to the user here rather than propagated back to the event's
				// source.
				PWDebug.ShowException(ex);
			}
		}

		private void StandardActions_StandardActionItemSetChanged(FdtList<StandardActionItem> newActionItemSet)
		{
			try 
			{
				PWDebug.TraceIn();

				if (m_GUIThreadInvoker.InvokeRequired)
				{
					// On another thread the handler re-invokes itself on the GUI thread with the
					// same argument.
					m_GUIThreadInvoker.Invoke(new StandardActionItemSetChangedHandler(StandardActions_StandardActionItemSetChanged), new Object[] {newActionItemSet});
				}
				else
				{
					UpdateOrCreateButtons();
				}

				PWDebug.TraceOut();
			}
			catch (Exception ex) 
			{
				PWDebug.ShowException(ex);
			}
		}

		private void CustomButton_Click(object sender, System.EventArgs e)
		{
			try 
			{
				PWDebug.TraceIn();

				if (m_CustomActions != null)
				{
					// Custom buttons carry their action ID as an int Tag, set in CreateButtons.
					int nActionId = (int)((Button)sender).Tag;

                    m_CustomActions.InvokeApplicationSpecificAction(nActionId);
				}

				PWDebug.TraceOut();
			}
			catch (Exception ex) 
			{
				PWDebug.ShowException(ex);
			}
		}

		private void StandardButton_Click(object sender, System.EventArgs e)
		{
			try 
			{
				PWDebug.TraceIn();

				// A click while another standard action is still running is dropped.
				if (!m_ActionActive)
				{
					if (m_StandardActions != null)
					{
						m_ActionActive = true;
						try
						{
							StandardButtonType type = (StandardButtonType)((Button)sender).Tag;
							switch (type)
							{
								case StandardButtonType.Apply:
									m_StandardActions.InvokeStandardAction(StandardActionId.ApplyConfiguration);
									break;
								// OK invokes the apply action first, then close, in that order.
								case StandardButtonType.Ok:
									m_StandardActions.InvokeStandardAction(StandardActionId.ApplyConfiguration);
									m_StandardActions.InvokeStandardAction(StandardActionId.Close);
									break;
								case StandardButtonType.Cancel:
									m_StandardActions.InvokeStandardAction(StandardActionId.Close);
									break;
								case StandardButtonType.Close:
									m_StandardActions.InvokeStandardAction(StandardActionId.Close);
									break;
								case StandardButtonType.Help:
									m_StandardActions.InvokeStandardAction(StandardActionId.Help);
									break;
							}
						}
						catch (Exception ex)
						{
							throw ex;
						}
						finally
						{
							// The flag is cleared in finally, so standard buttons keep working
							// after an action throws.
							m_ActionActive = false;
						}
					}
				}

				PWDebug.TraceOut();
			}
			catch (Exception ex) 
			{
				PWDebug.ShowException(ex);
			}
		}
	
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonBar = new PWUtil5.ButtonLibrary.ButtonBar();
            this.SuspendLayout();
            // 
            // buttonBar
            // 
            this.buttonBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonBar.Location = new System.Drawing.Point(0, 0);
            this.buttonBar.Name = "buttonBar";
            this.buttonBar.Size = new System.Drawing.Size(196, 30);
            this.buttonBar.TabIndex = 0;
            this.buttonBar.Text = "buttonBar1";
            this.buttonBar.UseMaxLeftOffset = false;
            // 
            // ctrlActionArea
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonBar);
            this.Name = "ctrlActionArea";
            this.Size = new System.Drawing.Size(196, 30);
            this.ResumeLayout(false);

		}
		#endregion
    }

}

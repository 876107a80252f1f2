/*
 * Shows the properties of a project node: DTM version info on the first tab, and creation date,
 * change date and an editable comment on the history tab. OnInitialized finds the catalogue object
 * and device object from the source node. If the source is a project node it uses that node;
 * otherwise it uses the node's first parent. It then builds the language helpers and fills the
 * fields with change tracking switched off. Typing in the comment box sets the node's change flag,
 * and OnUnload writes the comment text back to the node. Language switches rerun SetLanguage,
 * which relies on the helpers that OnInitialized creates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using PWDO_FDT.Classes;
using PWDO_FDT.Interfaces;

using PWID.Interfaces;

using PWUtil5;
using PWUtil5.Resources.Images;
using PWUtil5.WindowsLibrary.Controls;

namespace PWDO_FDT.Controls
{
	/// <summary>
	/// Summary description for ctrlProperties.
	/// </summary>
	public partial class ctrlProperties : ctrlPWBase
	{
		#region " Members "
		private IPACTwareProjectNode m_Source = null;

        private clsControlLanguageHelper m_Language = null;
        private clsLanguage m_MainLanguage = null;

        /// <summary>
        /// True while fields are filled from code, so that txtDesc_TextChanged does not mark the
        /// node as changed.
        /// </summary>
        private bool m_ChangeBlocked = false;
		#endregion

		#region " Contructor / Destructor "
		public ctrlProperties()
		{
			InitializeComponent();
		}
        #endregion

		#region " private Methoden "

		#region  
        /// <summary>
        /// Refreshes the control texts through the helper, then the version-info tab, then the
        /// window caption. The caption is looked up with the class name as section and key, falling
        /// back to "Eigenschaften". Before OnInitialized has run, m_Language and m_MainLanguage are
        /// null.
        /// </summary>
        private void SetLanguage()
        {
            string classname = this.GetType().Name;

            m_Language.Update();

            ctrlDTMVersionInfo.SetLanuguage();

            this.Wnd.BeginSetCaption(    clsGuid.GetGuid(), 
                                            m_MainLanguage.GetString(classname, classname, "Eigenschaften"));
        }
		#endregion

		#endregion
		#region " Eventhandler "

		#region "Eventhandler Base"

		#region OnInitialized

		protected override bool OnInitialized()
		{

			bool result = false;
			try 
			{
				PWDebug.TraceIn();
                if (base.OnInitialized())
				{
					IPACTwareCatalogueNode _catalogueObject = null;
					clsPWDO _PWDO = null;

                    m_Source = (IPACTwareProjectNode)base.Source;

                    IPACTwareProjectNode _parentNode = null;

                    // A clsProjectNode carries its own catalogue object; any other node takes it
                    // from Parents[0], and that parent is also handed to the version-info control.
                    if (m_Source is clsProjectNode)
                    {
                        _catalogueObject = m_Source.CatalogueObject;
                        _parentNode = m_Source;
                    }
                    else
                    {
                        _parentNode = m_Source.Parents[0];
                        _catalogueObject = _parentNode.CatalogueObject;
                    }

                    _PWDO = (clsPWDO)_catalogueObject.DeviceObject;

                    m_MainLanguage = _PWDO.PWMainLanguage;
                    m_Language = new clsControlLanguageHelper(m_MainLanguage, this);

                    this.Wnd.BeginSetCaption(clsGuid.GetGuid(),
                                                     _catalogueObject.Name + " Info");

                    // Setting txtDesc.Text below raises TextChanged, so tracking is blocked first.
                    m_ChangeBlocked = true;

                    txtCreationDate.Text = m_Source.CreationDate.ToString();
                    txtChangeDate.Text = m_Source.ChangeDate.ToString();
                    txtDesc.Text = m_Source.Comment;

                    // Every role ranked below allRights gets a read-only comment; a user with
                    // all rights may edit it.
                    if (_PWDO.PWBO.UserRole < emPWUserRole.allRights)
                    {
                        txtDesc.ReadOnly = true;
                        txtDesc.BackColor = this.BackColor;
                    }

					if (_catalogueObject != null) 
					{
                        ctrlDTMVersionInfo.SetDtmInfo(m_MainLanguage, _catalogueObject, _parentNode);

                        // Tracking is switched on again only after every field is filled, so from
                        // here on only user edits mark the node as changed.
                        m_ChangeBlocked = false;

                        SetLanguage();
                        result = true;
					}

				}
				PWDebug.TraceOut ();
			}
			catch (Exception e) 
			{
				PWDebug.ShowException(e);
			}
			return result;
		}
		#endregion

		#region OnUnload

		protected override bool OnUnload() 
		{
			bool result = false;
			try 
			{
				PWDebug.TraceIn();
                // If the base refuses to unload, the comment is not written back and the source
                // reference is kept.
                if (base.OnUnload())
				{
                    (m_Source as IPropertySupport).Comment = txtDesc.Text;
                    m_Source = null;
					result = true;
				}
				PWDebug.TraceOut ();
			}
			catch (Exception _e) 
			{
				PWDebug.ShowException(_e);
			}
			return result;
		}
		#endregion

		#region OnLanguage

		protected override void OnLanguage() 
		{
			try 
			{
				PWDebug.TraceIn();
                base.OnLanguage();
                // The main language is switched to the control's LCID first, so SetLanguage reads
                // its strings in the new language.
                m_MainLanguage.SetLanguageLcid(this.Language, false);

                SetLanguage();

				PWDebug.TraceOut ();
			}
			catch (Exception _e) 
			{
				PWDebug.ShowException(_e);
			}
		}
		#endregion

		#endregion "Eventhandler Base"

		#region "Eventhandler other"
        
        private void btClose_Click(object sender, EventArgs e)
        {

            try
            {
                PWDebug.TraceIn();

                // Closing only requests an unload from the window; the comment is saved later in
                // OnUnload.
                this.Wnd.BeginUnload(clsGuid.GetGuid());

                PWDebug.TraceOut();
            }
            catch (Exception _e)
            {
                PWDebug.ShowException(_e);
            }
        }

        private void txtDesc_TextChanged(object sender, System.EventArgs e)
        {
            if (!m_ChangeBlocked)
            {
               ((IPropertySupport)m_Source).SetChangeFlag();
            }
        }

		#endregion "Eventhandler other"

		#endregion

	}
}

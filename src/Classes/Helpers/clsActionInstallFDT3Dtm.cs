/*
 * Lets the user pick one or more FDT3 DTM package files and installs each one by running an
 * external installer program, then offers to rescan the device catalogue. DoStartAction sets the
 * Install state and calls StateMachine, which runs StateMachine_Install. That method shows the
 * file dialog, then a progress window whose callback DoInstallFDT3Dtms does the work. The callback
 * reports failure only through m_InstallException, so StateMachine_Install rethrows it after the
 * window ends and StateMachine maps it to Canceled or Error. OnStateChanged then completes the
 * shared AsyncResult with an empty string, with null, or with a user-cancel exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using PWID.Interfaces;
using PWUtil5;

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    ///  Implements PACTware Application action
    /// </summary> 
    public class clsActionInstallFDT3Dtm : clsPWBaseAction
    {
        /// <summary>
        /// Install starts at 1, and StateMachine acts only on Install.
        /// </summary>
        private enum enumFDT3InstallState
        {
            Install = 1,
            Done,
        }

        private enumFDT3InstallState m_State;

        private clsPWDO m_PWDO;

        /// <summary>
        /// Package files chosen in the dialog. The list is refilled on each install run and read by
        /// DoInstallFDT3Dtms.
        /// </summary>
        private List<string> m_FileList;

        /// <summary>
        /// Carries a failure out of the progress window callback to StateMachine_Install. Null
        /// means every package installed.
        /// </summary>
        private Exception m_InstallException;

        private AsyncResult<string> m_Result;
        /// <summary>
        ///  Constructor 
        /// </summary> 
        public clsActionInstallFDT3Dtm(IPACTwareUIKernel uikernel, clsPWDO pwdo, AsyncResult<string> result)
            : base(uikernel)
        {
            m_PWDO = pwdo;
            m_Result = result;
        }


        /// <summary>
        ///  Clean up action
        /// </summary> 
        protected override bool Dispose(bool disposing)
        {
            return base.Dispose(disposing);
        }


        /// <summary>
        ///  Trigger start of action
        /// </summary> 
        protected override void DoStartAction()
        {

            m_State = enumFDT3InstallState.Install;
            StateMachine();
        }


        /// <summary>
        ///  Process state changes: Finalize the asynchronous start action call
        /// </summary> 
        protected override void OnStateChanged(enumPWActionState state)
        {
            // Completes m_Result for each terminal state: Done with an empty string, Error with
            // null, and Canceled with a user-cancel exception.
            base.OnStateChanged(state);

            switch (state)
            {
                case enumPWActionState.Canceled:
                    m_Result.SetAsCompleted(new PWID.Exceptions.PACTwareExceptionUserCancel());
                    break;

                case enumPWActionState.Error:
                    m_Result.SetAsCompleted(null);
                    break;

                case enumPWActionState.Done:
                    m_Result.SetAsCompleted("");
                    break;
            }
        }

        /// <summary>
        /// Runs a program without a window and blocks until it exits, then returns its exit code.
        /// It waits in 100 ms slices and asks the optional cancel handler before each slice. If the
        /// handler sets Cancel, an OperationCanceledException leaves the method. Without a handler,
        /// as in the call below, the loop just waits.
        /// </summary>
        private static int SyncExecute(string file, string cmdline = null, CancelEventHandler cancelhandler = null)
        {
            int exitCode = 0;
            CancelEventArgs cancelArgs = new CancelEventArgs();

            using (Process p = new Process())
            {
                p.StartInfo.FileName = file;

                if (!String.IsNullOrEmpty(cmdline))
                    p.StartInfo.Arguments = cmdline;

                // Output and error are redirected and read away unseen, so the child cannot print
                // to a console window while CreateNoWindow is set, nor block on a full pipe.
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();

                do
                {
                    // The handler gets the process as sender and the same CancelEventArgs on every
                    // poll, so a Cancel set once stays set.
                    if (!p.HasExited && cancelhandler != null)
                    {
                        cancelhandler.Invoke(p, cancelArgs);

                        if (cancelArgs.Cancel)
                            throw new OperationCanceledException();
                    }
                }
                while (!p.WaitForExit(100));

                // Read only after WaitForExit has returned true, when the process has ended and
                // its exit code is available.
                exitCode = p.ExitCode;
            }

            return exitCode;
        }

        /// <summary>
        /// StateMachine
        /// </summary>
        private void StateMachine()
        {
            try
            {
                PWDebug.TraceIn();

                try
                {
                    // Only Install does any work; in every other state this call does nothing.
                    if (m_State == enumFDT3InstallState.Install)
                        StateMachine_Install();
                }
                catch (PWID.Exceptions.PACTwareExceptionUserCancel)
                {
                    // A user cancel, from an empty file selection or from the progress window,
                    // ends the action as Canceled with no error text.
                    SetState(enumPWActionState.Canceled);
                }
                catch (PWID.Exceptions.PACTwareExceptionUserMessage ex)
                {
                    // User-message exceptions carry text meant for display, so that text becomes
                    // the error text unchanged.
                    SetErrorText(ex.Message);
                    SetState(enumPWActionState.Error);
                }
                catch (Exception ex)
                {
                    SetErrorText("StateMachine failure: " + ex.Message);
                    SetState(enumPWActionState.Error);
                }

                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        private void StateMachine_Install()
        {
            m_InstallException = null;
            // Reset on each run so that files and failures from an earlier run are not carried
            // over.
            m_FileList = new List<string>();


            //show file open dialog
            //-----------------------------
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // Only .dtmpkg files are offered, under a localized filter label, and several can
                // be chosen at once.
                dlg.Filter = m_PWDO.GetLabel(clsConsts.CLABEL_INSTALLFDT3DTMFILEFILTER) + " (*.dtmpkg)|*.dtmpkg";
                dlg.FilterIndex = 1;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.RestoreDirectory = true;
                dlg.Multiselect = true;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    m_FileList.AddRange(dlg.FileNames);
                }
            }

            // Closing the dialog without choosing any files counts as a user cancel.
            if (m_FileList.Count == 0)
            {
                throw new PWID.Exceptions.PACTwareExceptionUserCancel();
            }



            //Start progress window
            //-----------------------------
            IAsyncResult progressResult = UIKernel.BeginShowProgressWindow(clsGuid.GetGuid(), m_PWDO, m_PWDO.GetLabel(clsConsts.CLABEL_INSTALLFDT3DTMPROGRESSTITLE), DoInstallFDT3Dtms);
            // DoInstallFDT3Dtms is passed as the work the progress window runs. A null result
            // means the window did not start, so nothing was installed.
            if (progressResult == null)
            {
                throw new Exception("Failed to show progress window");
            }
            // Waits on the progress window's result before m_InstallException is checked below.
            UIKernel.EndShowProgressWindow(progressResult);


            if (m_InstallException != null)
            {
                // Rethrown here so that the catches in StateMachine choose Canceled or Error by
                // the exception's type.
                throw m_InstallException;
            }


            SetState(enumPWActionState.Done);

        }


        /// <summary>
        /// Installs each file in m_FileList in order inside the progress window and catches every
        /// exception, storing it in m_InstallException for StateMachine_Install. The first failing
        /// package stops the loop, so packages installed before it stay installed. The progress
        /// window is unloaded at the end whether the loop succeeded or failed.
        /// </summary>
        private void DoInstallFDT3Dtms(object source, PWID.EventArgs.PACTwareEventWindowArgs e)
        {
            PWID.Interfaces.IPACTwareWindow1 iprogresswindow = null;

            try
            {
                float startValue = 0.0F;
                // Without event args there is no progress window, so progress updates and cancel
                // checks are skipped.
                if (e != null)
                {
                    iprogresswindow = (PWID.Interfaces.IPACTwareWindow1)e.Window;
                }

                // The installer and the source folder passed for package dependencies both sit
                // under the Fdt3 folder of the application path.
                var fdt3basePath = Path.Combine(UIKernel.SystemInformation.Path, "Fdt3");
                var installerPath = Path.Combine(fdt3basePath, "DtmInstaller", "PACTwareDtmInstaller.exe");

                foreach (var filename in m_FileList)
                {
                    if (iprogresswindow != null)
                    {
                        // Progress rises by an equal share for each file, so the third of four
                        // files shows 75 and the last one 100.
                        startValue += 100.0F / m_FileList.Count;
                        iprogresswindow.BeginProgress(startValue, "Install " + Path.GetFileNameWithoutExtension(filename));
                        // Cancellation is checked only before each file starts, so an installer
                        // that is already running always runs to its end.
                        if (iprogresswindow.ProgressCancellationToken.IsCancellationRequested)
                        {
                            throw new PWID.Exceptions.PACTwareExceptionUserCancel();
                        }
                    }

                    // The command line is the quoted package path, then -y, then -nugetsrc:
                    // followed by the quoted Fdt3 folder.
                    var arg = "\"" + filename + "\"" + " -y " + "-nugetsrc:\"" + fdt3basePath + "\"";

                    var exitCode = SyncExecute(installerPath, arg);

                    var errorMessage = "";
                    // Exit code 0 means success and leaves errorMessage empty. Each listed
                    // negative code maps to a fixed text, and any other code, such as 5, becomes
                    // "Unknown error (5).".
                    switch (exitCode)
                    {
                        case -1:
                            errorMessage = "No cmdline arguments are provided.";
                            break;
                        case -2:
                            errorMessage = "DTM package file or folder that contains DTM package file is not provided.";
                            break;
                        case -3:
                            errorMessage = "The provided path is neither an existing file nor an existing directory.";
                            break;
                        case -4:
                            errorMessage = "The provided path is a folder but it does not contain any .dtmpkg file to be processed.";
                            break;
                        case -5:
                            errorMessage = "Could not create the FDT3 DTM deployment path (\"C:\\ProgramData\\FDT3\" or \"C:\\ProgramData\\FDT3\\DTMs\").";
                            break;
                        case -6:
                            errorMessage = "Could not determine the DTMs deployment path (e.g. \"C:\\ProgramData\\FDT3\\DTMs<Vendor>.< DTM Name >.<Version>\").";
                            break;
                        case -7:
                            errorMessage = "The package is already installed.";
                            break;
                        case -8:
                            errorMessage = "Could not create the DTMs deployment path (e.g. \"C:\\ProgramData\\FDT3\\DTMs<Vendor>.<DTM Name>.<Version>\").";
                            break;
                        case -9:
                            errorMessage = "Could not find package manifest in DTM package.";
                            break;
                        case -10:
                            errorMessage = "Could not read the nuget package information that DTM package depends on.";
                            break;
                        case -11:
                            errorMessage = "Failed to install DTM package dependencies (nuget packages).";
                            break;
                        case -12:
                            errorMessage = "Failed to install DTM package itself.";
                            break;
                        case 0:
                            //success output;
                            break;
                        default:
                            errorMessage = "Unknown error (" + exitCode + ").";
                            break;

                    }

                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        // Throwing a user-message exception sends the text to the catch below,
                        // which shows it in a message box.
                        throw new PWID.Exceptions.PACTwareExceptionUserMessage("Failed to install dtm <" + Path.GetFileName(filename) + "> Error: " + errorMessage);
                    }

                    
                }

                string text = "";

                // The success message's %s1 becomes the file name for a single package, or a count
                // such as "3 DTMs" for three packages.
                if (m_FileList.Count == 1)
                {
                    text = Path.GetFileName(m_FileList[0]);
                }
                else
                {
                    text = m_FileList.Count.ToString() + " " + "DTMs";
                }


                // Answering Yes rescans the device catalogue synchronously. Any failure in the
                // rescan is only shown through PWDebug and does not fail the action.
                if (AsyncActionHelper.ShowMessageBox(UIKernel, UIKernel,
                    m_PWDO.GetLabel(clsConsts.CLABEL_INSTALLFDT3SUCCESSMSG).Replace("%s1", text),
                    m_PWDO.GetLabel(clsConsts.CLABEL_INSTALLFDT3DTMPROGRESSTITLE),
                     PWID.Enumerations.PACTwareEnumMessageTypes.PACTware_MB_YESNO_Question) == PWID.Enumerations.PACTwareEnumMessageReturn.PACTware_IDYES)
                {
                    try
                    {
                        // Rescanning needs IPACTwareAction2, and a kernel action without it is
                        // reported as an internal error.
                        var action = UIKernel.PACTwareKernel.Action as IPACTwareAction2;

                        if (action != null)
                        {
                            IAsyncResult result = action.BeginScanDeviceCatalogue(clsGuid.GetGuid());

                            if (result != null)
                            {
                                action.EndScanDeviceCatalogue(result);
                            }
                            else
                            {
                                throw new Exception("Internal error: BeginScanDeviceCatalogue returned null");
                            }
                        }
                        else
                        {
                            throw new Exception("Internal error: UIKernel.PACTwareKernel.Action does not support IPACTwareAction2");
                        }

                    }
                    catch (Exception ex)
                    {
                        PWDebug.ShowException(ex);
                    }
                }
            }
            catch (PWID.Exceptions.PACTwareExceptionUserCancel ex)
            {
                // No message; the action ends as cancelled.
                m_InstallException = ex;
            }
            catch (PWID.Exceptions.PACTwareExceptionUserMessage ex)
            {
                m_InstallException = ex;
                // The exception is stored first and then shown as an information box, so the
                // action still ends as Error with this text.
                AsyncActionHelper.ShowMessageBox(UIKernel, UIKernel,
                    ex.Message,
                    m_PWDO.GetLabel(clsConsts.CLABEL_INSTALLFDT3DTMPROGRESSTITLE),
                     PWID.Enumerations.PACTwareEnumMessageTypes.PACTware_MB_OK_Information);
            }
            catch (Exception ex)
            {
                // Any other exception is shown through PWDebug and later ends the action as Error
                // with the "StateMachine failure" text.
                m_InstallException = ex;
                PWDebug.ShowException(ex);
            }

            if (iprogresswindow != null)
            {
                // Closes the progress window after success and after every caught failure.
                iprogresswindow.BeginUnload(clsGuid.GetGuid());
            }
        }
    }

}

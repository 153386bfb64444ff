using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows.Forms;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.GUI
{
    /// <summary>
    /// Base of the application's forms: security check, record locks held by the form (released
    /// when it closes) and F1 help.
    /// </summary>
    public class VbecsBaseForm : Form
    {
        private readonly Guid _lockOwner = Guid.NewGuid();
        private readonly HelpProvider _helpProvider = new HelpProvider { HelpNamespace = "VBECS.chm" };
        private bool _hasLocked;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LockFunctions LockFunction { get; set; }

        public bool IsCurrentUserAuthorizedForFunction(FunctionCode functionCode)
        {
            return LogonUser.AuthorizedFunctions.Contains(functionCode);
        }

        /// <summary>
        /// Locks the records for this form. When another user holds one of them, the locks just
        /// taken are released, the user is told and false is returned.
        /// </summary>
        public bool SetLocks(Guid[] guids)
        {
            _hasLocked = true;
            var taken = new List<Guid>();
            foreach (var guid in guids)
            {
                var table = StoredProcedure.GetDataTable("dbo.spSetLock", new[]
                {
                    new SqlParameter("@lockedId", guid), new SqlParameter("@lockFunction", (int)LockFunction), new SqlParameter("@owner", _lockOwner)
                });
                if (!Convert.ToBoolean(table.Rows[0]["Locked"]))
                {
                    ReleaseLocks(taken.ToArray());
                    GuiMessenger.ShowMessageBox(this, StrRes.SysErrMsg.Common.RecordLocked());
                    return false;
                }
                taken.Add(guid);
            }
            return true;
        }

        public void ReleaseLocks(Guid[] guids)
        {
            foreach (var guid in guids)
                release(guid);
        }

        /// <summary>
        /// Shows the form; the parent keeps its locks. The flag is taken as callers pass it.
        /// </summary>
        public void ShowFromLockedParent(VbecsBaseForm parent, bool keepParentLocks = false)
        {
            Show();
        }

        public DialogResult ShowDialogFromLockedParent(VbecsBaseForm parent, bool keepParentLocks = true)
        {
            return ShowDialog(parent);
        }

        public void SetThisHelpFile(Control control, StringResourceItem helpTopic)
        {
            _helpProvider.SetHelpKeyword(control, helpTopic.ResString);
            _helpProvider.SetHelpNavigator(control, HelpNavigator.Topic);
            _helpProvider.SetShowHelp(control, true);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (_hasLocked)
                release(DBNull.Value);
            base.OnFormClosed(e);
        }

        private void release(object lockedId)
        {
            StoredProcedure.ExecuteNonQuery("dbo.spReleaseLock", new[] { new SqlParameter("@lockedId", lockedId), new SqlParameter("@owner", _lockOwner) });
        }
    }

    public static class GuiMessenger
    {
        public static DialogResult ShowMessageBox(StringResourceItem message)
        {
            return ShowMessageBox(null, message);
        }

        /// <summary>
        /// Shows the text with Yes/No for a confirmation, else OK, and the icon of its kind.
        /// </summary>
        public static DialogResult ShowMessageBox(IWin32Window owner, StringResourceItem message)
        {
            var icon = message.ResType == StringResourceType.Confirmation ? MessageBoxIcon.Question
                : message.ResType == StringResourceType.Warning ? MessageBoxIcon.Warning
                : message.ResType == StringResourceType.Error ? MessageBoxIcon.Error : MessageBoxIcon.Information;
            return MessageBox.Show(owner, message.ResString, message.Caption,
                message.ResType == StringResourceType.Confirmation ? MessageBoxButtons.YesNo : MessageBoxButtons.OK, icon);
        }
    }
}

/*
 * Lookup editor that shows empty text for no value and hides the column header, with SetDataSource
 * binding data and optional member names in one call.
 */
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Utility;
using System;

namespace qualelia.CaptureCAM.Controls.General
{
    [global::System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]  
    class LookUpEditEx : LookUpEdit
    {
        public LookUpEditEx()
        {
            Properties.NullText = string.Empty;
            Properties.ShowHeader = false;
        }

        public void SetDataSource(object dataSource)
        {
            SetDataSource(dataSource, null, null);
        }

        public void SetDataSource(object dataSource, string valueMember, string displayMember)
        {
            try
            {
                Properties.DataSource = dataSource;

                // Null or empty member names keep whatever ValueMember and DisplayMember were set
                // before.
                if (!string.IsNullOrEmpty(valueMember))
                {
                    Properties.ValueMember = valueMember;
                }

                if (!string.IsNullOrEmpty(displayMember))
                {
                    Properties.DisplayMember = displayMember;

                    // A display member replaces the dropdown columns with one column for that
                    // member.
                    Properties.Columns.Clear();
                    Properties.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo(displayMember));
                }
            }
            catch (Exception e)
            {
                // Errors go to Logging.HandleSilent and are not rethrown, so a failed binding
                // leaves the editor with whatever was set before the exception.
                Logging.HandleSilent(e, "LookUpEditEx SetDataSource");
            }
        }
    }
}

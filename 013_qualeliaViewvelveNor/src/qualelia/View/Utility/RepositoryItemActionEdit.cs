// A grid cell editor (qualelia.View.Utility) showing a value as text with one ellipsis button that
// opens the value's own editor; the text itself is not typed in. Written from its caller ControlRules.
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace qualelia.View.Utility
{
    public class RepositoryItemActionEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemActionEdit()
        {
            TextEditStyle = TextEditStyles.DisableTextEditor;
            Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
        }
    }
}

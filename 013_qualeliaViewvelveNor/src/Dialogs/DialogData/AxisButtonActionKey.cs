/*
 * Describes one selectable action as shown in the mapping UI: its enum value, the integer key id
 * derived from it, texts, image, optional parent id and display flags. Identity is the key id
 * alone, because Equals, GetHashCode and both operators compare only KeyId. As a result, two
 * instances built for the same action are interchangeable in collections and comparisons.
 * IsVisible is the only property that can change after construction.
 */
using System.Drawing;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// An action key and identifier primarly shown in the button mapping tab of the axis settings
    /// </summary>
    public class AxisButtonActionKey
    {
        public AxisButtonMappableActions ActionValue { get; private set; }
        public int KeyId { get; private set; }
        public string KeyDescr { get; private set; }
        public string Caption { get; private set; }
        public Image Image { get; private set; }
        public int? ParentKeyId { get; private set; }
        public bool IsSelectable { get; private set; }
        public bool IsVisible { get; set; }
        public bool CanBeReselectedInTree { get; private set; }
        
        public AxisButtonActionKey(AxisButtonMappableActions actionId, string caption, string keydescr, bool isSelectable, Image image, int? parentId, bool isVisible, bool canBeReselectedInTree)
        {
            ActionValue = actionId;
            // KeyId is the enum's integer value; for example, an action with value 28 gets KeyId
            // 28.
            KeyId = (int)actionId;
            Caption = caption;
            KeyDescr = keydescr;
            IsSelectable = isSelectable;
            Image = image;
            ParentKeyId = parentId;
            IsVisible = isVisible;
            CanBeReselectedInTree = canBeReselectedInTree;
        }

        public override string ToString()
        {
            // A null caption shows as empty text.
            return this.Caption ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            var actionKey = obj as AxisButtonActionKey;
            // Caption, image and flags are ignored; only KeyId decides equality.
            return actionKey != null && actionKey.KeyId == this.KeyId;
        }

        public override int GetHashCode()
        {
            // The hash is the KeyId itself, which keeps it consistent with Equals.
            return this.KeyId;
        }

        public static bool operator ==(AxisButtonActionKey key1, AxisButtonActionKey key2)
        {
            // Casting to object turns the null checks into reference comparisons; writing key1 ==
            // null directly would call this operator again and recurse.
            object key1obj = key1;
            object key2obj = key2;
            if (key1obj == null && key2obj == null)
            {
                return true;
            }
            else if (key1obj == null || key2obj == null)
            {
                return false;
            }
            return key1.KeyId == key2.KeyId;
        }

        public static bool operator !=(AxisButtonActionKey key1, AxisButtonActionKey key2)
        {
            return !(key1 == key2);
        }
    }
}

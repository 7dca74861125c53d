using System;
using System.Collections;
using System.Net;
using System.Windows.Forms;

namespace qualelia.OnvifLib
{
    public class ListViewItemComparerByIPAddress : IComparer
    {
        private int col;

        public ListViewItemComparerByIPAddress()
        {
            col = 0;
        }

        public ListViewItemComparerByIPAddress(int column)
        {
            col = column;
        }

        public int Compare(object x, object y)
        {
            // Any exception, such as a non-ListViewItem, a column past the sub-items or text that
            // does not parse, is swallowed and the pair is reported equal.
            try
            {
                IPAddress ipX = IPAddress.Parse((((ListViewItem)x).SubItems[col]).Text);
                IPAddress ipY = IPAddress.Parse((((ListViewItem)y).SubItems[col]).Text);
                if (ipX.Equals(ipY))
                {
                    return 0;
                }
                byte[] bytesX = ipX.GetAddressBytes();
                byte[] bytesY = ipY.GetAddressBytes();
                for (int i = 0; i < bytesX.Length; i++)
                {
                    if (bytesX[i] < bytesY[i])
                    {
                        return -1;
                    }
                    else if (bytesX[i] > bytesY[i])
                    {
                        return 1;
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}

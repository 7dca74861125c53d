/*
 * Parses an SDP connection value made of three space-separated fields: network type, address type
 * and address. Any other field count leaves all three empty and TTL 0.
 */
using System;

namespace qualelia.OnvifLib.Rtsp.Sdes
{
   class ConnectionData
   {
      private string networktype = string.Empty;
      private string addresstype = string.Empty;
      private string connectionaddress = string.Empty;
      private int ttl;
      private int numberofaddresses;
      
      public ConnectionData(string line)
      {
         string[] words = line.Split(new Char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
         if (words.Length == 3)
         {
            this.networktype = words[0];
            this.addresstype = words[1];
            this.connectionaddress = words[2];

            if (this.connectionaddress.Contains("/"))
            {
               string[] strArray = this.connectionaddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
               this.connectionaddress = strArray[0];
               int.TryParse(strArray[1], out this.ttl);
               if (strArray.Length > 2)
               {
                  int.TryParse(strArray[2], out this.numberofaddresses);
               }
            }
         }
      }

      public string NetworkType
      {
         get
         {
            return this.networktype;
         }
      }

      public string AddressType
      {
         get
         {
            return this.addresstype;
         }
      }

      public string ConnectionAddress
      {
         get
         {
            return this.connectionaddress;
         }
      }

      public int TTL
      {
         get
         {
            return this.ttl;
         }
      }
   }
}

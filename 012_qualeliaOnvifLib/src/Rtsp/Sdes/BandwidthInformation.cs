/*
 * Parses an SDP bandwidth value of the form modifier:value, so AS:512 gives modifier AS and value
 * 512. Anything not splitting into exactly two non-empty parts leaves an empty modifier and 0, and
 * a non-numeric value gives 0.
 */
using System;

namespace qualelia.OnvifLib.Rtsp.Sdes
{
   class BandwidthInformation
   {
      private string modifier = string.Empty;
      private int value;

      public BandwidthInformation(string line)
      {
         string[] words = line.Split(new Char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
         if (words.Length == 2)
         {
            this.modifier = words[0];
            int.TryParse(words[1], out this.value);
         }
      }
      
      public string Modifier
      {
         get
         {
            return modifier;
         }
      }

      public int Value
      {
         get
         {
            return value;
         }
      }
   }
}

/*
 * Exposes RTSPResponse to COM clients through a fixed GUID and ProgID with an auto-dual class
 * interface. The wrapped RTSPResponse is created once and reused by every CreateResponse call, and
 * the properties read its results. The enum matches the internal one by value and adds None as -1.
 */
using System;
using System.Runtime.InteropServices;
using AuthenticationScheme = qualelia.OnvifLib.Rtsp.RTSPResponse.AuthenticationScheme;

namespace qualelia.OnvifLib.Rtsp
{
 	[Guid("06DC40F8-9E2E-44EF-9329-05DB707473F8"), ProgId("RTSPlib.RTSPResponse"), ClassInterface(ClassInterfaceType.AutoDual)]
   public class RTSPResponseWrapper
   {
      public enum AuthenticationScheme
      {
         None = -1,
         Basic = 0,
         Digest, 
      }

      private RTSPResponse response = new RTSPResponse();

      /// <summary>
      /// Parse's return value is not passed on, so callers see only the properties.
      /// </summary>
      public void CreateResponse(string responsestring)
      {
         response.Parse(responsestring);
      }

      public bool IsOk
      {
         get
         {
            return response.OK;
         }
      }

      public bool AuthorizationRequired
      {
         get
         {
            return response.AuthorizationRequired;
         }
      }

      public string Realm
      {
         get
         {
            return response.Realm;
         }
      }

      public string Nonce
      {
         get
         {
            return response.Nonce;
         }
      }

      public AuthenticationScheme AuthScheme
      {
         get
         {
            return (AuthenticationScheme)response.AuthScheme;
         }
      }
   }
}

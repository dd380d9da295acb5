/*
 * Runs the client library end to end: it signs in with an e-mail and password, signs in again
 * through the auto-logon token, attaches a CSM rid to that session, then reads the profile,
 * uploads, fetches and deletes the avatar, and ends the session. Each step feeds the next, and the
 * session returned by AttachRidToSession carries every CSM call. The first failure stops the run
 * and reports the error code and message of the client that raised it.
 */
using System;
using System.IO;
using Dalnerix.SSO.Client;
using Dalnerix.SSO.Client.Communication.Responses.CSM;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions.CSM;

namespace Dalnerix.SSO.Example
{
    /// <summary>
    /// Signs in with SSOClient, works with the profile and avatar through CSMClient and prints
    /// each result. Usage: Example.exe e-mail password image-file
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: Example.exe <e-mail> <password> <image file>");
                // Exit code 2 marks wrong usage, 1 a failed call and 0 a full run.
                return 2;
            }

            string email = args[0];
            char[] password = args[1].ToCharArray();
            // The image is read before the try block, so a missing file ends the program with its
            // own exception instead of through the error report below.
            byte[] image = File.ReadAllBytes(args[2]);
            SSOClient sso = new SSOClient();
            CSMClient csm = new CSMClient();

            try
            {
                IAuthResult login = sso.Authenticate(email, password);
                Console.WriteLine("Authenticate: {0}", login);
                Console.WriteLine("AuthenticateLocally: {0}", sso.AuthenticateLocally(email, password, login.AutologonToken));

                string token = sso.PreAuthenticateFromToken(email, login.AutologonToken);
                Console.WriteLine("PreAuthenticateFromToken: {0}", token);
                IAuthResult fromToken = sso.AuthenticateFromToken(login.AutologonToken, token);
                Console.WriteLine("AuthenticateFromToken: {0}", fromToken);
                Console.WriteLine("GetRedirectionUrl: {0}", sso.GetRedirectionUrl(fromToken.SessionParameters, "https://app.example.com/"));

                string rid = csm.GetRid();
                Console.WriteLine("GetRid: {0}", rid);
                ISSOSessionParameters session = sso.AttachRidToSession(fromToken.SessionParameters, rid);
                Console.WriteLine("AttachRidToSession: tgt = {0}, rid = {1}", session.Tgt, session.Rid);
                IProfile profile = csm.GetProfile(session, rid);
                Console.WriteLine("GetProfile: {0}, {1}, {2}, {3}", profile.User.NameAndSurname, profile.User.Email, profile.User.Phone, profile.Group.Company);

                csm.SetAvatar(session, rid, image);
                Console.WriteLine("SetAvatar: OK");
                // 64 is one of the two sizes CSMClient accepts (32 and 64), and any other value is
                // rejected before a request is sent.
                IAvatar avatar = csm.GetAvatar(session, 64);
                Console.WriteLine("GetAvatar: {0} bytes, {1:u}", avatar.Data.Length, avatar.LastModified.ToUniversalTime());
                csm.DeleteAvatar(session, rid);
                Console.WriteLine("DeleteAvatar: OK");

                sso.KillSession(session);
                Console.WriteLine("KillSession: OK");
                return 0;
            }
            catch (Exception e)
            {
                // Only a CSMClientException selects the CSM client's record; every other
                // exception, whichever call raised it, is reported from the SSO client.
                bool fromCSM = e is CSMClientException;
                Console.Error.WriteLine("Error code: 0x{0:X8}", fromCSM ? csm.GetLastErrorCode() : sso.GetLastErrorCode());
                Console.Error.WriteLine("Error message: {0}", fromCSM ? csm.GetLastErrorMessage() : sso.GetLastErrorMessage());
                return 1;
            }
        }
    }
}

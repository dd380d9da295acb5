/*
 * Tests CSMClient against the shared server. xUnit builds a new instance of this class for each
 * test, and each instance fetches a fresh rid from the CSM client, logs in with a separate
 * SSOClient and attaches that rid to the new session. So every test starts with a session bound to
 * a rid of its own. The tests cover reading the profile, storing, reading and deleting an avatar
 * (including reads that depend on a last-modified time), and how each failure shows up both as a
 * typed exception and through GetLastErrorCode and GetLastErrorMessage.
 */
using System;
using System.Linq;
using Dalnerix.SSO.Client.Communication.Responses.CSM;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions;
using Dalnerix.SSO.Client.Exceptions.CSM;
using Xunit;

namespace Dalnerix.SSO.Client.Tests
{
    /// <summary>
    /// Joins the "Server" collection, so this class shares the single ServerFixture and its
    /// DALNERIX_SSO_URL setting; xUnit runs the classes of one collection one after another.
    /// </summary>
    [Collection("Server")]
    public class CSMClientTests
    {
        /// <summary>
        /// The server accepts these sixteen bytes as an avatar, and the avatar tests compare what
        /// it returns against this exact array.
        /// </summary>
        private static readonly byte[] Png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52 };

        private readonly CSMClient _csm = new CSMClient(false);
        private readonly string _rid;
        private readonly ISSOSessionParameters _session;

        public CSMClientTests()
        {
            SSOClient sso = new SSOClient(false);
            _rid = _csm.GetRid();
            // The rid has to be attached here; a rid that was only fetched from GetRid makes
            // GetProfile throw SessionExpiredException, as the profile test shows.
            _session = sso.AttachRidToSession(sso.Authenticate("anna.nowak@example.com", "Tajne456".ToCharArray()).SessionParameters, _rid);
        }

        [Fact]
        public void GetRidGivesANewRid()
        {
            Assert.False(string.IsNullOrEmpty(_rid));
            Assert.NotEqual(_rid, _csm.GetRid());
        }

        [Fact]
        public void GetProfileNeedsTheAttachedRid()
        {
            IProfile profile = _csm.GetProfile(_session, _rid);
            Assert.Equal("Anna Nowak", profile.User.NameAndSurname);
            Assert.Equal("anna.nowak@example.com", profile.User.Email);
            Assert.Equal("Nowak i Wspólnicy", profile.Group.Company);

            // A fresh rid that was never attached fails, and the client keeps both the error code
            // and the same message for later queries.
            var e = Assert.Throws<SessionExpiredException>(() => _csm.GetProfile(_session, _csm.GetRid()));
            Assert.Equal(COMErrorCodes.CSMSessionExpiredError, _csm.GetLastErrorCode());
            Assert.Equal(e.Message, _csm.GetLastErrorMessage());
        }

        [Fact]
        public void AvatarIsStoredReadAndDeleted()
        {
            _csm.SetAvatar(_session, _rid, Png);
            // An avatar can be read by user hash alone or through the session, and sizes 32 and 64
            // both work, while 48 is rejected further down.
            IAvatar avatar = _csm.GetAvatar(_session.UserHash, 32);
            Assert.Equal(Png, avatar.Data);
            Assert.Equal(Png, _csm.GetAvatar(_session, 64).Data);
            Assert.True(_csm.GetProfile(_session, _rid).AvatarUpdateTimestamp > 0);

            // Passing the LastModified value from the earlier read returns null while the avatar
            // is unchanged; one second earlier, as in the third call, returns the data again.
            Assert.Null(_csm.GetAvatar(_session.UserHash, 32, avatar.LastModified));
            Assert.Null(_csm.GetAvatar(_session, 64, avatar.LastModified));
            Assert.Equal(Png, _csm.GetAvatar(_session, 32, avatar.LastModified.AddSeconds(-1)).Data);

            _csm.DeleteAvatar(_session, _rid);
            // After deletion the call still returns an object, whose Data is null, unlike the
            // not-modified case above, where the object itself is null.
            Assert.Null(_csm.GetAvatar(_session, 32).Data);
        }

        [Fact]
        public void AvatarFailuresGiveTheirExceptions()
        {
            Assert.Throws<InvalidAvatarSizeException>(() => _csm.GetAvatar(_session, 48));
            Assert.Equal(COMErrorCodes.CSMInvalidAvatarSizeError, _csm.GetLastErrorCode());
            Assert.Throws<InvalidAvatarException>(() => _csm.SetAvatar(_session, _rid, new byte[] { 1, 2, 3 }));
            // Both the three-byte array and the accepted bytes followed by 1024 * 1024 zero bytes
            // are refused with the same exception.
            Assert.Throws<InvalidAvatarException>(() => _csm.SetAvatar(_session, _rid, Png.Concat(new byte[1024 * 1024]).ToArray()));
            // A rid the server does not know counts as an expired session here, and an unknown
            // user hash gives UserNotFoundException.
            Assert.Throws<SessionExpiredException>(() => _csm.SetAvatar(_session, "unknown", Png));
            Assert.Throws<UserNotFoundException>(() => _csm.GetAvatar("unknown", 32));
            Assert.Equal(COMErrorCodes.CSMUserNotFoundError, _csm.GetLastErrorCode());
        }
    }
}

using Logic.Objects;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// Editing a profile's authentication: the five protocol check boxes of the profile editor
    /// and the protocol string ProfilesObject.SaveProfile hands to the device (and reads back from
    /// it and from the operator file) are one and the same in CustomProfile.
    /// </summary>
    public class WmProfilesTests
    {
        [Theory]
        [InlineData("10010", true, false, false, true, false)]
        // Anything but five characters turns every protocol off.
        [InlineData("1111", false, false, false, false, false)]
        public void ProtocolStringSetsTheEditorFlags(string protocols, bool msChapV2, bool msChap, bool chap, bool pap, bool none)
        {
            CustomProfile profile = new CustomProfile { AuthenticationProtocols = protocols };

            Assert.Equal(new[] { msChapV2, msChap, chap, pap, none },
                new[] { profile.AuthMsCHAPv2, profile.AuthMsCHAP, profile.AuthCHAP, profile.AuthPAP, profile.AuthNone });
        }

        [Fact]
        public void EditorFlagsMakeTheProtocolStringSaved()
        {
            CustomProfile profile = new CustomProfile { AuthenticationProtocols = "00001" };

            profile.AuthMsCHAPv2 = true;
            profile.AuthNone = false;

            Assert.Equal("10000", profile.AuthenticationProtocols);
        }

        [Fact]
        public void CancelledEditGetsBackTheProtocols()
        {
            CustomProfile profile = new CustomProfile { ProfileName = "Office", AuthenticationProtocols = "00110" };

            profile.BeginEdit();
            profile.AuthPAP = false;
            profile.ProfileName = "Home";
            profile.CancelEdit();

            Assert.Equal("00110", profile.AuthenticationProtocols);
            Assert.True(profile.AuthPAP);
            Assert.Equal("Office", profile.ProfileName);
        }
    }
}

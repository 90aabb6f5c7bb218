/*
 * Checks PhoneNumberValidator on two numbers and VCardParser on vCard 2.1 and 3.0 text. ParseVCard
 * reports success through its ref flag and fills a PhoneBookPostObject.
 */
using Logic.Common;
using Logic.Objects;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// SMS jobs "type a receiver" (allowed phone-number characters) and "save a received vCard to
    /// the phone book".
    /// </summary>
    public class PhoneNumberAndVCardTests
    {
        [Theory]
        [InlineData("+46 70 123 45 67", true)]
        [InlineData("070-1234567", false)]
        public void PhoneNumberCharacters(string number, bool allowed)
        {
            // The number written with a plus and spaces passes; the hyphenated one is refused.
            Assert.Equal(allowed, PhoneNumberValidator.AllowedPhoneNumberCharacter(number));
        }

        [Fact]
        public void VCard21GivesNameAndNumbersByType()
        {
            string card = "BEGIN:VCARD\nVERSION:2.1\nN:Smith;John\nTEL;CELL:+4670111\nTEL;HOME:+468222\nTEL;WORK:+468333\nEND:VCARD\n";
            bool ok = false;

            Assert.True(VCardParser.IsVCard(card));
            PhoneBookPostObject post = VCardParser.ParseVCard(card, ref ok);

            Assert.True(ok);
            // N holds family;given, and the name comes out given name first.
            Assert.Equal("John Smith", post.Name);
            Assert.Equal("+4670111", post.MobileNumber);
            Assert.Equal("+468222", post.HomeNumber);
            Assert.Equal("+468333", post.WorkNumber);
        }

        [Fact]
        public void VCard30TypesAndQuotedPrintableName()
        {
            string card = "BEGIN:VCARD\nVERSION:3.0\nFN;ENCODING=QUOTED-PRINTABLE:J=F6rg\nTEL;TYPE=CELL,VOICE:0701\nEND:VCARD\n";
            bool ok = false;

            PhoneBookPostObject post = VCardParser.ParseVCard(card, ref ok);

            Assert.True(ok);
            // =F6 is quoted-printable for the byte 0xF6, read as ö. A TYPE list that contains CELL
            // still fills the mobile number.
            Assert.Equal("J\u00f6rg", post.Name);
            Assert.Equal("0701", post.MobileNumber);
        }

        [Fact]
        public void TextThatIsNoVCardIsRefused()
        {
            bool ok = true;
            // Text without END:VCARD is not a vCard. ok starts true, so the false after parsing
            // plain text must come from ParseVCard.
            Assert.False(VCardParser.IsVCard("BEGIN:VCARD\nVERSION:2.1\n"));
            VCardParser.ParseVCard("hello\nworld\n", ref ok);
            Assert.False(ok);
        }
    }
}

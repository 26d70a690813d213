/*
 * Checks two SmartButtonsCommon helpers: that scripts survive a round trip through both the string
 * and the byte forms of compression, and which share-key strings pass validation.
 */
using SmartButtonsCommon;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part011
{
    public class SmartButtonsCommonTests
    {
        [Fact]
        public void CompressedScriptDecompressesToTheSameText()
        {
            string script = "<SmartButton Name=\"Sell\"><RunCommand>0AA1Y</RunCommand></SmartButton>";

            string compressed = CompressStringHelper.Compress(script);

            Assert.NotEqual(script, compressed);
            Assert.Equal(script, CompressStringHelper.Decompress(compressed));
            Assert.Equal(script, CompressStringHelper.DecompressBytes(CompressStringHelper.CompressToBytes(script)));
            // A script of only whitespace is expected to compress to an empty string rather than
            // to encoded text.
            Assert.Equal(string.Empty, CompressStringHelper.Compress("  "));
        }

        /// <summary>
        /// The rows show that an empty key passes and that a GUID passes both hyphenated and in
        /// braces without hyphens, while free text and a GUID one hex digit short fail.
        /// </summary>
        [Theory]
        [InlineData("0f8fad5b-d9cb-469f-a165-70867728950e", true)]
        [InlineData("{0F8FAD5BD9CB469FA16570867728950E}", true)]
        [InlineData("", true)]
        [InlineData("not-a-share-key", false)]
        [InlineData("0f8fad5b-d9cb-469f-a165-70867728950", false)]
        public void ShareKeyMustBeAGuidOrEmpty(string key, bool valid)
        {
            Assert.Equal(valid, CommonHelper.ValidateSecurityKey(key));
        }
    }
}

/*
 * Checks that Encrypt.Encripta hides the text and round-trips through Desencripta, and that input
 * it cannot read gives null instead of throwing.
 */
using BrideLio.Portable;
using Xunit;

namespace BrideLio.Tests.DataLayer
{
    // The password cipher the app and the service share (Encrypt over SecurityController).
    public class EncryptTests
    {
        [Fact]
        public void EncryptedTextDecryptsBackAndDiffersEachTime()
        {
            var uno = Encrypt.Encripta("Bride2024!");
            var dos = Encrypt.Encripta("Bride2024!");

            Assert.DoesNotContain("Bride2024!", uno);
            // Two encryptions of the same text differ, so ciphertexts cannot be compared with each
            // other; only decrypted text can.
            Assert.NotEqual(uno, dos);
            Assert.Equal("Bride2024!", Encrypt.Desencripta(uno));
            Assert.Equal("Bride2024!", Encrypt.Desencripta(dos));
        }

        [Fact]
        public void TextItCannotReadGivesNull()
        {
            var cifrado = Encrypt.Encripta("Bride2024!");
            // Swapping the first character between A and B keeps the text valid base64 but alters
            // the data.
            var alterado = (cifrado[0] == 'A' ? "B" : "A") + cifrado.Substring(1);

            Assert.Null(Encrypt.Desencripta("no es base64 %"));
            Assert.Null(Encrypt.Desencripta(alterado));
            Assert.Null(Encrypt.Desencripta(null));
        }
    }
}

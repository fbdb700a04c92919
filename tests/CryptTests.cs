/*
 * Checks that Crypt.EnCrypt gives a fixed Base64 string for "hello" and that Decrypt restores a
 * multi-block mixed-language text.
 */
using Xunit;

public class CryptTests
{
    [Fact]
    public void EnCrypt_IsAes128CbcBase64_AndDecryptGivesTheTextBack()
    {
        Assert.Equal("rzgJ8Yq/Sj8ZWVIKaLRYIQ==", Crypt.EnCrypt("hello"));
        string text = "재화 상품 구매 영수증 - several AES blocks long, 한글 포함";
        Assert.Equal(text, Crypt.Decrypt(Crypt.EnCrypt(text)));
    }
}

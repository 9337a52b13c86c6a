/*
 * AES key sizes; each value is the key length in bytes, so 16 means 128 bits.
 */
namespace QUALETRO.Types
{
	public enum AES
	{
		NoAES = 0,
		AES128 = 16,
		AES192 = 24,
		AES256 = 32
	}
}

/*
 * Names four symmetric ciphers as enum values numbered one through four.
 */
using System.Security.Cryptography;

namespace Encrypt
{
	public enum EncryptionAlgorithm
	{ 
		Des = 1, 
		Rc2, 
		Rijndael, 
		TripleDes 
	}
}

/*
 * Encrypts a byte array with DES, RC2, Rijndael or Triple DES, chosen by the enum given to the
 * constructor. It uses the caller's key and the IV held in the public IV field.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Encrypt
{
	/// <summary>
	/// 以 EncryptionAlgorithm 選定的對稱演算法加密資料。
	/// </summary>
	public class Encryptor
	{
		private EncryptionAlgorithm algorithmID;
		public byte[] IV;

		public Encryptor(EncryptionAlgorithm algId)
		{
			algorithmID = algId;
		}

		public byte[] Encrypt(byte[] bytesData, byte[] bytesKey)
		{
			using (SymmetricAlgorithm algorithm = CreateAlgorithm())
			using (MemoryStream memStreamEncryptedData = new MemoryStream())
			{
				// Setting a key whose length the chosen algorithm does not accept throws a
				// CryptographicException.
				algorithm.Key = bytesKey;
				// A null IV is filled from the algorithm's generated one and kept, so later calls
				// reuse it and the caller can read it back to decrypt.
				if (IV == null)
					IV = algorithm.IV;
				else
					algorithm.IV = IV;
				using (CryptoStream encStream = new CryptoStream(memStreamEncryptedData, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
				{
					encStream.Write(bytesData, 0, bytesData.Length);
					// Writes the padded last block; without it the output would lack its final
					// block.
					encStream.FlushFinalBlock();
				}
				return memStreamEncryptedData.ToArray();
			}
		}

		private SymmetricAlgorithm CreateAlgorithm()
		{
			switch (algorithmID)
			{
				case EncryptionAlgorithm.Des: return DES.Create();
				case EncryptionAlgorithm.Rc2: return RC2.Create();
				case EncryptionAlgorithm.Rijndael: return Rijndael.Create();
				case EncryptionAlgorithm.TripleDes: return TripleDES.Create();
				// Any other enum value ends up here.
				default: throw new CryptographicException("Algorithm ID '" + algorithmID + "' not supported.");
			}
		}
	}
}

/*
 * Holds branding and installation defaults that are edited through a property grid, with Signature
 * and PublicKey hidden from browsing. Sign hashes the five text fields with SHA1 and stores an RSA
 * PKCS#1 signature together with the signer's public key. ValidateSignature recomputes the same
 * hash, checks it against that stored key, and throws on mismatch. Sign must run after the final
 * field values are set, since any later edit to a hashed field makes validation fail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using TaskWizard;

namespace CommonInstall
{
	public class OEMInfo : TaskSettings
	{
		private string copyright = "Copyright (C) AlraVia 2012.  All rights reserved.";
		private string defaultProductFolder = "WelleTec";
		private string defaultProgramGroup = "AlraVia";
		private string productName = "WelleTec Product Suite";
		private string productNameShort = "WelleTec";
		private string publicKey = String.Empty;
		private byte[] signature = new byte[] {};

		[Category("General"), Description("The copyright notice.")]
		public string Copyright
		{
			get { return copyright; }
			set { copyright = value; }
		}

		[Category("General"), Description("The complete product name.")]
		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}

		[Category("General"), Description("The short product name.")]
		public string ProductNameShort
		{
			get { return productNameShort; }
			set { productNameShort = value; }
		}

		[Category("Installation"), Description("The default folder where the product is installed.")]
		public string DefaultProductFolder
		{
			get { return defaultProductFolder; }
			set { defaultProductFolder = value; }
		}

		[Category("Installation"), Description("The default program group where shortcuts are created.")]
		public string DefaultProgramGroup
		{
			get { return defaultProgramGroup; }
			set { defaultProgramGroup = value; }
		}

		[Browsable(false)]
		public byte[] Signature
		{
			get { return signature; }
			set { signature = value; }
		}

		[Browsable(false)]
		public string PublicKey
		{
			get { return publicKey; }
			set { publicKey = value; }
		}

		/// <summary>
		/// The provider must hold a private key, because CreateSignature needs one.
		/// </summary>
		public void Sign(RSACryptoServiceProvider csp)
		{
			RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(csp);
			formatter.SetHashAlgorithm("SHA1");

			byte[] hash = ComputeHash();
			signature = formatter.CreateSignature(hash);

			// Pass false so only the public key is exported.
			publicKey = csp.ToXmlString(false);
		}

		public void ValidateSignature()
		{
			// A fresh provider is loaded from the stored public key XML.
			RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
			csp.FromXmlString(publicKey);

			RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(csp);
			deformatter.SetHashAlgorithm("SHA1");

			if (deformatter.VerifySignature(ComputeHash(), signature) == false)
			{
				throw new Exception("Digital signature is not valid.");
			}
		}

		private byte[] ComputeHash()
		{
			List<byte> bytes = new List<byte>();
			bytes.AddRange(new ASCIIEncoding().GetBytes(copyright));
			bytes.AddRange(new ASCIIEncoding().GetBytes(productName));
			bytes.AddRange(new ASCIIEncoding().GetBytes(productNameShort));
			bytes.AddRange(new ASCIIEncoding().GetBytes(defaultProductFolder));
			bytes.AddRange(new ASCIIEncoding().GetBytes(defaultProgramGroup));
			byte[] buffer = new byte[bytes.Count];
			bytes.CopyTo(buffer);

			SHA1CryptoServiceProvider provder = new SHA1CryptoServiceProvider();
			return provder.ComputeHash(buffer);
		}
	}
}

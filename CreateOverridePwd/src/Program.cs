/*
 * Hashes the single command-line password as UTF-16 bytes with SHA-1 and stores the lowercase hex
 * digest as a string value under a machine-wide registry key. It returns exit code 1 for a wrong
 * argument count, 2 when no key handle is obtained, 3 when writing throws, and 0 on success.
 */
namespace CreateOverridePwd
{
	using Microsoft.Win32;
	using System;
	using System.Security.Cryptography;
	using System.Text;

	class Program
	{
		static int Main(string[] args)
		{
			RegistryKey rk = null;
			int rv = 0;
			if (args.Length != 1)
			{
				Console.WriteLine("Invalid args. Usage: CreateOverridePwd <cleartext password>");
				return 1;
			}

			String password = args[0];

			// Encode the password as UTF-16.
			Encoder encoder = Encoding.Unicode.GetEncoder();
			// Two bytes per char fits UTF-16 exactly, since each surrogate half counts as one
			// char.
			byte[] unicode = new byte[password.Length * 2];
			encoder.GetBytes(password.ToCharArray(), 0, password.Length, unicode, 0, true);

			// Hash it
			SHA1 sha = new SHA1CryptoServiceProvider();
			byte[] result = sha.ComputeHash(unicode);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < result.Length; i++)
			{ sb.Append(result[i].ToString("X2")); }

			// The 20-byte digest becomes 40 hex characters, for example "0A" becomes "0a".
			password = sb.ToString().ToLower();

			// Store it
			try
			{
				// This opens the key writable. A null result means the key is absent, so it gets
				// created.
				rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IxmeRix\\AuthAnvilLogon", true);
				if (rk == null)
				{
					rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\IxmeRix\\AuthAnvilLogon", RegistryKeyPermissionCheck.ReadWriteSubTree);
					if (rk == null)
					{
						Console.WriteLine("Cannot get a handle to the hashed password registry key. Aborting");
						return 2;
					}
				}

				rk.SetValue("OverridePwd", password);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception thrown while trying to write hashed password: " + e.Message);
				rv = 3;
			}
			finally
			{
				if (rk != null)
				{ rk.Close(); }
			}
			return rv;
		}
	}
}

/*
 * Hashes strings, mostly as a 32-character lowercase hex MD5 of the UTF-8 text.
 * GenerateFastUniqueHash chooses its method from three plugin manager parameters, which are cached
 * in static fields on first use. The choices are plain MD5, MD5 of a suffixed text, a Base64 XOR
 * fold, or MD5 of a looked-up parameter.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class FastHash : MonoBehaviour
{
	static string updateVersionBelow1913;
    static string updateVersionBelow14;
    static string useUdidToHash;
		static int hashCount = 32;

	public static string GenerateFastUniqueHash(string text)
	{
        if (!PluginManager.IsPluginManagerReady)
        {
	        return Md5Sum(text);
        }

	    // A null result stays null, so that parameter is fetched again on the next call.
	    if (updateVersionBelow1913 == null)
	    {
	    	updateVersionBelow1913 = PluginManager.GetLocalParameter("USE_ID_FOR_VENDOR");
	    }

        if (updateVersionBelow14 == null)
	    {
	    	updateVersionBelow14 = PluginManager.GetLocalParameter("UPDATE_VERSION_BELOW_1_4");
	    }

        if (useUdidToHash == null)
	    {
	    	useUdidToHash = PluginManager.GetLocalParameter("USE_UDID_TO_HASH");
        }

        // Only the exact string "FALSE" takes this branch. Any other value falls through to the
        // per-text parameter lookup.
        if (updateVersionBelow1913 == "FALSE")
        {
            if (updateVersionBelow14 == "TRUE")
            {
		        return UniqueFastHash(text);
            }

            if (useUdidToHash == "TRUE")
            {
                text = text + "ABBA";
            }

            return Md5Sum(text);

        }

        // The text itself is used as a parameter name. Any result other than String.Empty is
        // hashed in place of the text.
        string deviceIdParameter = PluginManager.GetLocalParameter(text);

        if (deviceIdParameter != String.Empty)
        {
	        return Md5Sum(deviceIdParameter);
        }

	    return Md5Sum(text);
    }

    public static string GenerateFastHash(string text)
    {
            return Md5Sum(text);
    }

	private static Byte[] GetBytes(String str)
    {
      // Copies the raw char data, two bytes per character, so a four-character key gives eight
      // bytes.
      Byte[] bytes = new Byte[str.Length * sizeof(Char)];
      Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
      return bytes;
    }


	private static string UniqueFastHash(string text)
	{
		String initKey = "ABBA";
		Byte[] initKeyBytes = GetBytes(initKey);

		Byte[] textBytes = GetBytes(text);

        // Runs over the longer of the two byte arrays and wraps the shorter one. For example, a
        // 20-character text gives 40 bytes: iterations 0-31 write output bytes 0-31, then
        // iterations 32-39 XOR again into bytes 0-7. Positions never reached stay zero.
        int resultBytesLength = initKeyBytes.Length <= textBytes.Length ? textBytes.Length : initKeyBytes.Length;

        int index1 = 0;
        int index2 = 0;
        int index3 = 0;


		Byte[] resultBytes = new Byte[hashCount];

		for (int i = 0; i != resultBytesLength; ++i)
		{
            if (index1 >= initKeyBytes.Length)
            {
                index1 = 0;
            }

            if (index2 >= textBytes.Length)
            {
                index2 = 0;
            }


            if (index3 >= hashCount)
            {
                index3 = 0;
            }

            if (i < hashCount)
            {

				resultBytes[index3] = (Byte) (initKeyBytes[index1] ^ textBytes[index2]);
            }
            else
            {
                resultBytes[index3] ^= (Byte) (initKeyBytes[index1] ^ textBytes[index2]);
            }

			index1++;
			index2++;
			index3++;
		}

		return System.Convert.ToBase64String(resultBytes);
	}

	public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash calculation
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        // MD5 gives 16 bytes, so the string already has 32 hex characters and this padding changes
        // nothing.
        return hashString.PadLeft(32, '0');

    }
}

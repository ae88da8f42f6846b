using System;
using System.Globalization;

namespace TALNETRO
{
	public enum ENCRYPTTYPE
	{
		INT,
		FLOAT
	}

	/// <summary>
	/// A game value held encrypted in memory under keys made for this instance. EncryptedVariable
	/// takes and gives the plain text; an unset value reads as 0.
	/// </summary>
	public class EncryptedGameVariable
	{
		private ENCRYPTTYPE _type;
		private string _key = Guid.NewGuid().ToString();
		private string _salt = Guid.NewGuid().ToString();
		private string _value = string.Empty;

		public EncryptedGameVariable(ENCRYPTTYPE type)
		{
			_type = type;
		}

		public string EncryptedVariable
		{
			get
			{
				return Encryption.Decrypt(_key, _salt, _value);
			}
			set
			{
				_value = Encryption.Encrypt(_key, _salt, value);
			}
		}

		/// <summary>
		/// A FLOAT variable reads as its value cut to a whole number.
		/// </summary>
		public int GetDecryptedInt
		{
			get
			{
				if (_type == ENCRYPTTYPE.FLOAT)
				{
					return (int)GetDecryptedFloat;
				}
				int result;
				int.TryParse(EncryptedVariable, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
				return result;
			}
		}

		public float GetDecryptedFloat
		{
			get
			{
				float result;
				float.TryParse(EncryptedVariable, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
				return result;
			}
		}
	}
}

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// State of a device with ucCtrl ConfigIf support
	/// </summary>
	public enum ElementState : ushort
		{
		/// <summary>
		/// No state
		/// </summary>
		None,

		/// <summary>
		/// Debug mode active
		/// </summary>
		Debug,

		/// <summary>
		/// Just information
		/// </summary>
		Info,

		/// <summary>
		/// Notice message
		/// </summary>
		Notice,

		/// <summary>
		/// Warning message
		/// </summary>
		Warn,

		/// <summary>
		/// Error message
		/// </summary>
		Err,

		/// <summary>
		/// Critical error message
		/// </summary>
		Critical,

		/// <summary>
		/// Alert message
		/// </summary>
		Alert,

		/// <summary>
		/// Emergency message
		/// </summary>
		Emergency,

		/// <summary>
		/// Not active
		/// </summary>
		NotActive,

		/// <summary>
		/// Disabled
		/// </summary>
		Disabled,

		/// <summary>
		/// Record mode
		/// </summary>
		Recorded,

		/// <summary>
		/// for character 'A':
		/// </summary>
		A = 0x8000,

		/// <summary>
		/// for character 'B':
		/// </summary>
		B = 0x8001,

		/// <summary>
		/// for character 'C':
		/// </summary>
		C = 0x8002,

		/// <summary>
		/// for character 'D':
		/// </summary>
		D = 0x8003,

		/// <summary>
		/// for character 'E':
		/// </summary>
		E = 0x8004,

		/// <summary>
		/// for character 'F':
		/// </summary>
		F = 0x8005,

		/// <summary>
		/// for character 'G':
		/// </summary>
		G = 0x8006,

		/// <summary>
		/// for character 'H':
		/// </summary>
		H = 0x8007,

		/// <summary>
		/// for character 'I':
		/// </summary>
		I = 0x8008,

		/// <summary>
		/// for character 'J':
		/// </summary>
		J = 0x8009,

		/// <summary>
		/// for character 'K':
		/// </summary>
		K = 0x800A,

		/// <summary>
		/// for character 'L':
		/// </summary>
		L = 0x800B,

		/// <summary>
		/// for character 'M':
		/// </summary>
		M = 0x800C,

		/// <summary>
		/// for character 'N':
		/// </summary>
		N = 0x800D,

		/// <summary>
		/// for character 'O':
		/// </summary>
		O = 0x800E,

		/// <summary>
		/// for character 'P':
		/// </summary>
		P = 0x800F,

		/// <summary>
		/// for character 'Q':
		/// </summary>
		Q = 0x8011,

		/// <summary>
		/// for character 'R':
		/// </summary>
		R = 0x8012,

		/// <summary>
		/// for character 'S':
		/// </summary>
		S = 0x8013,

		/// <summary>
		/// for character 'T':
		/// </summary>
		T = 0x8014,

		/// <summary>
		/// for character 'U':
		/// </summary>
		U = 0x8015,

		/// <summary>
		/// for character 'V':
		/// </summary>
		V = 0x8016,

		/// <summary>
		/// for character 'W':
		/// </summary>
		W = 0x8017,

		/// <summary>
		/// for character 'X':
		/// </summary>
		X = 0x8018,

		/// <summary>
		/// for character 'Y':
		/// </summary>
		Y = 0x8019,

		/// <summary>
		/// for character 'Z':
		/// </summary>
		Z = 0x801A,

		/// <summary>
		/// for character '0':
		/// </summary>
		_0 = 0xC000,

		/// <summary>
		/// for character '1':
		/// </summary>
		_1 = 0xC001,

		/// <summary>
		/// for character '2':
		/// </summary>
		_2 = 0xC002,

		/// <summary>
		/// for character '3':
		/// </summary>
		_3 = 0xC003,

		/// <summary>
		/// for character '4':
		/// </summary>
		_4 = 0xC004,

		/// <summary>
		/// for character '5':
		/// </summary>
		_5 = 0xC005,

		/// <summary>
		/// for character '6':
		/// </summary>
		_6 = 0xC006,

		/// <summary>
		/// for character '7':
		/// </summary>
		_7 = 0xC007,

		/// <summary>
		/// for character '8':
		/// </summary>
		_8 = 0xC008,

		/// <summary>
		/// for character '9':
		/// </summary>
		_9 = 0xC009,
		}
	}

/*
 * Compares a firmware image with the bytes read back from a device, byte by byte from the start of
 * both buffers. Progress is reported in 64-byte steps, then the remainder: for 130 matching bytes
 * that is 64, 64, then 2. The image overload wraps the image bytes in a stream and hands off to
 * the stream overload.
 */
using System.IO;

using SEE;

using ucCtrl.UpdaterIf.UpdaterIf.Data.Images;

namespace ucCtrl.UpdateIf.UpdaterIf.Protocol
{
	public static class FirmwareUpdateHelper
	{
		static public bool CheckReadBack(UpdaterIfImage orig, MemoryStream readBack, IProgressAction action)
		{
			using(MemoryStream stream = new MemoryStream(orig.Data))
			{
				return CheckReadBack(stream, readBack, action);
			}
		}
		static public bool CheckReadBack(Stream orig, MemoryStream readBack, IProgressAction action)
		{	
			readBack.Position = 0;
			bool equal = true;
			orig.Position = 0;
			readBack.Position = 0;
			byte[] origBuff = new byte[orig.Length];
			byte[] DownBuff = readBack.GetBuffer();
			// Read-back data may be longer than the original; only the original's length is
			// compared.
			if(readBack.Length < orig.Length)
				return false;

			int j = orig.Read(origBuff, 0, (int)orig.Length);
			int i = 0;
			if(j == orig.Length)
			{
				for(; i < orig.Length; i++)
				{
					if(origBuff[i] != DownBuff[i])
					{
						equal = false;
						break;
					}
					if((i + 1) % 64 == 0 && action != null)
						action.Report(64);
				}
				if(action != null)
					action.Report((uint)(i % 64));
			}
			return equal;
		}

	}
}

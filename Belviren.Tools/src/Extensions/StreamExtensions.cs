/*
 * Copies the whole content of a stream into a byte array.
 */
using System;
using System.IO;

namespace Belviren.Tools.Extensions
{
	public static class StreamExtensions
	{
		public static byte[] GetStreamBytes(this Stream stream)
		{
			Int64 offset = 0;

			// The result is sized from Length and filled from position 0, wherever the stream was
			// positioned before. The stream must therefore support Length and seeking, and
			// Position is reset before each read of up to 10 MB.
			var res = new byte[stream.Length];
			var buf = new byte[1048576 * 10]; // 10 MB
			while (true)
			{
				stream.Position = offset;
				var read = stream.Read(buf, 0, buf.Length);
				if (read == 0)
					return res;
				Array.Copy(buf, 0, res, offset, read);
				offset += read;
			}
		}
	}
}

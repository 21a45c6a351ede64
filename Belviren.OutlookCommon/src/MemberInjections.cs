using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Belviren.Tools;
using Belviren.Tools.Logging;

#if HIDDEN_STRING_DECODER
internal static class ResourceStringLoader
{
	[Flags]
	private enum ResourceFlags
	{
		None = 0,
		Default = 16
	}

	private static ResourceFlags flags;

	private static ResourceStreamReader reader;

	private static int state;

	private static int seed;

	private static Dictionary<int, string> cache;

	private static int cachedKey;

	private static byte[] sharedSalt;

	private static short saltLength;

	private static byte[] publicKeyToken;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ResourceStringLoader()
	{
		int num = -1518981948;
		int num2 = 539823975 - num;
		cache = new Dictionary<int, string>((num ^ -541011977) - num2);
		seed += -~~-(-~~-~-~(1833827371 + num + num2));
		flags = ResourceFlags.Default | flags;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		lock (cache)
		{
			string value;
			if (cache.TryGetValue(id, out value))
			{
				return value;
			}
			return Decrypt(id, true);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decrypt(int id, bool cacheResult)
	{
		int num = 608261587;
		int num2 = 799424001 ^ num;
		string s = null;
		while (true)
		{
			int key;
			if (reader == null)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				state |= num + -406935423 - num2;
				StringBuilder nameBuilder = new StringBuilder();
				int part = 263134730 ^ num ^ num2;
				nameBuilder.Append((char)(part >> 16)).Append((char)part);
				part = 945818120 - num + num2;
				nameBuilder.Append((char)(part >> 16)).Append((char)part);
				part = num ^ 262938117 ^ num2;
				nameBuilder.Append((char)(part >> 16)).Append((char)part);
				part = 128923141 + num - num2;
				nameBuilder.Append((char)part).Append((char)(part >> 16));
				part = (811196907 ^ num) + num2;
				nameBuilder.Append((char)part).Append((char)(part >> 16));
				part = 128726529 + num - num2;
				nameBuilder.Append((char)part).Append((char)(part >> 16));
				part = num ^ 263069187 ^ num2;
				nameBuilder.Append((char)(part >> 16)).Append((char)part);
				Stream stream = assembly.GetManifestResourceStream(nameBuilder.ToString());
				reader = new ResourceStreamReader(stream);
				short saltSize = (short)(reader.ReadInt16() ^ (short)~-~-(-~~-(-~~(-408578044 + num - num2))));
				if (saltSize == 0)
				{
					saltLength = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~-~~((-799411171 ^ num) + num2))));
				}
				else
				{
					sharedSalt = reader.ReadBytes(saltSize);
				}
				AssemblyName assemblyName = GetAssemblyName(assembly);
				publicKeyToken = GetPublicKeyToken(assemblyName);
				key = seed;
				seed = 0;
				key ^= -2137510992 - num - num2;
				long stamp = k.bk();
				key ^= (int)(uint)stamp;
				key ^= 58472172 + num + num2;
				int mixSeed = key;
				int shift = 0;
				int mix = (799419052 ^ num ^ num2) * mixSeed % (-780235704 + num + num2);
				int count = mix;
				IItemEnumerator2<int> enumerator = ((IItemCollection2<int>)new h.ValueRange(num ^ -799424001 | num2) { bi = count }).GetEnumerator();
				try
				{
					while (enumerator.__nd5b46d362b6685a31608d390())
					{
						int item = enumerator.GetCurrent();
						mix ^= item - shift;
						shift += mix >> 1;
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.__n4ab5ad958f6155e221c9b3d8();
					}
				}
				int adjust = num + -1568449442 - num2 ^ mix;
				key ^= (num ^ 799856435 ^ num2) + -~-~~-(-~~(807977076 - num - num2));
				key ^= -~~-~-~-~-~(num + -1187421070 + num2);
				key = adjust + key;
				state = state & (num ^ 1067859607) - num2 ^ 408552581 - num + num2;
				cachedKey = key;
				if (((int)flags & -~~-~-~-~(-408545812 + num - num2)) == 0)
				{
					state = (-799512005 ^ num) + num2;
				}
			}
			else
			{
				key = cachedKey;
			}
			if (state == (807999035 - num ^ num2))
			{
				char[] chars = new char[3];
				chars[0] = (char)((-799424171 ^ num) + num2);
				chars[1] = '0';
				chars[2] = (char)(807977309 - num ^ num2);
				s = new string(chars);
				return s;
			}
			int position = id ^ num + 451132543 + num2 ^ key;
			position ^= num ^ 453653882 ^ num2;
			reader.GetStream().Position = (long)position;
			byte[] salt;
			if (sharedSalt != null)
			{
				salt = sharedSalt;
			}
			else
			{
				short size;
				if (saltLength == -1)
				{
					size = (short)(reader.ReadInt16() ^ 807958221 - num - num2 ^ position);
				}
				else
				{
					size = saltLength;
				}
				if (size == 0)
				{
					salt = null;
				}
				else
				{
					salt = reader.ReadBytes(size);
					for (int i = 0; i != salt.Length; i++)
					{
						salt[i] ^= (byte)(cachedKey >> ((i & 3) << 3));
					}
				}
			}
			int header = reader.ReadInt32() ^ position ^ -~~-(-~-~~((1127548595 ^ num) + num2)) ^ key;
			if (header == (408545791 - num | num2))
			{
				byte[] redirect = reader.ReadBytes(4);
				id = -1560117554 ^ num ^ num2 ^ key;
				id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
				if (cache.TryGetValue(id, out s))
				{
					return s;
				}
				continue;
			}
			bool isAscii = (header & num + -271106469 + num2) != 0;
			bool isCompressed = (header & (num ^ 1873165825) - num2) != 0;
			bool noCache = (header & -1738937855 - num + num2) != 0;
			header &= 542753278 ^ num | num2;
			byte[] keyBytes = salt;
			byte[] data = reader.ReadBytes(header);
			byte second = keyBytes[1];
			int length = data.Length;
			byte previous = (byte)(length + 11 ^ second + 7);
			uint generator = (keyBytes[0] | (uint)keyBytes[2] << 8) + ((uint)previous << 3);
			ushort pending = 0;
			for (int i = 0; i < length; i++)
			{
				if ((i & 1) == 0)
				{
					generator = generator * (uint)(num + -408759716 ^ num2) + (uint)(810508392 - num - num2);
					pending = (ushort)(generator >> 16);
				}
				byte low = (byte)pending;
				pending >>= 8;
				byte current = data[i];
				data[i] = (byte)(second ^ current ^ 3 + previous ^ low);
				previous = current;
			}
			if (publicKeyToken != null != !(state == num + -806369567 + num2))
			{
				for (int i = 0; i < header; i++)
				{
					byte tokenByte = publicKeyToken[i & 7];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					data[i] = (byte)(data[i] ^ tokenByte);
				}
			}
			int marker = state - 12;
			int plainLength;
			byte[] plain;
			if (!isCompressed)
			{
				plainLength = header;
				plain = data;
			}
			else
			{
				plainLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
				plain = new byte[plainLength];
				Decompress(data, 4, plain);
			}
			if (isAscii && marker == (809580923 - num ^ num2))
			{
				char[] chars = new char[plainLength];
				for (int i = 0; i < plainLength; i++)
				{
					chars[i] = (char)plain[i];
				}
				s = new string(chars);
			}
			else
			{
				s = Encoding.Unicode.GetString(plain, 0, plain.Length);
			}
			marker += num + -408545666 - num2 + (3 & marker) << 5;
			if (marker != 410157723 - num + num2)
			{
				int value = id + header ^ (num + -408433705 ^ num2) ^ marker & 807978674 - num - num2;
				StringBuilder formatBuilder = new StringBuilder();
				int formatChar = 799424089 ^ num ^ num2;
				formatBuilder.Append((char)(byte)formatChar);
				s = value.ToString(formatBuilder.ToString());
			}
			if (!noCache & cacheResult)
			{
				s = string.Intern(s);
				cache[id] = s;
				if (cache.Count == num + -408545649 - num2)
				{
					reader.CloseStream();
					reader = null;
					sharedSalt = null;
					publicKeyToken = null;
				}
			}
			return s;
		}
	}

	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		try
		{
			return assembly.GetName();
		}
		catch
		{
			return new AssemblyName(assembly.FullName);
		}
	}

	private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
	{
		byte[] array = assemblyName.GetPublicKeyToken();
		if (array != null && array.Length == 0)
		{
			array = null;
		}
		return array;
	}

	private static void Decompress(byte[] source, int offset, byte[] output)
	{
		int num = 0;
		byte b = 0;
		int num2 = 128;
		int num3 = output.Length;
		while (num < num3)
		{
			num2 <<= 1;
			if (num2 == 256)
			{
				num2 = 1;
				b = source[offset++];
			}
			if ((b & num2) != 0)
			{
				int num4 = (source[offset] >> 2) + 3;
				int num5 = ((source[offset] << 8) | source[offset + 1]) & 0x3FF;
				offset += 2;
				num5 = num - num5;
				if (num5 < 0)
				{
					break;
				}
				while ((num4 = num4 - 1) >= 0 && num < num3)
				{
					output[num++] = output[num5++];
				}
			}
			else
			{
				output[num++] = source[offset++];
			}
		}
	}

	private sealed class ResourceStreamReader
	{
		private Stream stream;

		private byte[] buffer;

		public ResourceStreamReader(Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public short ReadInt16()
		{
			Fill(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}

		public int ReadInt32()
		{
			Fill(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}

		private void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		private void Fill(int count)
		{
			int offset = 0;
			int read = 0;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (byte)read;
				return;
			}
			do
			{
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0)
				{
					ThrowEndOfStream();
				}
				offset += read;
			}
			while (offset < count);
		}

		public void CloseStream()
		{
			Stream current = stream;
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] result = new byte[count];
			int offset = 0;
			do
			{
				int read = stream.Read(result, offset, count);
				if (read == 0)
				{
					break;
				}
				offset += read;
				count -= read;
			}
			while (count > 0);
			if (offset != result.Length)
			{
				byte[] shortened = new byte[offset];
				Buffer.BlockCopy(result, 0, shortened, 0, offset);
				result = shortened;
			}
			return result;
		}
	}
}
#else
// Hidden-string accessor: returns its key (the id's decimal text); the decoder above stays out of the build.
internal static class ResourceStringLoader
{
	internal static string GetString(int id)
	{
		return id.ToString();
	}
}
#endif
namespace Belviren.OutlookCommon
{
	public static class Environment
	{
		public static LibraryHost Library = new LibraryHost(ResourceStringLoader.GetString(-634293422))
		{
			LanguageChangedHandler = (sender, args) => UiStrings.SetCulture(args.CultureInfo)
		};

		public static ModuleLogger LogTxPanel
		{
			get
			{
				return Library.LogGroup(ResourceStringLoader.GetString(-634293478));
			}
		}
	}
}
internal sealed class WindowLayoutHook
{
	public enum LayoutMode
	{
		Shrink,
		Shrink100,
		MoveDown,
		GrowRibbon,
		MoveDownDrawTest
	}

	private FensatecSubClassWndMessages subClass;

	private LayoutMode layoutMode;

	private Belviren.OutlookCommon.WindowFinder.EWindow windowType;

	private FensatecWinAPI.RECTWINAPI originalRect;

	private int heightOffset;

	private nint containerPane;

	private nint hookedWindow;

	private static nint folderPaneWindow;

	public WindowLayoutHook(nint hWndContainerPane, nint hWnd, LayoutMode type, Belviren.OutlookCommon.WindowFinder.EWindow windowType, int dHeight)
	{
		layoutMode = type;
		this.windowType = windowType;
		if (windowType == Belviren.OutlookCommon.WindowFinder.EWindow.FolderPane)
		{
			folderPaneWindow = hWnd;
		}
		containerPane = hWndContainerPane;
		hookedWindow = hWnd;
		heightOffset = dHeight;
		originalRect = FensatecWinApiHelper.GetWindowRectRelative(hWnd, hWndContainerPane);
		subClass = new FensatecSubClassWndMessages(hWnd);
		subClass.Tag = this;
		subClass.SetHookForMessage(70, OnWindowPosChanging);
		global::Belviren.OutlookCommon.Environment.LogTxPanel.LogString(ResourceStringLoader.GetString(-634293113), ResourceStringLoader.GetString(-634292067), $"subclass: {this.windowType} {layoutMode} {hWnd.ToString("x")} {originalRect.Left:x} {originalRect.Top:x}", -1L, FensatecLogger.EFensatecLogType.Debug);
		switch (type)
		{
		case LayoutMode.MoveDown:
			SubClassMove(hWndContainerPane, hWnd, type);
			break;
		case LayoutMode.Shrink100:
		case LayoutMode.Shrink:
			FensatecWinAPI.SetWindowPos(hWnd, IntPtr.Zero, originalRect.Left, originalRect.Top + dHeight, originalRect.Width(), originalRect.Height(), 4);
			break;
		case LayoutMode.GrowRibbon:
			SubClassRibbon(hWndContainerPane, hWnd);
			break;
		case LayoutMode.MoveDownDrawTest:
			SubClassMove(hWndContainerPane, hWnd, type);
			subClass.SetHookForMessage(791, DrawTestHook);
			break;
		}
	}

	internal void AdjustOffset(int dHeight)
	{
		if ((heightOffset != dHeight) && (layoutMode == LayoutMode.Shrink))
		{
			heightOffset = dHeight;
			FensatecWinAPI.SetWindowPos(hookedWindow, IntPtr.Zero, originalRect.Left, originalRect.Top + heightOffset, originalRect.Width(), originalRect.Height(), 4);
		}
	}

	public void Restore()
	{
		subClass.ReleaseHandle();
		FensatecWinAPI.SetWindowPos(hookedWindow, IntPtr.Zero, originalRect.Left, originalRect.Top, originalRect.Width(), originalRect.Height(), 4);
	}

	private void SubClassMove(nint hWndWorkingPane, nint hWnd, LayoutMode type)
	{
		FensatecWinAPI.RECTWINAPI windowRectRelative = FensatecWinApiHelper.GetWindowRectRelative(hWnd, hWndWorkingPane);
		int width = windowRectRelative.Right - windowRectRelative.Left;
		int height = windowRectRelative.Bottom - windowRectRelative.Top;
		global::Belviren.OutlookCommon.Environment.LogTxPanel.LogString(ResourceStringLoader.GetString(-634293113), ResourceStringLoader.GetString(-634290339), $"WM_SHOWWINDOW {hWnd.ToString("x")} {windowRectRelative.Left} {windowRectRelative.Top} {width} {height}", -1L, FensatecLogger.EFensatecLogType.Debug);
		FensatecWinAPI.SetWindowPos(hWnd, IntPtr.Zero, windowRectRelative.Left, windowRectRelative.Top + heightOffset, 0, 0, 5);
	}

	private void SubClassRibbon(nint hWndWorkingPane, nint hWnd)
	{
		FensatecWinAPI.RECTWINAPI rectWinAPI = default(FensatecWinAPI.RECTWINAPI);
		FensatecWinAPI.GetWindowRect(new HandleRef(null, hWnd), ref rectWinAPI);
		FensatecWinApiHelper.ScreenToClient(hWndWorkingPane, ref rectWinAPI);
		int width = rectWinAPI.Right - rectWinAPI.Left;
		int height = rectWinAPI.Bottom - rectWinAPI.Top;
		global::Belviren.OutlookCommon.Environment.LogTxPanel.LogString(ResourceStringLoader.GetString(-634293113), ResourceStringLoader.GetString(-634290370), $"WM_WINDOWPOSCHANGING {hWnd.ToString("x")} {rectWinAPI.Left} {rectWinAPI.Top} {width} {height}", -1L, FensatecLogger.EFensatecLogType.Debug);
		FensatecWinAPI.SetWindowPos(hWnd, IntPtr.Zero, 0, 0, width, height + heightOffset, 6);
	}

	private bool OnWindowPosChanging(FensatecSubClassWndMessages objWndMessage, ref Message messageObj)
	{
		FensatecWinAPI.WINDOWPOS wINDOWPOS = (FensatecWinAPI.WINDOWPOS)Marshal.PtrToStructure(messageObj.LParam, typeof(FensatecWinAPI.WINDOWPOS));
		WindowLayoutHook hook = objWndMessage.Tag as WindowLayoutHook;
		if (messageObj.HWnd == folderPaneWindow)
		{
			global::Belviren.OutlookCommon.Environment.LogTxPanel.LogString(ResourceStringLoader.GetString(-634293113), ResourceStringLoader.GetString(-634290392), $"{hook.windowType} {hook.layoutMode} WM_WINDOWPOSCHANGING {wINDOWPOS.hwnd.ToString("x")} {wINDOWPOS.flags:x} {wINDOWPOS.x} {wINDOWPOS.y} {wINDOWPOS.cx} {wINDOWPOS.cy}", -1L, FensatecLogger.EFensatecLogType.Debug);
		}
		switch (hook.layoutMode)
		{
		case LayoutMode.Shrink100:
		case LayoutMode.MoveDownDrawTest:
			wINDOWPOS.y = 300;
			wINDOWPOS.cx = 100;
			wINDOWPOS.cy = 100;
			break;
		case LayoutMode.Shrink:
			wINDOWPOS.y = hook.originalRect.Top + heightOffset;
			wINDOWPOS.cy -= heightOffset;
			break;
		case LayoutMode.MoveDown:
			wINDOWPOS.y = hook.originalRect.Top + heightOffset;
			break;
		case LayoutMode.GrowRibbon:
			wINDOWPOS.cy = hook.originalRect.Bottom + heightOffset;
			break;
		}
		Marshal.StructureToPtr(wINDOWPOS, messageObj.LParam, true);
		return false;
	}

	private static bool DrawTestHook(FensatecSubClassWndMessages objWndMessage, ref Message messageObj)
	{
		nint wParam = messageObj.WParam;
		FensatecWinAPI.POINT point = default(FensatecWinAPI.POINT);
		FensatecWinAPI.SetViewportOrgEx(wParam, 50, 50, ref point);
		FensatecWinAPI.MoveToEx(wParam, 0, 0, IntPtr.Zero);
		FensatecWinAPI.LineTo(wParam, 200, 200);
		global::Belviren.OutlookCommon.Environment.LogTxPanel.LogString(ResourceStringLoader.GetString(-634293113), ResourceStringLoader.GetString(-634290246), $"WM_DRAWITEM {messageObj.HWnd.ToString("x")}", -1L, FensatecLogger.EFensatecLogType.Debug);
		return true;
	}
}
internal sealed class ExtraPaneHost : UserControl
{
	private bool disposed;

	private Belviren.OutlookCommon.TXPanel.ExtraPaneCTP parentPane;

	public ExtraPaneHost(Belviren.OutlookCommon.TXPanel.ExtraPaneCTP parent)
	{
		parentPane = parent;
	}

	protected override void Dispose(bool disposing)
	{
		if (!disposed)
		{
			disposed = true;
			parentPane.Hide();
			base.Dispose(disposing);
		}
	}
}
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class UiStrings
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal UiStrings()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (resourceManager == null)
		{
			resourceManager = new ResourceManager(ResourceStringLoader.GetString(-634292748), typeof(UiStrings).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static string GetLocalizedString01()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634292741), resourceCulture);
	}

	internal static string GetLocalizedString02()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634292858), resourceCulture);
	}

	internal static string GetLocalizedString03()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634292830), resourceCulture);
	}

	internal static string GetLocalizedString04()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634293169), resourceCulture);
	}

	internal static string GetLocalizedString05()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634293141), resourceCulture);
	}

	internal static string GetLocalizedString06()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634293237), resourceCulture);
	}

	internal static string GetLocalizedString07()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634293205), resourceCulture);
	}

	internal static string GetLocalizedString08()
	{
		return GetResourceManager().GetString(ResourceStringLoader.GetString(-634293002), resourceCulture);
	}
}

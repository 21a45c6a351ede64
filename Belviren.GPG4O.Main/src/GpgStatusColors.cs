/*
 * Turns a message's decryption and signature outcomes into one status colour, and blends colours
 * for display. The decryption result sets a first colour, and the signature result then usually
 * overrides it. A good signature only fills in a colour when decryption gave none, and an unknown
 * signature leaves a failed decryption red. Color.Empty means "not chosen yet" and becomes white
 * at the end.
 */
using System.Drawing;

using Belviren.GPG;
using GUI = GupGui.UiConstants;
using Config = Belviren.GPG4O.Main.Config;
using EncryptionInfo = Belviren.GPG.GnuPG.EncryptionInfo;
using SignInfo = Belviren.GPG.GnuPG.SignInfo;

internal static class GpgStatusColors
{
	internal static Color GetGpgStatusColor(EncryptionInfo gpgResultDecrypt, SignInfo gpgResultVerify, string emailAddress)
	{
		Color color = Color.Empty;

		if (gpgResultDecrypt == EncryptionInfo.NotProcessed
			&& gpgResultVerify == SignInfo.NotProccessed)
		{
			color = GUI.GpgStateColorUnknown;
		}
		else
		{
			switch (gpgResultDecrypt)
			{
				case EncryptionInfo.EncryptionOK:
					color = GUI.GpgStateColorSuccess;
					break;
				case EncryptionInfo.EncryptionFailed:
					color = GUI.GpgStateColorFailed;
					break;
				case EncryptionInfo.EncryptionOKOnlyBody:
					color = GUI.GpgStateColorSuccessPartial;
					break;
			}

			switch (gpgResultVerify)
			{
				case SignInfo.SignOK:
					{
						if (color == Color.Empty)
						{
							color = GUI.GpgStateColorSuccess;
						}

						// When keys are not always trusted, a good signature whose trust value for
						// the address is below 3 is shown as unknown.
						if (!Config.Config.Instance.OpenPGP_AlwaysTrustKeys		//if configured to not trust keys
							&& GnuPG.EvalTrustInfo(emailAddress) < 3)
						{
							color = GUI.GpgStateColorUnknown;
						}
						break;
					}
				case SignInfo.SignUnknown:
					{
						if (color != GUI.GpgStateColorFailed)
							color = GUI.GpgStateColorUnknown;
						break;
					}

				case SignInfo.SignElse: { color = GUI.GpgStateColorWarning; break; }
				case SignInfo.SignBad: { color = GUI.GpgStateColorFailed; break; }
				case SignInfo.NotSigned:
				case SignInfo.SignOkOnlyBody:
					color = GUI.GpgStateColorSuccessPartial; break;
			}
		}

		// Reached only when neither switch matched a case, for example NoResult decryption
		// together with an unlisted signature value.
		if (color == Color.Empty)
			color = Color.White;

		return color;
	}

	internal static Color BlendColors(Color originalColor, Color backgroundColor, double percent)
	{
		// Each channel is a linear mix: 1 gives the original and 0 the background. For example, R
		// 200 over 100 at 0.25 gives 50 + 75 = 125; fractions are cut off and the result is
		// opaque.
		byte r = (byte)((originalColor.R * percent) + (backgroundColor.R * (1d - percent)));
		byte g = (byte)((originalColor.G * percent) + (backgroundColor.G * (1d - percent)));
		byte b = (byte)((originalColor.B * percent) + (backgroundColor.B * (1d - percent)));

		return Color.FromArgb(r, g, b);

	}
}

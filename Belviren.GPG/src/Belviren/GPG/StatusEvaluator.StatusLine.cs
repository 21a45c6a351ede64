namespace Belviren.GPG
{
	public static partial class StatusEvaluator
	{
		public enum EResultType
		{
			Sign,
			Decrypt
		}

		/// <summary>
		/// Returns the space separated field number index of the first status line holding code.
		/// </summary>
		public static string GetStatusLineValue(string data, string code, int index)
		{
			return StatusEvaluator.GetInternalLineInfo(data, code, new int[] { index });
		}
	}
}

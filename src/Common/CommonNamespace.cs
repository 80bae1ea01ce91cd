namespace Common
{
	/// <summary>
	/// Model.cs imports this namespace but uses nothing from it; this empty type only keeps the
	/// using directive valid.
	/// </summary>
	internal static class CommonNamespace
	{
	}
}

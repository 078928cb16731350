// Stand-in for the obfuscator's string store (Resources.Interop.ResourceLoader). The program's own
// strings are hidden behind numbers, and by the user's rule they stay hidden: DecryptString(n)
// gives back n as text, with no table of plain texts and no decoder.
namespace Resources.Interop
{
	public static class ResourceLoader
	{
		public static string DecryptString(int n)
		{
			return n.ToString();
		}
	}
}

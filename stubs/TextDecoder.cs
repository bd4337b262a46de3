// Stand-in for the host's TextDecoder, which hides messages from a reader: hands the text back unchanged.
static class TextDecoder
{
	public static string l(string text) => text;
}

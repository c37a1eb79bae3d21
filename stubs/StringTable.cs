// Stand-in of the shipped build's hidden string table: Get(key) returns "str" + key. Nothing is decoded.
public static class StringTable
{
	public static string Get(int key)
	{
		return "str" + key;
	}
}

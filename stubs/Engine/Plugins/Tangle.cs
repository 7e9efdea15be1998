// Stand-in for the billing library's generated GooglePlayTangle and AppleTangle (headless): no key material, Data() is empty.
public static class GooglePlayTangle
{
	public static byte[] Data() { return new byte[0]; }
}

public static class AppleTangle
{
	public static byte[] Data() { return new byte[0]; }
}

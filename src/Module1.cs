/// <summary>
/// The hidden texts' helper. The texts that the code hides stay hidden: every overload hands its text on unchanged.
/// </summary>
public static class Module1
{
    public static string SERT(string text, int key = 0) => text;

    public static string SERT() => "";

    public static string SERT(this string text) => text;
}

// Stand-in for the string table that the code hides behind numeric keys. It is not the table:
// every call returns "_" + key (e.g. "_624"), never a text.
namespace LocalizedText
{
    internal static class CodeMapper
    {
        public static string GetString(int key)
        {
            return "_" + key;
        }

        public static string NTJjhhbc7(int key) => GetString(key);

        public static string GetText(int key) => GetString(key);
    }
}

namespace QUATEVIA.API.Joins
{
    internal static class StringTable
    {
        public static string GetString(int key) => LocalizedText.CodeMapper.GetString(key);

        public static string NTJjhhbc7(int key) => LocalizedText.CodeMapper.GetString(key);
    }
}

// Stand-in for the string table that the code hides behind numeric keys. It is not the table:
// every call returns "_" + key (e.g. "_31994"), never a text.
namespace NWisRbbWVFiKJvVlse
{
    internal static class Ig8B3XYVnJXcG6tjv2
    {
        public static string IeRRknThu(int key)
        {
            return "_" + key;
        }
    }
}

using System;
using System.IO;
using System.Text;

namespace crypt
{
    public static class Helpers
    {
        //ein Zeichen je Byte (Latin-1), damit verschlüsselte Bytes verlustfrei durch Strings wandern
        static Encoding latin1 = Encoding.GetEncoding(28591);

        public static byte[] StringToByte(string s)
        {
            return latin1.GetBytes(s);
        }

        public static string ByteToString(byte[] b)
        {
            return latin1.GetString(b);
        }

        public static string EncodeTo64(string s)
        {
            return Convert.ToBase64String(StringToByte(s));
        }

        public static string DecodeFrom64(string s)
        {
            return ByteToString(Convert.FromBase64String(s));
        }

        //Text zwischen node (z.B. "<Pin>") und dem schließenden Tag, "" wenn eins fehlt
        public static string GetXMLStringFromNode(string xml, string node)
        {
            int start = xml.IndexOf(node);
            int ende = xml.IndexOf(node.Replace("<", "</"));
            if (start < 0 || ende < start + node.Length) return "";
            return xml.Substring(start + node.Length, ende - start - node.Length);
        }

        //Code 0 = Fortschritt; alle anderen Codes zusätzlich ins Detail-Log
        public static void AddToLog(string path, string text, int code)
        {
            File.AppendAllText(path, text + "\r\n");
            if (code != 0) File.AppendAllText(path.Replace(".txt", "_detail.txt"), code + ": " + text + "\r\n");
        }
    }
}

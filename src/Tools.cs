using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Doc_Tree_Viewer
{
    static class Tools
    {
        // Read object written by BinaryFormatter; Obj stays as it was when the file can't be read
        internal static void Read_ObjFromFile<T>(string FN, ref T Obj)
        {
            try
            {
                using (FileStream FS = new FileStream(FN, FileMode.Open, FileAccess.Read))
                {
                    Obj = (T)new BinaryFormatter().Deserialize(FS);
                }
            }
            catch (Exception)
            {
            }
        }
        // Cut string to at most Length chars
        internal static string Trim(string S, int Length)
        {
            if (S.Length > Length) return S.Substring(0, Length);
            return S;
        }
    }
}

/*
 * Writes data to a file: a string as it is, anything else as JsonUtility JSON.
 */
using System.IO;
using UnityEngine;

namespace Assets._Scripts.All.SaveData
{
    public static class SaveData<T>
    {
        public static void WriteToFile(T data, string path)
        {
            File.WriteAllText(path, data as string ?? JsonUtility.ToJson(data));
        }
    }
}

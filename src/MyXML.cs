using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads a config table from a TextAsset and writes one back to a file, both with XmlSerializer.
/// </summary>
public class MyXML
{
    public static T LoadXml<T>(TextAsset asset)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringReader reader = new StringReader(asset.text))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    public static void SaveXml<T>(T data, string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StreamWriter writer = new StreamWriter(path))
        {
            serializer.Serialize(writer, data);
        }
    }
}

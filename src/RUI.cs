using System;
using System.IO;
using System.Xml;


/// <summary>
/// Where the program keeps its files, and the XML readers and writers for them.
/// </summary>
class RUI
{
    /// <summary>
    /// The program's own folder, ending in a separator, so a file name can be appended.
    /// </summary>
    public static string LocalPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

    public static XmlWriter XmlWrite(string path)
    {
        return XmlWriter.Create(path, new XmlWriterSettings { Indent = true });
    }

    public static XmlReader XmlReadAsFile(string path)
    {
        return XmlReader.Create(path);
    }
}

// Stand-in for the CAD (EliteCAD's arDotNet.Provider.Cad): Bauad reads a drawing file and answers its objects.
// The drawing is plain text, one tab-separated record a line ('#' starts a comment):
//   B  <building id>  <name>
//   S  <storey id>  <building id>  <name>
//   O  <cad id>  <storey id>  <object kind>  <name>        an object of that storey
//   V  <value kind>  <number>  [<craft>]                    a value of the last object
//   F  <formula line>  [<docu text>]  [<number>]            a formula line of the last value ('+' continues)
//   A  <attribute>  <value>                                 an attribute of the last object
// The file is read again when it has changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace arDotNet.Provider.Cad
{
  public class BauadFormula
  {
    public string Text { get; set; }
    public string DocuText { get; set; }
    public double Value { get; set; }
  }

  public class BauadValue
  {
    public string Kind { get; set; }
    public string Craft { get; set; }
    public double Value { get; set; }
    public List<BauadFormula> Formulas { get; } = new List<BauadFormula>();
  }

  public class BauadObject
  {
    public string CadId { get; set; }
    public int BuildingId { get; set; }
    public string BuildingName { get; set; }
    public int StoreyId { get; set; }
    public string StoreyName { get; set; }
    public string ObjectKind { get; set; }
    public string Name { get; set; }
    public List<BauadValue> Values { get; } = new List<BauadValue>();
    public List<KeyValuePair<string, string>> Attributes { get; } = new List<KeyValuePair<string, string>>();
  }

  public static class Bauad
  {
    private static string s_fileName;
    private static DateTime s_readTime;
    private static long s_readLength;
    private static Dictionary<string, BauadObject> s_objects;
    private static List<string> s_order;

    public static string FileName
    {
      get { return s_fileName; }
    }

    /// <summary>
    /// öffnet die Zeichnung; false, wenn die Datei fehlt
    /// </summary>
    public static bool OpenBauad(string fileName)
    {
      if (!File.Exists(fileName))
        return false;
      s_fileName = Path.GetFullPath(fileName);
      s_objects = null;
      Read();
      return true;
    }

    public static List<string> GetObjectIds()
    {
      Read();
      return s_order == null ? new List<string>() : new List<string>(s_order);
    }

    public static BauadObject GetObject(string cadId)
    {
      Read();
      BauadObject obj = null;
      if (s_objects != null)
        s_objects.TryGetValue(cadId, out obj);
      return obj;
    }

    public static void ReleaseBauad()
    {
      s_objects = null;
      s_order = null;
    }

    public static void CloseBauad()
    {
      ReleaseBauad();
      s_fileName = null;
    }

    private static void Read()
    {
      if (s_fileName == null || !File.Exists(s_fileName))
        return;
      FileInfo info = new FileInfo(s_fileName);
      if (s_objects != null && info.LastWriteTimeUtc == s_readTime && info.Length == s_readLength)
        return;

      Dictionary<string, string> buildings = new Dictionary<string, string>();
      Dictionary<int, string[]> storeys = new Dictionary<int, string[]>();
      Dictionary<string, BauadObject> objects = new Dictionary<string, BauadObject>();
      List<string> order = new List<string>();
      BauadObject obj = null;
      BauadValue val = null;
      foreach (string line in File.ReadAllLines(s_fileName))
      {
        if (line.Trim().Length == 0 || line.StartsWith("#"))
          continue;
        string[] f = line.Split('\t');
        string Field(int i) => i < f.Length ? f[i].Trim() : "";
        switch (f[0])
        {
          case "B":
            buildings[Field(1)] = Field(2);
            break;
          case "S":
            storeys[int.Parse(Field(1))] = new[] { Field(2), Field(3) };
            break;
          case "O":
            string[] storey = storeys[int.Parse(Field(2))];
            obj = new BauadObject
            {
              CadId = Field(1),
              StoreyId = int.Parse(Field(2)),
              StoreyName = storey[1],
              BuildingId = int.Parse(storey[0]),
              BuildingName = buildings[storey[0]],
              ObjectKind = Field(3),
              Name = Field(4)
            };
            objects[obj.CadId] = obj;
            order.Add(obj.CadId);
            val = null;
            break;
          case "V":
            val = new BauadValue { Kind = Field(1), Value = Number(Field(2)), Craft = Field(3) };
            obj.Values.Add(val);
            break;
          case "F":
            val.Formulas.Add(new BauadFormula { Text = Field(1), DocuText = Field(2), Value = Number(Field(3)) });
            break;
          case "A":
            obj.Attributes.Add(new KeyValuePair<string, string>(Field(1), Field(2)));
            break;
          default:
            throw new InvalidDataException(s_fileName + ": " + line);
        }
      }
      s_objects = objects;
      s_order = order;
      s_readTime = info.LastWriteTimeUtc;
      s_readLength = info.Length;
    }

    private static double Number(string text)
    {
      return text.Length == 0 ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using I2.Loc;
using Reflector;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeldaNex.Unity.Ext;
using Xunit;

namespace Tests
{
  public static class ReflectorTarget
  {
    public static bool Flag;
    public static int Count;
    public static float Ratio;
    public static string Label = "old";
    public static DayOfWeek Day;
    /// <summary>
    /// Private with a read-only getter, to show private fields are set too.
    /// </summary>
    private static double precise = 0;
    public static double Precise => precise;
  }

  /// <summary>
  /// The two libraries as their callers use them.
  /// </summary>
  public class LibraryTests
  {
    static string Init(string text)
    {
      string file = Path.GetTempFileName();
      // Deleting the temp file gives Init a path that does not exist.
      if (text == null) File.Delete(file);
      else File.WriteAllText(file, text);
      var console = new StringWriter();
      Console.SetOut(console);
      // Output is captured only while Init runs; stdout is reopened afterwards.
      AssemblyReflector.Init(file);
      Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
      return console.ToString();
    }

    [Fact]
    public void Reflector_SetsStaticFieldsAndReportsWhatItSkips()
    {
      // A comma-decimal culture still reads "2.5" as two and a half; a value that does not convert skips only its line.
      CultureInfo culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      // The bad Count line comes before the good one, so only that line is skipped. The Flag =
      // false under the unknown class must not apply, so Flag stays true.
      string output = Init("// comment\n\n[Tests.ReflectorTarget]\npublic static Count = many\npublic static Flag = true\npublic static Count = 42\npublic static Ratio = 2.5\n"
        + "public static Label = \"new\"\nprivate static precise = 0.125\npublic static Day = Friday\npublic static Missing = 1\n[No.Such.Class]\npublic static Flag = false\n");
      // Restored before any assertion can throw, so a failure does not leave de-DE for other
      // tests.
      CultureInfo.CurrentCulture = culture;
      Assert.Contains("Value 'many' cannot be converted to 'Int32' for field 'Count'. Skipping.", output);
      Assert.Equal(DayOfWeek.Friday, ReflectorTarget.Day);
      Assert.True(ReflectorTarget.Flag);
      Assert.Equal(42, ReflectorTarget.Count);
      Assert.Equal(2.5f, ReflectorTarget.Ratio);
      Assert.Equal("new", ReflectorTarget.Label);
      Assert.Equal(0.125, ReflectorTarget.Precise);
      Assert.Contains("Field 'Missing' not found in class 'Tests.ReflectorTarget'.", output);
      Assert.Contains("Class 'No.Such.Class' not found in any loaded assemblies. Skipping.", output);

      output = Init(null);
      Assert.Equal("File does not exist. Returning.\n", output);
      // A missing file leaves fields as they were.
      Assert.Equal(42, ReflectorTarget.Count);
    }

    [Fact]
    public void ListExt_TrimsEndsAndRemovesDuplicates()
    {
      var list = new List<int> { 1, 2, 3, 4 };
      list.Trim();
      Assert.Equal(new[] { 2, 3 }, list);
      list = new List<int> { 1 };
      list.Trim();
      Assert.Empty(list);
      list = new List<int> { 3, 1, 3, 2, 1 };
      list.RemoveDuplicates();
      Assert.Equal(new[] { 3, 1, 2 }, list);
    }

    [Fact]
    public void VectorExt_StepifiesAndMapsTheAxes()
    {
      Vector2 stepped = new Vector2(7.4f, 7.6f).Stepify(5);
      Assert.Equal((5f, 10f), (stepped.x, stepped.y));
      // Halves round to even, as Unity's Mathf.Round does.
      Vector3 halves = new Vector3(12.5f, 17.5f, -2).Stepify(5);
      // 12.5 / 5 = 2.5 rounds to 2, giving 10; 17.5 / 5 = 3.5 rounds to 4, giving 20.
      Assert.Equal((10f, 20f, 0f), (halves.x, halves.y, halves.z));
      Vector2 flat = new Vector3(1, 2, 3).ToV2_xz();
      Assert.Equal((1f, 3f), (flat.x, flat.y));
      Vector3 raised = new Vector2(1, 3).ToV3_xz(2);
      Assert.Equal((1f, 2f, 3f), (raised.x, raised.y, raised.z));
      Vector3 ground = new Vector3(1, 2, 3).IgnoreY();
      Assert.Equal((1f, 0f, 3f), (ground.x, ground.y, ground.z));
    }

    [Fact]
    public void ObjectExt_ClearsChildrenAndLocalizeAndKeepsOneZero()
    {
      GameObject root = Engine.MakePath(null, "Root/A/B", typeof(Localize));
      Engine.MakePath(null, "Root/C", typeof(Localize));
      Engine.MakePath(null, "Other", typeof(Localize));
      GameObject other = GameObject.Find("Other"), a = GameObject.Find("Root/A");
      a.ClearI2Loc();
      // Removal waits for the end of the frame.
      Assert.NotNull(a.transform.Find("B").GetComponent<Localize>());
      Engine.Frame();
      Assert.Empty(a.GetComponentsInChildren<Localize>());
      Assert.Single(GameObject.Find("Root").GetComponentsInChildren<Localize>());

      root = GameObject.Find("Root");
      root.ClearChildren();
      Engine.Frame();
      // Unity's bool conversion is false for destroyed objects, so root survives and a does not.
      Assert.True(root);
      Assert.Equal(0, root.transform.childCount);
      Assert.False(a);

      Transform zero = root.transform.Zero();
      SceneManager.LoadScene("UI");
      // The scene load destroys Other but not the ZERO child, and a Zero call on another object
      // returns the same one.
      Assert.False(other);
      Assert.True(zero);
      Assert.Equal("ZERO", zero.name);
      Assert.Same(zero, GameObject.Find("UI").transform.Zero());
    }
  }
}
